using System;
using System.Collections;
using System.ComponentModel;
using System.Security.AccessControl;
using System.Collections.Generic;
using System.IO;

using System.Windows.Forms;

using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using System.Threading;



namespace Microsoft.ManagementConsole {
    /*
     * This class is responsible for searching all Directories underneath the selected Parent Directory. 
     * This class uses a MMC list view to display the information regarding permissions applied to each Directory
     */
    internal class SearchTree : MmcListView {

        private String name;
        public ResolveSID rSID;
        public GroupMember gMemeber;
        private ReadACL rACL = new ReadACL();
        private WaitDialog wait;
        private Thread waitThread;
        private bool waiting;
        private bool filtered;
        public PermissionAdder pAdd = new PermissionAdder();
        private CommonUtils utils = new CommonUtils();
        private String comp;
        private System.Collections.ArrayList MemberOf = new System.Collections.ArrayList();

        public SearchTree() {

        }

        /*
         * Initial method for this class. This method will create all the columns for the MMC List view which will display all the information
         */
        protected override void OnInitialize(AsyncStatus status) {

            // The scope node's Tag holds the user or group whose rights are listed; it is compared
            // against each ACE identity in processACL.
            name = (string)base.ScopeNode.Tag;

            base.OnInitialize(status);

            //set up the mmc list view
            base.Columns[0].Title = "Directory";
            // Column 0 already exists; the six added columns match the six sub-items every result
            // node must carry.
            base.Columns[0].SetWidth(150);
            base.Columns.Add(new MmcListViewColumn("Full Control", 75));
            base.Columns.Add(new MmcListViewColumn("Modify", 55));
            base.Columns.Add(new MmcListViewColumn("Read & Exec", 85));
            base.Columns.Add(new MmcListViewColumn("Read", 45));
            base.Columns.Add(new MmcListViewColumn("Write", 40));
            base.Columns.Add(new MmcListViewColumn("Special", 60));
            base.SelectionData.EnabledStandardVerbs = StandardVerbs.Properties;
            base.ActionsPaneItems.Add(new Action("Refresh", "Reload", 0, "Refresh"));
            base.ActionsPaneItems.Add(new Action("Refresh Showing All Directories", "Refresh showing all", 0, "showAll"));
            base.Mode = MmcListViewMode.Report;

            //Set the host values
            setHost(base.ScopeNode.DisplayName);

            //Start the refresh process, set any changes to column
            Refresh(true);
        }//OnInitialize(AsyncStatus status)
        
        //Sets the host of the Comuter been explored
        private void setHost(String inHost) {
            // The display name may carry extra text after '>'; only the part before it is the
            // path.
            String[] list = inHost.Split('>');

            String Host = list[0];
            Host = Host.TrimStart();
            Host = Host.TrimEnd();

            // A path containing a double backslash is treated as remote; splitting
            // "\\server\share" on '\' gives "", "", "server", ..., so index 2 is the host name.
            if (utils.checkString(Host)) {
                String[] ComputerDetailList = utils.splitUNCString(Host);
                comp = ComputerDetailList[2];
                rSID = new ResolveSID(utils.getDomainName().ToLower().Trim(), System.Environment.MachineName.ToLower().Trim(), comp);
                this.gMemeber = new GroupMember(comp, Host);
            } else {
                // For a local path the local machine stands in as the host for SID resolution.
                rSID = new ResolveSID(utils.getDomainName().ToLower().Trim(), System.Environment.MachineName.ToLower().Trim(), System.Environment.MachineName.ToLower().Trim());
                this.gMemeber = new GroupMember("localhost", Host);
            }//else
        }//setHost(String inHost)
        
        /*
         * The method that will start the refresh process
         */
        public void Refresh(bool filtered) {
            //remove any nodes that already exist
            base.ResultNodes.Clear();
            // True hides folders whose ACL matches the parent's (see getACL); false lists every
            // folder.
            this.filtered = filtered;

            /*
             * This is the portion of the method that handles the wait dialog. It will display the wait dialog and 
             * start the search process. The method search(dir) is the search process. After this process has completed
             * the wait dialog in closed
             */
            try {
                //start the wait dialog up
                this.wait = new WaitDialog();
                // The dialog waits five seconds before showing, so short searches finish without
                // it appearing.
                wait.Cancel += new EventHandler(wait_Cancel);
                wait.DisplayDelay = TimeSpan.FromSeconds(5);
                waiting = true;
                // The dialog runs on its own thread because ShowDialog blocks; search keeps
                // running here.
                waitThread = new Thread(new ThreadStart(this.showDialog));
                waitThread.Start();
                //get the dir name from display, split for splitting the extended display name
                String[] displayNameParts = base.ScopeNode.DisplayName.Split('>');
                // Membership is fetched once per refresh and reused for every folder in
                // processACL.
                MemberOf = gMemeber.checkGroupMembers(name);

                String dirName = displayNameParts[0];
                dirName = dirName.Trim();
                
                //find the ACL information
                getACL(dirName, null);               

                //search directories
                search(dirName);

            } finally {
                // Errors while closing are swallowed so a failed close never hides the search
                // result or exception.
                try {
                    //Close the wait dialog and abort the wait dialog thread
                    waiting = false;
                    // Clearing waiting before closing stops the showDialog loop from reopening the
                    // dialog.
                    wait.CompleteDialog();
                    waitThread.Abort();
                } catch { }
            }
        }//Refresh()

        /*
         * Wait dialog close method. This method responds to the close event of the wait dialog
         * 
         * @param sender- the wait dialog
         * @param e- event arguments
         */
        void wait_Cancel(object sender, EventArgs e) {
            // Dispose of the wait dialog, exit the for-loop
            waiting = false;
            // Clearing waiting makes search and getACL return early, which ends the walk.
            wait.Dispose();
        }//wait_Cancel(object sender, EventArgs e)

        /*
         * The method that actually handles the creation of the wait dialog in a seperate Thread as to 
         * prevent snapping in freezing up if the dialog is going to be open for a long time.
         */
        private void showDialog() {
            // ShowDialog returns when the dialog closes; the loop reopens it until waiting is
            // cleared.
            while(waiting) {
                this.wait.Title = "Searching - Please Wait";
                this.wait.CanCancel = true;
                wait.StatusText = "Press cancel to stop the search";
                this.wait.ShowDialog();         
            }
        }//showDialog()

        /*
         * The method that performs the search
         * @param dir- the Directory to search under
         */
        private void search(String dir) {

            // Checked per folder so a cancel stops the recursion at the next call.
            if (waiting) {
                try {
                    // Depth first: each child is listed, then its own subtree, before the next
                    // sibling.
                    String[] dirList = System.IO.Directory.GetDirectories(dir);

                    if (dirList.Length > 0) {
                        //for i until list length
                        for (int i = 0; i < dirList.Length; i++) {
                            //call find acl information for child
                            getACL(dirList[i], dir);
                            search(dirList[i]);
                        }//for i until length
                    }//if there is more then 0 folders
                }//try
                catch (System.IO.DirectoryNotFoundException) {
                    //handle the directory does not exist error
                    return;
                } catch (System.UnauthorizedAccessException) {
                    //handle the fact we don't have privliges to open the folder

                    return;
                }catch(System.IO.IOException) {
                    //handle the corruption on the directory
                    
                    return;
                }//catch
            }//if waiting
        }//search()

        /*
         * Get the ACL information for the directory
         * @param dir- the directory to find the acl information form
         * @param parent- the parent directory
         */
        private void getACL(String dir, string parent) {
            try {
                // In filtered mode a folder is skipped when its ACL count equals the parent's and
                // every entry is inherited.
                if (waiting) {
                    //read the acl tag
                    if (filtered) {
                        //is the directory information the same as the parent
                        if (!utils.compareACLInfo(dir, parent)) {
                            //process the permissions
                            processACL(dir);
                        }
                    } else {
                        processACL(dir);
                    }
                    
                }
            } catch (PermissionsException e) {
                //General item create a result list
                ResultNode node = new ResultNode();
                node.DisplayName = dir;
                node.SubItemDisplayNames.Add(e.msg);
                node.SubItemDisplayNames.Add(e.msg);
                node.SubItemDisplayNames.Add(e.msg);
                node.SubItemDisplayNames.Add(e.msg);
                node.SubItemDisplayNames.Add(e.msg);
                node.SubItemDisplayNames.Add(e.msg);

                base.ResultNodes.Add(node);
            }
        }//getACL(String dir, string parent)

        /*
         * Find the acl information, match the hash and display the permissions information
         * @param dir- the directory
         */
        private void processACL(String dir) {
            try {
                //Get the ACL list
                rACL.Read(dir);

                foreach (FileSystemAccessRule ace in rACL.acl) {

                    // checkHash turns the SID string into a name for matching against name and the
                    // group list.
                    string identityGroup = rSID.checkHash(ace.IdentityReference.Value, dir);
                    
                    gMemeber.domain = utils.getDomainName().ToLower().Trim();
                    System.Collections.ArrayList identityMembers = gMemeber.whoIsMember(identityGroup);

                    // Matches when the account is directly named, is in a group named by the ACE,
                    // or the ACE identity's members include the account.
                    if (MemberOf.Contains(utils.returnGroup(identityGroup)) || name == identityGroup || identityMembers.Contains(utils.returnGroup(name))) {
                        //match host against group

                        System.Collections.ArrayList attributes = pAdd.addPermissions(rACL.acl, MemberOf, ace, rSID, dir, name);

                        //call group node with the following information // host permissions
                        ResultNode row = new GroupNode(ace, dir, rSID, attributes);
                        // GroupNode adds Allowed/Denied and the applied-to text first; removing
                        // index 0 twice drops both so the six permission columns line up.
                        row.SubItemDisplayNames.RemoveAt(0);
                        row.SubItemDisplayNames.RemoveAt(0);
                        row.DisplayName = dir;
                        row.ImageIndex = 3;

                        //add the information into the result list
                        this.ResultNodes.Add(row);
                        // Only the first matching ACE produces a row; later ACEs for the same
                        // folder are not shown.
                        break; // found object to display so stop looking
                    }//if matched to group

                }//for
                
                
            } catch (PermissionsException e) {
                //General item create a result list
                ResultNode node = new ResultNode();
                node.DisplayName = dir;
                node.SubItemDisplayNames.Add(e.msg);
                node.SubItemDisplayNames.Add(e.msg);
                node.SubItemDisplayNames.Add(e.msg);
                node.SubItemDisplayNames.Add(e.msg);
                node.SubItemDisplayNames.Add(e.msg);
                node.SubItemDisplayNames.Add(e.msg);

                base.ResultNodes.Add(node);
            }
        }//processACL(String dir)


        /*
         * This section of code call the actions from the Action Pane
         * @param action - what class called
         * @param status- status of the process or 
         
         */
        protected override void OnAction(Action action, AsyncStatus status) {
            switch ((string)action.Tag) {
                case "Refresh": {
                        Refresh(true);
                        break;
                    }//case show object only
                case "showAll": {
                        Refresh(false);
                        break;
                    }//case show all objects
            }//swtich
        }//OnAction

        protected override void OnSelectionChanged(SyncStatus status) {
            if (base.SelectedNodes.Count == 0) {
                base.SelectionData.Clear();
            } else {
                // The menu is rebuilt on every selection so Open Directory applies to whatever is
                // now selected.
                base.SelectionData.Update(null, base.SelectedNodes.Count > 1, null, null);
                
                base.SelectionData.ActionsPaneItems.Clear();
                base.SelectionData.ActionsPaneItems.Add(new Action("Open Directory", "Opens the Selected Directoryr", 0, "OpenDir"));
            }//else	
        }//OnSelectionChanged

        protected override void OnSelectionAction(Action action, AsyncStatus status) {
            switch ((string)action.Tag) {
                case "OpenDir": {
                        openDIR();
                        break;
                    }
            }//switch
        }//OnSelectionAction

        /*
         * Method used to open a new Windows Explorer window after the sected Directory
         */
        private void openDIR() {
            // Each selected row opens its own Explorer window; DisplayName holds the full folder
            // path.
            foreach (ResultNode node in this.SelectedNodes) {
                String dirName = node.DisplayName;

                //open explorer at directory
                System.Diagnostics.Process.Start(dirName);
            }//foreach
        }//openDIR()
    }//SearchTree
 }//Microsoft.ManagementConsole
