namespace Installer {
    partial class NTFSPermissionsExplorer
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
            this.installMode = new System.Windows.Forms.RadioButton();
            this.uninstallMode = new System.Windows.Forms.RadioButton();
            this.output = new System.Windows.Forms.RichTextBox();
            this.installButton = new System.Windows.Forms.Button();
            this.uninstallButton = new System.Windows.Forms.Button();
            this.text = new System.Windows.Forms.Label();
            this.close = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // installMode
            // 
            this.installMode.AutoSize = true;
            this.installMode.Location = new System.Drawing.Point(23, 34);
            this.installMode.Name = "installMode";
            this.installMode.Size = new System.Drawing.Size(52, 17);
            this.installMode.TabIndex = 0;
            this.installMode.Text = "Install";
            this.installMode.UseVisualStyleBackColor = true;
            this.installMode.MouseClick += new System.Windows.Forms.MouseEventHandler(this.uninstall_MouseClick);
            // 
            // uninstallMode
            // 
            this.uninstallMode.AutoSize = true;
            this.uninstallMode.Location = new System.Drawing.Point(23, 67);
            this.uninstallMode.Name = "uninstallMode";
            this.uninstallMode.Size = new System.Drawing.Size(65, 17);
            this.uninstallMode.TabIndex = 1;
            this.uninstallMode.Text = "Uninstall";
            this.uninstallMode.UseVisualStyleBackColor = true;
            this.uninstallMode.MouseClick += new System.Windows.Forms.MouseEventHandler(this.uninstall_MouseClick);
            // 
            // output
            // 
            this.output.Location = new System.Drawing.Point(16, 162);
            this.output.Name = "output";
            this.output.ReadOnly = true;
            this.output.Size = new System.Drawing.Size(632, 234);
            this.output.TabIndex = 2;
            this.output.Text = "";
            // 
            // installButton
            // 
            this.installButton.Location = new System.Drawing.Point(23, 130);
            this.installButton.Name = "installButton";
            this.installButton.Size = new System.Drawing.Size(75, 23);
            this.installButton.TabIndex = 3;
            this.installButton.Text = "Install";
            this.installButton.UseVisualStyleBackColor = true;
            this.installButton.Click += new System.EventHandler(this.installButton_Click);
            // 
            // uninstallButton
            // 
            this.uninstallButton.Location = new System.Drawing.Point(122, 130);
            this.uninstallButton.Name = "uninstallButton";
            this.uninstallButton.Size = new System.Drawing.Size(75, 23);
            this.uninstallButton.TabIndex = 4;
            this.uninstallButton.Text = "Uninstall";
            this.uninstallButton.UseVisualStyleBackColor = true;
            this.uninstallButton.Click += new System.EventHandler(this.uninstallButton_Click);
            // 
            // text
            // 
            this.text.AutoSize = true;
            this.text.Location = new System.Drawing.Point(20, 105);
            this.text.Name = "text";
            this.text.Size = new System.Drawing.Size(251, 13);
            this.text.TabIndex = 5;
            this.text.Text = "The application will install to C:\\Windows\\System32";
            // 
            // close
            // 
            this.close.Location = new System.Drawing.Point(278, 402);
            this.close.Name = "close";
            this.close.Size = new System.Drawing.Size(75, 23);
            this.close.TabIndex = 6;
            this.close.Text = "Close";
            this.close.UseVisualStyleBackColor = true;
            this.close.Click += new System.EventHandler(this.close_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(20, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(117, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Please select operation";
            // 
            // NTFSPermissionsExplorer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(670, 426);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.close);
            this.Controls.Add(this.text);
            this.Controls.Add(this.uninstallButton);
            this.Controls.Add(this.installButton);
            this.Controls.Add(this.output);
            this.Controls.Add(this.uninstallMode);
            this.Controls.Add(this.installMode);
            this.Name = "NTFSPermissionsExplorer";
            this.Text = "NTFS Permissions Explorer";
            this.Load += new System.EventHandler(this.NTFSPermissionsExplorer_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.RadioButton installMode;
        private System.Windows.Forms.RadioButton uninstallMode;
        private System.Windows.Forms.RichTextBox output;
        private System.Windows.Forms.Button installButton;
        private System.Windows.Forms.Button uninstallButton;
        private System.Windows.Forms.Label text;
        private System.Windows.Forms.Button close;
        private System.Windows.Forms.Label label1;
    }
}
