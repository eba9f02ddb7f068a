using System;
using System.Collections;

namespace Microsoft.ManagementConsole {
    /**
     * This class is used to hold the Directory object constants. These constants are denoted by the 
     * array values inside the class. Each array is a representation of what permissions and entities should be denoted
     * a particular value as the display name suggests  
     */
    class MatchingArrays {

        public ArrayList ModifyArray;
        public ArrayList ReadExecArray;
        public ArrayList ReadArray;
        public ArrayList WriteArray;
        public ArrayList GenericAll;
        public ArrayList GenericRead;
        public ArrayList GenericWrite;
        public ArrayList GenericReadExec;
        public ArrayList GenericModify;
        public ArrayList ThisFolderAndSubfolders;
        public ArrayList SubfolderAndFilesOnly;
        public ArrayList ThisFolderSubfolderAndFiles2;
        public ArrayList SubfoldersOnly;
        public ArrayList ThisFolderAndSubfolders2;
        public ArrayList FilesOnly;
        public ArrayList FilesOnly2;
        public ArrayList ThisFolderAndFiles;
        public ArrayList ThisFolderSubfolderAndFiles;
        public ArrayList ThisFolderOnly;
 


        /*
         * This constructor sets all of the constant values to the arrays for statis comparison at a later date
         */
        public MatchingArrays() {
            // Each table holds flag names as produced by enum formatting; tests elsewhere pair
            // them with exact counts.
            String[] modify = {"FileReadData", "FileWriteData", "FileAppendData", "FileReadEA", "FileWriteEA",
                            "FileExecute", "FileReadAttributes", "FileWriteAttributes", "Delete", "ReadControl", "Synchronize"};
            String[] readExec = { "FileReadData", "FileReadEA", "FileExecute", "FileReadAttributes", "ReadControl", "Synchronize"};
            String[] read = {"FileReadData", "FileReadEA", "FileReadAttributes", "ReadControl", "Synchronize"};
            String[] write = { "FileWriteData", "FileAppendData", "FileWriteEA", "FileWriteAttributes", "Synchronize" };
            String[] genericAll = { "GenericAll" };
            String[] genericRead = { "GenericRead" };
            String[] genericWrite = { "GenericWrite" };
            String[] genericReadExec = { "GenericRead", "GenericExecute" };
            String[] genericModify = { "GenericRead", "GenericExecute", "GenericWrite" };
            String[] thisFolderAndSubfolders = { "ContainerInherit" };
            String[] thisFolderAndSubfolders2 = { "ContainerInherit", "Inherit" };
            String[] subfolderAndFilesOnly = { "ObjectInherit", "ContainerInherit", "InheritOnly" };
            String[] subfoldersOnly = { "ContainerInherit", "InheritOnly" };
            String[] filesOnly = { "ObjectInherit", "InheritOnly" };
            String[] filesOnly2 = { "ObjectInherit", "Inherit" };
            String[] thisFolderOnly = { "Inherit" };
            String[] thisFolderAndFiles = { "ObjectInherit" };
            String[] thisFolderSubfolderAndFiles = { "ObjectInherit", "ContainerInherit" };
            String[] thisFolderSubfolderAndFiles2 = { "ObjectInherit", "ContainerInherit", "Inherit" };

            ModifyArray = new ArrayList(modify);
            ReadExecArray = new ArrayList(readExec);
            ReadArray = new ArrayList(read);
            WriteArray = new ArrayList(write);
            GenericAll = new ArrayList(genericAll);
            GenericRead = new ArrayList(genericRead);
            GenericWrite = new ArrayList(genericWrite);
            GenericReadExec = new ArrayList(genericReadExec);
            GenericModify = new ArrayList(genericModify);
            ThisFolderOnly = new ArrayList(thisFolderOnly);
            ThisFolderAndSubfolders = new ArrayList(thisFolderAndSubfolders);
            ThisFolderAndSubfolders2 = new ArrayList(thisFolderAndSubfolders2);
            SubfolderAndFilesOnly = new ArrayList(subfolderAndFilesOnly);
            SubfoldersOnly = new ArrayList(subfoldersOnly);
            FilesOnly = new ArrayList(filesOnly);
            FilesOnly2 = new ArrayList(filesOnly2);
            ThisFolderAndFiles = new ArrayList(thisFolderAndFiles);
            ThisFolderSubfolderAndFiles = new ArrayList(thisFolderSubfolderAndFiles);
            ThisFolderSubfolderAndFiles2 = new ArrayList(thisFolderSubfolderAndFiles2);
        }//initialization

        /*
         * This method compares the array list passed in with the current array list to determine if they match
         * in this instance the Actual parameter will be compared against the current arrayList. If they match
         * return true or false if they don't. 
         * @param Permissions- array list to be tested
         * @param Actual- the original known values
         */
        public bool compareArrayList(ArrayList Permissions, ArrayList Actual) {
            foreach (String i in Actual) {
                if (!Permissions.Contains(i)) {
                    return false;
                }//if none match return false
            }//for each item in the array list
            return true;
        }//compareArrayList(ArrayList Actual)
    }//class
}//Microsoft.ManagementConsole
