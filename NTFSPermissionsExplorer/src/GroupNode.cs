using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.AccessControl;



using Microsoft.ManagementConsole;

namespace Microsoft.ManagementConsole {
    /**
     * This class handles how the Directory object is created and the object to be displayed in the right hand window panel
     */
    class GroupNode : ResultNode {

        public ResolveSID rSID;
        private System.Collections.ArrayList attributes;
        public MatchingArrays MA = new MatchingArrays();        
        private CommonUtils utils = new CommonUtils();

        /**
         * The initial constructor for the GroupNode Object. This will call the method to directory object permissions
         * calculator
         * @param ace - the ACE to display
         * @param dir - the directory
         * @param r - the resolve sid object
         * @param att - the combined permissions, or null to read them from the ACE
         */
        public GroupNode(FileSystemAccessRule ace, String dir, ResolveSID r, System.Collections.ArrayList att) {
            rSID = r;
            attributes = att;
            calculateNodeDisplay(this, ace, dir);
        }//GroupNode(FileSystemAccessRule ace, String dir, ResolveSID r, ArrayList att)


        /*
         * This method calculates the permissions for a given object and format for display. First this method resolves the hash 
         * to get the name of the group in question. Next it calls the method to determine if the group has Allowed or Denied permissions.
         * Once this method has completed, the method calls the method to determine what the permisions this group has been applied to, like
         * this folder or subfolder. Finally the node calls the method to display the actual permissions.
         * 
         * Other considerations: If this method detects that the object does not have a hash that can be resolved, the method simply skips
         * the hash resolution as to save time. The method then performs it's permissions explorer calculations. 
         * 
         * @param node - the node to be displayed
         * @param ace - the Access Control List Object
         * @param dir - the directory or folder class
         */
        public void calculateNodeDisplay(ResultNode node, FileSystemAccessRule ace, String dir) {
            try {
                //check the string
                string identity = rSID.checkHash(ace.IdentityReference.Value, dir);

                //if the string is empty set it to have the hash has a name
                if (identity == "" || identity == null) {
                    node.DisplayName = ace.IdentityReference.Value;
                }//if the display name is empty
                else {
                    node.DisplayName = identity;
                }//else
                checkAllowed(node, ace);
                appliedTo(node, ace);
                accessLevel(node, ace);
            }//try
            catch (Exception) {
                //if a hash is not given set the display name to the hash should there be no hash
                node.DisplayName = ace.IdentityReference.Value;
                checkAllowed(node, ace);
                appliedTo(node, ace);
                accessLevel(node, ace);
            }//catch
        }//calculateNodeDisplay(ResultNode node, FileSystemAccessRule ace)

        /*
         * This method resolves if the Access Control Entity is Allowed or Denied rights to the object
         * @param node- the node object to be modified
         * @param ace- the Access Control Entity containing the Allowed or Denied bit
         */
        private void checkAllowed(ResultNode node, FileSystemAccessRule ace) {
            if (ace.AccessControlType.ToString() == System.Security.AccessControl.AccessControlType.Allow.ToString()) {
                node.SubItemDisplayNames.Add("Allowed");
            }//if the rule is to allow
            else
            {
                node.SubItemDisplayNames.Add("Denied");
            }//else
        }//checkAllowed(ResultNode node, FileSystemAccessRule ace)

        /*
         * This method determines the application of the directory permissions. This method first completes the appending of the 
         * the Inheritance and and propogation flags into a single variable to be checked. Once the variables are combined, this
         * method determines if the flag entry equates to one of the known display names of the applied to section
         * @param node- the node to be modified
         * @param ace- the Access control entry containing the flags for this method to determine the application
         */
        private void appliedTo(ResultNode node, FileSystemAccessRule ace) {
            //The below code places the correct String values into the access rules
            string Inheritance = ace.InheritanceFlags.ToString();
            Inheritance = Inheritance.Replace(" ", "");

            string Propagation = ace.PropagationFlags.ToString();
            Propagation = Propagation.Replace(" ", "");

            //split the string into two single strings
            String[] InheritanceList = Inheritance.Split(',');
            String[] PropagationList = Propagation.Split(',');

            //create a array of the string values
            System.Collections.ArrayList flags = new System.Collections.ArrayList();
            flags.AddRange(InheritanceList);

            //if the propagation is the empty value, do not add the vaue to the array
            if (Propagation != "None") {
                flags.AddRange(PropagationList);
            }//if not none                        

            /*
             * If the n equates to only 1, determine the values that n is, and add the corresponding display name to the 
             * result node
             */
            if (flags.Count == 1) {
                if (flags.Contains("None")) {
                    node.SubItemDisplayNames.Add("This Folder Only");
                }//if none

                if (MA.compareArrayList(flags, MA.ThisFolderAndSubfolders)) {
                    node.SubItemDisplayNames.Add("This Folder & Subfolders");
                }//if 'containerinherit'
                else if (MA.compareArrayList(flags, MA.ThisFolderAndFiles)) {
                    node.SubItemDisplayNames.Add("This Folder & Files");
                }//else if 'objectinherit'
                else if (MA.compareArrayList(flags, MA.ThisFolderOnly)) {
                    node.SubItemDisplayNames.Add("This Folder Only");
                }//else if inherit
            }//if n==1

            /*
             * If the n equates to only 2, determine the values that n is, and add the corresponding display name to the 
             * result node
             */
            if (flags.Count == 2) {
                if (MA.compareArrayList(flags, MA.SubfoldersOnly)) {
                    node.SubItemDisplayNames.Add("Subfolder Only");
                }//if 'first check'
                else if (MA.compareArrayList(flags, MA.ThisFolderAndSubfolders2)) {
                    node.SubItemDisplayNames.Add("This Folder & Subfolders");
                }//else if 'second check'
                else if (MA.compareArrayList(flags, MA.FilesOnly) || MA.compareArrayList(flags, MA.FilesOnly2)) {
                    node.SubItemDisplayNames.Add("Files Only");
                }//else if 'third check'
                else if (MA.compareArrayList(flags, MA.ThisFolderSubfolderAndFiles)) {
                    node.SubItemDisplayNames.Add("This Folder, Subfolder & Files");
                }//else if 'fourth check'
            }//if n==2 and thus contains 'objectinherit' and 'subfolderinherit

            /*
             * If the n equates to only 3, determine the values that n is, and add the corresponding display name to the 
             * result node
             */
            if (flags.Count == 3) {
                if (MA.compareArrayList(flags, MA.SubfolderAndFilesOnly)) {
                    node.SubItemDisplayNames.Add("Subfolders & Files Only");
                }//if 'first check'
                else if (MA.compareArrayList(flags, MA.ThisFolderSubfolderAndFiles2)) {
                    node.SubItemDisplayNames.Add("This Folder, Subfolder & Files");
                }//else if 'second check'
            }//if n==3 and thus contains values that equate to subfolder and files applied

            /*
             * For the case above 3 every value will match 'This Folder, Subfolder and Files'. Thus Only needs to be
             * a single method
             */
            if (flags.Count > 3) {
                node.SubItemDisplayNames.Add("This Folder, Subfolder & Files");
            }//if n>3             
        }//appliedTo(ResultNode node, FileSystemAccessRule ace)

        /*
         * This method handles the displaying of the permissions associated with the Access Control Entity. Primarily this
         * method will firstly determine how the ACL was read, that is from native Windows Code, or from .NET code then the method
         * will determine the actual permissions that were applied to the directory. Finally this method will iterate over the lists of
         * permissions provided in the class constants to determine the exact permissions displayed to the user in accordance to the
         * CACLS specifications documented in the MSDOS Interface manual (2005)
         * @param node- the node to be modified
         * @param ace- the Access Control Entity holding the permissions for the sepcific node
         */
        private void accessLevel(ResultNode node, FileSystemAccessRule ace) {

            try {
                System.Collections.ArrayList attArray = new System.Collections.ArrayList();
                if (attributes != null) {//if contains attributes
                    attArray = attributes;

                    // An empty combined set means nothing is granted; the Allowed/Denied column is
                    // forced to Denied.
                    if (attArray.Count == 0) {
                        node.SubItemDisplayNames[0] = "Denied";
                    }
                }//if not empty
                else {
                    // The raw mask is formatted through Mask, whose flag names feed the
                    // comparisons below.
                    uint Num = (uint)ace.FileSystemRights;
                    //cast as int
                    string input = Mask.Format(typeof(Mask), Num, "g");
                    input = input.Replace(" ", "");

                    string[] Split = input.Split(',');
                    attArray.AddRange(Split);
                }//else

                bool isAlreadySet = false;

                //find the permissions
                if (attArray.Count == 14 || MA.compareArrayList(attArray, MA.GenericAll)) {//if all equal
                    isAlreadySet = true;
                    node.SubItemDisplayNames.Add("X"); //full control
                    attArray.Clear();
                }//if array match
                else {
                    node.SubItemDisplayNames.Add("");
                }//else

                // The count test stops a superset from matching: 11 names for Modify, 6 for Read &
                // Exec, 5 for Read and for Write.
                if ((attArray.Count == 11 && MA.compareArrayList(attArray, MA.ModifyArray)) || MA.compareArrayList(attArray, MA.GenericModify)) {//if array contains modify
                    isAlreadySet = true;
                    node.SubItemDisplayNames.Add("X"); //modify
                    attArray.Clear();
                } else {
                    node.SubItemDisplayNames.Add("");
                }//else

                if ((attArray.Count == 6 && MA.compareArrayList(attArray, MA.ReadExecArray)) || MA.compareArrayList(attArray, MA.GenericReadExec)) {//if array contians readExec
                    isAlreadySet = true;
                    node.SubItemDisplayNames.Add("X"); //read exec
                    attArray.Clear();
                } else {
                    node.SubItemDisplayNames.Add("");
                }//else

                if ((attArray.Count == 5 && MA.compareArrayList(attArray, MA.ReadArray)) || MA.compareArrayList(attArray, MA.GenericRead)) {//if array contains read
                    isAlreadySet = true;
                    node.SubItemDisplayNames.Add("X"); //just read
                    attArray.Clear();
                } else {
                    node.SubItemDisplayNames.Add("");
                }//else

                if ((attArray.Count == 5 && MA.compareArrayList(attArray, MA.WriteArray)) || MA.compareArrayList(attArray, MA.GenericWrite)) {//if array contians write
                    isAlreadySet = true;
                    node.SubItemDisplayNames.Add("X"); //just write
                    attArray.Clear();
                } else {
                    node.SubItemDisplayNames.Add("");
                }//else
                
                // No standard level matched, so the Special column shows abbreviated rights such
                // as "R-Rx-Ra-Rp-S".
                if (!isAlreadySet) {
                    node.SubItemDisplayNames.Add(utils.getAttribute(attArray));
                }
            }//try
            catch (PermissionsException e) {
                //general item so create a result list
                node.SubItemDisplayNames.Add(e.msg);
                node.SubItemDisplayNames.Add(e.msg);
                node.SubItemDisplayNames.Add(e.msg);
                node.SubItemDisplayNames.Add(e.msg);
                node.SubItemDisplayNames.Add(e.msg);
                node.SubItemDisplayNames.Add(e.msg);
                node.SubItemDisplayNames.Add(e.msg);
            }            
        }//accessLevel(ResultNode node, FileSystemAccessRule ace)
    }//GroupNode
}//Microsoft.ManagementConsole
