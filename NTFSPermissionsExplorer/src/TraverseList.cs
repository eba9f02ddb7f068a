using System;
using System.IO;
using System.Security.AccessControl;

namespace Microsoft.ManagementConsole {
    /*
     * The Traverse List view. This class walks the node's folder and every folder below it and lists where
     * access rules are set rather than inherited: the rules of the node's own folder, and of each folder whose
     * rules are not the same as its parent's
     */
    public class TraverseList : MmcListView {

        public ResolveSID rSID;
        private ReadACL rACL = new ReadACL();
        private CommonUtils utils = new CommonUtils();

        public TraverseList() {

        }

        /*
         * Sets up the columns: the directory, then the group and the columns that GroupNode fills
         */
        protected override void OnInitialize(AsyncStatus status) {
            base.OnInitialize(status);

            base.Columns[0].Title = "Directory";
            base.Columns[0].SetWidth(150);
            base.Columns.Add(new MmcListViewColumn("Group Name", 150));
            base.Columns.Add(new MmcListViewColumn("Access Allowed", 90));
            base.Columns.Add(new MmcListViewColumn("Applies to", 90));
            base.Columns.Add(new MmcListViewColumn("Full Control", 75));
            base.Columns.Add(new MmcListViewColumn("Modify", 55));
            base.Columns.Add(new MmcListViewColumn("Read & Exec", 85));
            base.Columns.Add(new MmcListViewColumn("Read", 45));
            base.Columns.Add(new MmcListViewColumn("Write", 40));
            base.Columns.Add(new MmcListViewColumn("Special", 60));

            base.Mode = MmcListViewMode.Report;
            base.SelectionData.EnabledStandardVerbs = StandardVerbs.Refresh;
            base.ActionsPaneItems.Add(new Action("Refresh", "Traverse the folders again", 0, "Refresh"));
            Refresh();
        }//OnInitialize(AsyncStatus status)

        /*
         * Resolves SIDs against the UNC host, or this machine for a local path, then walks the tree
         */
        private void Refresh() {
            ResultNodes.Clear();
            string dir = ScopeNode.DisplayName;
            string host = Environment.MachineName.ToLower().Trim();
            if (utils.checkString(dir)) {
                host = utils.splitUNCString(dir)[2];
            }
            rSID = new ResolveSID(utils.getDomainName().ToLower().Trim(), Environment.MachineName.ToLower().Trim(), host);
            traverse(dir, null);
        }//Refresh()

        /*
         * Depth first, as SearchTree.search walks: the folder's rows, then each subfolder's tree
         * @param dir- the directory
         * @param parent- the parent directory, null for the node's own folder
         */
        private void traverse(string dir, string parent) {
            try {
                if (!utils.compareACLInfo(dir, parent)) {
                    rACL.Read(dir);
                    foreach (FileSystemAccessRule ace in rACL.acl) {
                        ResultNode rule = new GroupNode(ace, dir, rSID, null);
                        ResultNode node = new ResultNode();
                        node.DisplayName = dir;
                        node.ImageIndex = 4;
                        node.SubItemDisplayNames.Add(rule.DisplayName);
                        for (int i = 0; i < rule.SubItemDisplayNames.Count; i++) {
                            node.SubItemDisplayNames.Add(rule.SubItemDisplayNames[i]);
                        }
                        ResultNodes.Add(node);
                    }
                }
            } catch (PermissionsException e) {
                //the rules can't be read: one row that names the exception in every column
                ResultNode node = new ResultNode();
                node.DisplayName = dir;
                for (int i = 1; i < Columns.Count; i++) {
                    node.SubItemDisplayNames.Add(e.msg);
                }
                ResultNodes.Add(node);
            }

            try {
                foreach (string child in Directory.GetDirectories(dir)) {
                    traverse(child, dir);
                }
            } catch (IOException) {
            } catch (UnauthorizedAccessException) {
            }
        }//traverse(string dir, string parent)

        protected override void OnAction(Action action, AsyncStatus status) {
            switch ((string)action.Tag) {
                case "Refresh":
                    Refresh();
                    break;
            }
        }//OnAction
    }//TraverseList
}//Microsoft.ManagementConsole
