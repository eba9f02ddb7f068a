using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using System.Threading;
using System.Collections.Generic;

using System.IO;

namespace Microsoft.ManagementConsole {
    /// <summary>
    /// Scope node that, on expansion, adds one child per subfolder, each offering a permissions
    /// view and a traverse view.
    /// </summary>
    public class ExpandNode : ScopeNode {

        public ExpandNode() {

        }//constructor

        /*
         * This method sets up a bew thread for expanding the tree and then calls this new thread
         */
        protected override void OnExpand(AsyncStatus status) {
            status.Title = "Processing";
            //new method to be called
            Thread tr = new Thread(new ThreadStart(Expand));
            //start the thread
            tr.Start();
        }//OnExpand()

        //the delegate for this program
        private delegate void DelegateWithNode(ExpandNode parentNode);

        /*
         * this method sets up the invoke for the C# lang. then calls the AddChildNode method with this object
         */
        private void Expand() {
            DelegateWithNode dx = new DelegateWithNode(this.AddChildNode);
            base.SnapIn.BeginInvoke(dx, new object[] { this });
        }//Expand()

        /*
         * This method sets up all new children nodes on the tree and the view which is displayed when the node is
         * clicked on, this method gets the underlying directories, iterates over the list and then adds the information
         * to the tree. It then sets the information for two avaliabnle Lists: results for permissions information
         * and traverse for traverse list information.
         * @param parentNode- the parent node
         */
        private void AddChildNode(ExpandNode parentNode) {

            //add code to add child nodes
            List<string> children = GetDIRRecursive(parentNode.DisplayName);

            //for each item in children create a new scope node and add the dir name to the display name
            foreach (string s in children) {

                //create the object and add to tree
                ExpandNode child = new ExpandNode();
                // DisplayName carries the full path because child expansion reads it back as the
                // folder to list.
                child.DisplayName = s;
                base.Children.Add(child);

                //create the mmc view for the results display
                MmcListViewDescription viewD = new MmcListViewDescription();
                viewD.DisplayName = "Permissions List";
                viewD.ViewType = typeof(ResultsList);
                viewD.Options = MmcListViewOptions.ExcludeScopeNodes;
                child.ViewDescriptions.Add(viewD);

                //create a traverse list for the result window
                MmcListViewDescription viewD2 = new MmcListViewDescription();
                viewD2.DisplayName = "Traverse List";
                viewD2.ViewType = typeof(TraverseList);
                viewD2.Options = MmcListViewOptions.ExcludeScopeNodes;
                child.ViewDescriptions.Add(viewD2);

                //set the image of the child to the picture
                child.ImageIndex = 3;
                child.SelectedImageIndex = 3;                
            }//foreach
        }//AddChildNode(ExpandNode parentNode)

        /*
         * This method gets the underlying Directories from the directory that is passed in.
         * Only the directories directly below it are listed; any that cannot be read are skipped
         * @param dir- the Directory to expand the tree view from
         */
        public static List<string> GetDIRRecursive(string dir) {

            List<string> dirList = new List<string>();            
            Stack<string> pending = new Stack<string>();
            pending.Push(dir);

            //while there are more branches
            while (pending.Count > 0) {
                //get the next folder
                string folder = pending.Pop();
                try {
                    //add these folders to the current tree
                    dirList.AddRange(Directory.GetDirectories(folder));
                }//try
                catch { }//catch
            }//while items

            return dirList; //return the directory list
        }//GetDIRRecursive(string dir)
    }//class
}//namespace
