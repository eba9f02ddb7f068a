namespace Microsoft.ManagementConsole {
    partial class Members
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.text = new System.Windows.Forms.Label();
            this.list = new System.Windows.Forms.ListBox();
            this.close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // text
            // 
            this.text.Location = new System.Drawing.Point(12, 9);
            this.text.Name = "text";
            this.text.Size = new System.Drawing.Size(260, 45);
            this.text.TabIndex = 0;
            // 
            // list
            // 
            this.list.Location = new System.Drawing.Point(12, 57);
            this.list.Name = "list";
            this.list.Size = new System.Drawing.Size(260, 160);
            this.list.TabIndex = 1;
            // 
            // close
            // 
            this.close.Location = new System.Drawing.Point(105, 226);
            this.close.Name = "close";
            this.close.Size = new System.Drawing.Size(75, 23);
            this.close.TabIndex = 2;
            this.close.Text = "Close";
            this.close.UseVisualStyleBackColor = true;
            this.close.Click += new System.EventHandler(this.close_Click);
            // 
            // Members
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.close);
            this.Controls.Add(this.list);
            this.Controls.Add(this.text);
            this.Name = "Members";
            this.Text = "Members";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label text;
        private System.Windows.Forms.ListBox list;
        private System.Windows.Forms.Button close;
    }
}
