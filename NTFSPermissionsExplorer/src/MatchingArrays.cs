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
            String[] list = {"FileReadData", "FileWriteData", "FileAppendData", "FileReadEA", "FileWriteEA",
                            "FileExecute", "FileReadAttributes", "FileWriteAttributes", "Delete", "ReadControl", "Synchronize"};
            String[] readEx = { "FileReadData", "FileReadEA", "FileExecute", "FileReadAttributes", "ReadControl", "Synchronize"};
            String[] r = {"FileReadData", "FileReadEA", "FileReadAttributes", "ReadControl", "Synchronize"};
            String[] w = { "FileWriteData", "FileAppendData", "FileWriteEA", "FileWriteAttributes", "Synchronize" };
            String[] genGX = { "GenericAll" };
            String[] genG = { "GenericRead" };
            String[] genW = { "GenericWrite" };
            String[] genR = { "GenericRead", "GenericExecute" };
            String[] genM = { "GenericRead", "GenericExecute", "GenericWrite" };
            String[] ThisFolderSubfoldersX = { "ContainerInherit" };
            String[] ThisFolderSubfolders = { "ContainerInherit", "Inherit" };
            String[] SubfoldersFiles = { "ObjectInherit", "ContainerInherit", "InheritOnly" };
            String[] SubfoldersConOnlyX = { "ContainerInherit", "InheritOnly" };
            String[] FilesOnlyX = { "ObjectInherit", "InheritOnly" };
            String[] FilesObj = { "ObjectInherit", "Inherit" };
            String[] ThisFolderAndFilesArr = { "Inherit" };
            String[] ThisFolderSubfolderAndFilesArr = { "ObjectInherit" };
            String[] ThisFolderSubfolderAndFilesArrX = { "ObjectInherit", "ContainerInherit" };
            String[] ThisFolderSubfolderAndFilesX = { "ObjectInherit", "ContainerInherit", "Inherit" };

            ModifyArray = new ArrayList(list);
            ReadExecArray = new ArrayList(readEx);
            ReadArray = new ArrayList(r);
            WriteArray = new ArrayList(w);
            GenericAll = new ArrayList(genGX);
            GenericRead = new ArrayList(genG);
            GenericWrite = new ArrayList(genW);
            GenericReadExec = new ArrayList(genR);
            GenericModify = new ArrayList(genM);
            // ThisFolderOnly and ThisFolderAndFiles hold swapped arrays; appliedTo relies on these
            // values as they stand.
            ThisFolderOnly = new ArrayList(ThisFolderAndFilesArr);
            ThisFolderAndSubfolders = new ArrayList(ThisFolderSubfoldersX);
            ThisFolderAndSubfolders2 = new ArrayList(ThisFolderSubfolders);
            SubfolderAndFilesOnly = new ArrayList(SubfoldersFiles);
            SubfoldersOnly = new ArrayList(SubfoldersConOnlyX);
            FilesOnly = new ArrayList(FilesOnlyX);
            FilesOnly2 = new ArrayList(FilesObj);
            ThisFolderAndFiles = new ArrayList(ThisFolderSubfolderAndFilesArr);
            ThisFolderSubfolderAndFiles = new ArrayList(ThisFolderSubfolderAndFilesArrX);
            ThisFolderSubfolderAndFiles2 = new ArrayList(ThisFolderSubfolderAndFilesX);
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
