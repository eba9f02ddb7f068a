using System;
using System.Collections;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole {
    /*
     * A window that shows a message and lists names: the members of a group, or the groups that an
     * account is a member of
     */
    public partial class Members : Form {

        public Members(ArrayList results, string message) {
            InitializeComponent();
            text.Text = message;
            foreach (object name in results) {
                list.Items.Add(name);
            }
        }

        private void close_Click(object sender, EventArgs e) {
            this.Close();
        }
    }

    /*
     * The same window, listing the rights found for a group
     */
    public class AttributesView : Members {

        public AttributesView(string group, ArrayList rights)
            : base(rights, "The rights of : \n" + group) {
            this.Text = "Show Selected";
        }
    }
}
