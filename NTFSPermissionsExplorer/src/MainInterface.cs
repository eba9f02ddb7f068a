/*
 * Builds the MMC snap-in's scope tree. The constructor loads five embedded bitmaps, and
 * OnInitialize adds them to SmallImages in a fixed order, so their positions become the ImageIndex
 * values the nodes use. OnInitialize then creates a root node with three children: Logical Drives,
 * a UNC node offering a Specify UNC Path action, and Search. It then calls getAllLogicalDrives,
 * which hands the drive list to addLogicalDrives. That method attaches one expandable node, with a
 * permissions view and a traverse view, for each ready NTFS drive that is fixed or network.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Management;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

namespace Microsoft.ManagementConsole
{
    [SnapInSettings("{BAD6FC5B-4941-4336-AE04-6AECBE2D91D8}",
        DisplayName = "NTFS Permissions Explorer",
        Description = "Allows you to explore NTFS permissions from local and remote drives.",
        Vendor = "© Jordan Wells")]
    public class MainInterface : SnapIn
    {
        Assembly _assembly = null;
        /// <summary>
        /// The streams are kept in fields for the life of the snap-in, because a Bitmap built from
        /// a stream expects that stream to stay open while the bitmap is in use.
        /// </summary>
        System.IO.Stream _iconCompStream;
        System.IO.Stream _iconSearchStream;
        System.IO.Stream _iconUNCStream;
        System.IO.Stream _iconFolderStream;
        System.IO.Stream _iconGroupStream;

        Bitmap compIcon;
        Bitmap searchIcon;
        Bitmap UNCIcon;
        Bitmap folder;
        Bitmap group;
             
        public MainInterface()
        {
            try
            {// Load embedded resources
                // Resource names are the default namespace plus the file name.
                // GetManifestResourceStream returns null for an unknown name, which makes the
                // Bitmap constructor throw and ends up in the catch below.
                _assembly = System.Reflection.Assembly.GetExecutingAssembly();
                _iconCompStream = _assembly.GetManifestResourceStream("Microsoft.ManagementConsole.drive.bmp");
                compIcon = new Bitmap(_iconCompStream);

                _iconSearchStream = _assembly.GetManifestResourceStream("Microsoft.ManagementConsole.Search.bmp");
                searchIcon = new Bitmap(_iconSearchStream);

                _iconUNCStream = _assembly.GetManifestResourceStream("Microsoft.ManagementConsole.Drive_Net.bmp");
                UNCIcon = new Bitmap(_iconUNCStream);

                _iconFolderStream = _assembly.GetManifestResourceStream("Microsoft.ManagementConsole.Folder.bmp");
                folder = new Bitmap(_iconFolderStream);

                _iconGroupStream = _assembly.GetManifestResourceStream("Microsoft.ManagementConsole.Group.bmp");
                group = new Bitmap(_iconGroupStream);
            }
            catch
            {
                // Loading stops at the first failure, so every icon after the failing one stays
                // null.
                MessageBox.Show("error loading resource");
            }
        }
        
        protected override void OnInitialize()
        {                     
            // The order of these Add calls sets the image indices: drive 0, search 1, UNC 2,
            // folder 3, group 4; the ImageIndex values below depend on it.
            SmallImages.Add(compIcon);
            SmallImages.Add(searchIcon);
            SmallImages.Add(UNCIcon);
            SmallImages.Add(folder);
            SmallImages.Add(group);

            // Configure the root node.
            RootNode = new ScopeNode();
            RootNode.DisplayName = "NTFS Permissions";
            RootNode.ImageIndex = 0;
            RootNode.SelectedImageIndex = 0;

            // Add a simple child.
            string childNodeName1 = "Logical Drives";
            ScopeNode childNode = new ExpandNode();
            childNode.DisplayName = childNodeName1;
            RootNode.Children.Add(childNode);

            string childNodeName2 = "UNC";
            ScopeNode childNodeuNC = new UNCNode();
            childNodeuNC.DisplayName = childNodeName2;
            childNodeuNC.ImageIndex = 2;
            childNodeuNC.SelectedImageIndex = 2;
            // The tag "newUNC" is the key UNCNode.OnAction switches on; the 0 is the action's
            // image index.
            childNodeuNC.ActionsPaneItems.Add(new Action("Specify UNC Path",
                                                         "Allows you to specify a UNC path",
                                                         0,
                                                         "newUNC"));
            RootNode.Children.Add(childNodeuNC);

            string childNodeName3 = "Search";
            // The Search node reuses UNCNode, but unlike the UNC node it is given no action here.
            ScopeNode childNodeSearch = new UNCNode();
            childNodeSearch.ImageIndex = 1;
            childNodeSearch.SelectedImageIndex = 1;
            childNodeSearch.DisplayName = childNodeName3;
            RootNode.Children.Add(childNodeSearch);
            
            // Add child nodes.
            getAllLogicalDrives(childNode);            
        }      

        /// <summary>
        /// The node building also runs inside the try, so an I/O error on any drive ends the loop
        /// silently and leaves only the drive nodes added so far. An access failure is reported to
        /// the user instead.
        /// </summary>
        public void getAllLogicalDrives(ScopeNode Logical)
        {
            try
            {
                DriveInfo[] logDrive = DriveInfo.GetDrives();
                addLogicalDrives(logDrive, Logical);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
                MessageBox.Show("You don't have permissions to view the local drives\n" + 
                                "Please reload the SnapIn under auser account with the correct elevation of privilages");
            }
        }

        public void addLogicalDrives(DriveInfo[] arrayOfDrives, ScopeNode Logical)
        {
            
            foreach (DriveInfo driveObj in arrayOfDrives)
            {
                // DriveType is compared by its enum name, so only Fixed and Network drives pass;
                // for example, a DVD drive reports CDRom and gets no node.
                if (driveObj.DriveType.ToString() == "Fixed" || driveObj.DriveType.ToString() == "Network")
                {
                    // Only allow NTFS formated drives to be added to the list; a drive that is not
                    // ready has no format to read and is passed over
                    if (driveObj.IsReady && driveObj.DriveFormat == "NTFS")
                    {
                        // The display name is the drive root, such as C:\. The two views are
                        // offered in the order added: Permissions List first, then Traverse List.
                        ScopeNode tmpChildNode = new ExpandNode();
                        tmpChildNode.DisplayName = driveObj.Name;

                        MmcListViewDescription resultDesc = new MmcListViewDescription();
                        resultDesc.DisplayName = "Permissions List";
                        resultDesc.ViewType = typeof(ResultsList);
                        // ExcludeScopeNodes keeps child scope nodes out of the list, so it shows
                        // only the view's own items.
                        resultDesc.Options = MmcListViewOptions.ExcludeScopeNodes;

                        tmpChildNode.ViewDescriptions.Add(resultDesc);

                        MmcListViewDescription resultDesc1 = new MmcListViewDescription();
                        resultDesc1.DisplayName = "Traverse List";
                        resultDesc1.ViewType = typeof(TraverseList);
                        resultDesc1.Options = MmcListViewOptions.ExcludeScopeNodes;

                        tmpChildNode.ViewDescriptions.Add(resultDesc1);
                        Logical.Children.Add(tmpChildNode);
                    }
                }
            }
        }      
    }
}
