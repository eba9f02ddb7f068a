using System;
using System.Text.RegularExpressions;
using System.Security.AccessControl;
using System.Collections;

namespace Microsoft.ManagementConsole {
    /*
     * This class provides utilities to the classes within this application 
     */
    public class CommonUtils {

        /// <summary>
        /// Shared reader: compareACLInfo reads child then parent into it, so the child's collection
        /// must be taken before the second read.
        /// </summary>
        ReadACL rACL = new ReadACL();

        public CommonUtils() {

        }//constructor

        /*
         * This method checks what type of UNC path the application has been provided
         * @param toTest - the path to check
         */
        public bool checkString(String toTest) {
            bool good = false;

            //if the string isn't null and matches the proper UNC documentation  
            if (toTest != null && toTest.IndexOf(@"\\") > -1) {
                good = true;
            }//if test equals UNC
            return good;
        }//checkString

        /*
         * This method resolves an existing UNC path and returns the split string values
         * @param toSplit - the string to split
         */
        public String[] splitUNCString(String toSplit) {
            return toSplit.Split('\\');
        }//splitUNCString(String toSplit)

        /*
         * This method check the type of group being managed
         * @param toTest - the group type to test
         */
        public bool checkGroupString(String toTest) {
            bool good = false;

            //if the string isn't null and contains a domain separator
            if (toTest != null && toTest.IndexOf(@"\") > -1) {
                good = true;
            }//if test contains separator
            return good;
        }//checkGroupString

        /*
         * This method compares the inherited values between the child and parent directory
         * @param child - the child directory to be compared against
         * @param parents - the parent directory to be compared
         */
        public bool compareACLInfo(String child, String parents) {

            // Returns true only when the parent is given, both have the same number of entries,
            // and every child entry is inherited.
            bool same = true;

            try {

                if (parents != null) {
                    //get child information
                    rACL.Read(child);
                    AuthorizationRuleCollection cAcl = rACL.acl;

                    //get the parent information
                    rACL.Read(parents);
                    AuthorizationRuleCollection pAcl = rACL.acl;

                    ArrayList childACL = new ArrayList(cAcl);
                    ArrayList parentACL = new ArrayList(pAcl);

                    //compare the child information for inheritance with parents if they are inherited from the parent
                    //if they match, don't display them.
                    if (childACL.Count == parentACL.Count) {

                        foreach (FileSystemAccessRule ace in childACL) {
                            if (!ace.IsInherited) {
                                same = false;
                                break;
                            }
                        }//find all the inherited directories
                    }//if the count of the child and parent directories match
                    else {
                        same = false;
                    }//else
                }//if the parent isn't null
                else {
                    same = false;
                }
            } catch (PermissionsException) {
                return false;
            }//catch

            return same;
        }//sameACLInfo

        /*
         * This method returns the base value permissions
         * @param Permissions - the array lsit of items returned from checking the Access Control list
         */
        public String getAttribute(ArrayList Permissions) {

            ArrayList attArray = new ArrayList();

            if (Permissions.Contains("FileReadData")) {
                attArray.Add("R");
            }//if currently has data read

            if (Permissions.Contains("FileWriteData")) {
                attArray.Add("W");
            }//if currently has wriet permission

            if (Permissions.Contains("FileAppendData")) {
                attArray.Add("A");
            }//if currently has append permission.  

            if (Permissions.Contains("FileReadEA")) {
                attArray.Add("Rx");
            }//read extended attributes

            if (Permissions.Contains("FileWriteEA")) {
                attArray.Add("Wx");
            }//write extended attributes

            if (Permissions.Contains("FileExecute")) {
                attArray.Add("X");
            }//execute permissions

            if (Permissions.Contains("FileDeleteChild")) {
                attArray.Add("Dc");
            }//delete subfolder and files permission

            if (Permissions.Contains("FileReadAttributes")) {
                attArray.Add("Ra");
            }//read attributes

            if (Permissions.Contains("FileWriteAttributes")) {
                attArray.Add("Wa");
            }//assuming it's equal to write attributes

            if (Permissions.Contains("Delete")) {
                attArray.Add("D");
            }//permission to delete

            if (Permissions.Contains("ReadControl")) {
                attArray.Add("Rp");
            }//read permission

            if (Permissions.Contains("WriteDac")) {
                attArray.Add("Wp");
            }//write permission

            if (Permissions.Contains("WriteOwner")) {
                attArray.Add("Co");
            }//change owner

            if (Permissions.Contains("Synchronize")) {
                attArray.Add("S");
            }//synchronize permission

            //return a string replaced with -
            return string.Join("-", (System.String[])attArray.ToArray(System.Type.GetType("System.String")));

        }//havePermission()

        /*
         * This method returns the group name from the hash group name
         * @param inGroup - the group name to split
         */
        public String returnGroup(String inGroup) {
            String returnGroup = "";
            if (inGroup != null) {
                if (inGroup.IndexOf(@"\") > -1) {
                    String[] list = inGroup.Split('\\');

                    // Keeps only the part after the first '\', so "DOMAIN\Users" gives "Users".
                    returnGroup = list[1];
                }//if there is a UNC tag
                else {
                    returnGroup = inGroup;
                }//else
            }//if there is data
            return returnGroup;
        }//returnGroup(String inGroup)

        /*
         * This method takes a given directory and determines if the directory follows the UNC Pattern.
         * @param uncPath - the UNC path to check
         */
        public Boolean checkUNCPath(string uncPath) {
            Regex r;

            // Pattern to match for the UNC path
            string Pattern = "^\\\\\\\\[^<>:/|?*'\"\\\\]+(\\\\[^<>:/|?*'\"\\\\]+)+\\\\?$";
            r = new Regex(Pattern);

            //if it matches return value
            if (r.IsMatch(uncPath)) {
                return true;
            }//is patter matches

            return false;
        }//IsValidPath

        /*
        * This method takes a given directory and determines if the directory follows the DOS DRIVE Pattern.
        * @param dirPath - the directory to check
        */
        public Boolean checkDIRpath(String dirPath) {
            Regex r;

            // Pattern to match for the drive path
            string Pattern = "^([a-zA-Z]\\:)((\\\\)|(\\\\[^<>:/|?*'\"\\\\]+)+\\\\?)$";
            r = new Regex(Pattern);

            //if it matches return value
            if (r.IsMatch(dirPath)) {
                return true;
            }//is patter matches

            return false;
        }//checkDIRPath(String dirPath)
        

        /*
         * This method gets the Domain for the Host in question
         */
        public String getDomainName() {
            try {
                //get the machine name of the host in question
                String machineName = System.Environment.MachineName;

                String domainRetrieved;

                //from the end of the machine name to the end of the host retrieved, get the domain value
                int Start = machineName.Length;
                // The domain is taken as the host's full name after the machine name and its dot,
                // e.g. "pc1.corp.local" gives "corp.local".
                domainRetrieved = System.Net.Dns.GetHostByName("localhost").HostName;
                int strLength = domainRetrieved.Length;

                //grab the rest of the string
                char[] CharArray = domainRetrieved.ToCharArray(Start + 1, strLength - Start - 1);
                domainRetrieved = new string(CharArray);

                //return the domain
                return domainRetrieved;

            } catch {
                //If there is an issue with the domain retrieval awat, return the default value, should the previous method fail
                return System.Environment.UserDomainName;
            }
        }//getDomainName()
    }//commonUtils
}//Microsoft.ManagementConsole
