/*
 * Drives MainInterface as MMC would, through the stub library's host calls: DoExpand and DoAction
 * on scope nodes, View.Open to create a view, Select for rows, and DoAction or DoSelectionAction
 * on views. Each test gets its own random temp folder holding a, a\a1 and b, plus a newly
 * initialized snap-in. Folder rules cannot be read on this runtime, so rows show
 * PlatformNotSupportedException where a permission would be. Prompts, message boxes and windows
 * are answered or collected through Dialogs.Answer and Dialogs.Close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.ManagementConsole;
using Xunit;
using Action = Microsoft.ManagementConsole.Action;

namespace Tests
{
    /// <summary>The snap-in's jobs, driven through the MMC stand-in as MMC drives them.</summary>
    public class SnapInTests
    {
        /// <summary>
        /// A new random folder under the temp path for each test, so tests do not share folders.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly MainInterface snapIn = new MainInterface();
        /// <summary>
        /// The account that every hand-made selection row names; search node names and window texts
        /// are checked against it.
        /// </summary>
        private readonly string account = Environment.MachineName + "\\root";

        public SnapInTests()
        {
            // CreateDirectory makes root and a on the way to a1, so four folders exist: root, a,
            // a1 and b.
            Directory.CreateDirectory(Path.Combine(root, "a", "a1"));
            Directory.CreateDirectory(Path.Combine(root, "b"));
            snapIn.Initialize();
        }

        /// <summary>
        /// Tests sort both sides before comparing against this list, so the order in which the
        /// snap-in lists folders does not matter.
        /// </summary>
        private string[] Folders { get { return new[] { root, Path.Combine(root, "a"), Path.Combine(root, "a", "a1"), Path.Combine(root, "b") }; } }

        /// <summary>
        /// First throws when no child has the name, so calling this alone asserts that the node
        /// exists.
        /// </summary>
        private ScopeNode Child(ScopeNode node, string name) { return node.Children.First(c => c.DisplayName == name); }

        private static Action Find(List<ActionsPaneItem> items, string name) { return items.Cast<Action>().First(a => a.DisplayName == name); }

        // The folder as a drive node under Logical Drives, as addLogicalDrives makes one.
        private ScopeNode Drive()
        {
            ScopeNode drive = new ExpandNode { DisplayName = root };
            drive.ViewDescriptions.Add(new MmcListViewDescription { DisplayName = "Permissions List", ViewType = typeof(ResultsList) });
            drive.ViewDescriptions.Add(new MmcListViewDescription { DisplayName = "Traverse List", ViewType = typeof(TraverseList) });
            // Adding the node to Logical Drives' children attaches it in the stub, setting its
            // Parent and SnapIn. Views later call SelectScopeNode, which goes through node.SnapIn.
            Child(snapIn.RootNode, "Logical Drives").Children.Add(drive);
            return drive;
        }

        // The drive's Permissions List with one row for the group, selected.
        private ResultsList Selected(ScopeNode drive, string group)
        {
            // View 0 is the Permissions List. The row is added by hand rather than read from the
            // folder, and Select raises OnSelectionChanged, after which the selection actions are
            // looked up in SelectionData.
            ResultsList list = (ResultsList)View.Open(drive, drive.ViewDescriptions[0]);
            list.ResultNodes.Add(new ResultNode { DisplayName = group });
            list.Select(list.ResultNodes);
            return list;
        }

        // The search node that the selection's action (Search Tree or Search Drive) adds under Search.
        private ScopeNode Search(ResultsList list, string action, string folder)
        {
            list.DoSelectionAction(Find(list.SelectionData.ActionsPaneItems, action));
            // The new node is named "folder > account" and sits under Search; Child throws if it
            // is not there.
            return Child(Child(snapIn.RootNode, "Search"), folder + " > " + account);
        }

        [Fact]
        public void LoadBuildsTheRootWithDrivesUncAndSearch()
        {
            Assert.Equal("NTFS Permissions", snapIn.RootNode.DisplayName);
            Assert.Equal(new[] { "Logical Drives", "UNC", "Search" }, snapIn.RootNode.Children.Select(c => c.DisplayName));
            // Single requires UNC to offer exactly one action.
            Action unc = (Action)Child(snapIn.RootNode, "UNC").ActionsPaneItems.Single();
            Assert.Equal("Specify UNC Path", unc.DisplayName);
            Assert.Empty(Child(snapIn.RootNode, "Search").ActionsPaneItems);
            // Only set entries count: five small images must be non-null.
            Assert.Equal(5, snapIn.SmallImages.Count(i => i != null));
        }

        [Fact]
        public void SpecifyUncPathAddsAValidPathAndHintsAtAnInvalidOne()
        {
            ScopeNode unc = Child(snapIn.RootNode, "UNC");
            Action specify = (Action)unc.ActionsPaneItems[0];
            // The answer has a trailing space and the node name has none, so the input is trimmed;
            // the prompt must be the only dialog.
            Assert.Equal(new[] { "Please Enter the UNC Path" }, Dialogs.Answer(() => unc.DoAction(specify), @"\\server\share "));
            ScopeNode added = unc.Children.Single();
            Assert.Equal(@"\\server\share", added.DisplayName);
            Assert.IsType<ExpandNode>(added);
            Assert.Equal(new[] { typeof(ResultsList), typeof(TraverseList) }, added.ViewDescriptions.Select(d => d.ViewType));

            foreach (string invalid in new[] { "", @"C:\data" })
            {
                List<string> shown = Dialogs.Answer(() => unc.DoAction(specify), invalid);
                // shown[0] is the prompt and shown[1] the hint. Neither an empty answer nor a
                // local drive path adds a node, as the Single below checks.
                Assert.StartsWith("Please enter the path of a Remote Resourse", shown[1]);
            }
            Assert.Single(unc.Children);
        }

        [Fact]
        public void ExpandingAFolderAddsOneChildPerSubfolderWithBothViews()
        {
            ScopeNode drive = Drive();
            drive.DoExpand();
            // The children are read only after RunInvoked returns true within ten seconds.
            Assert.True(snapIn.RunInvoked(TimeSpan.FromSeconds(10)));
            // a1 lies below a, so only a and b appear.
            Assert.Equal(new[] { Path.Combine(root, "a"), Path.Combine(root, "b") }, drive.Children.Select(c => c.DisplayName).OrderBy(n => n));
            foreach (ScopeNode child in drive.Children)
            {
                Assert.Equal(new[] { "Permissions List", "Traverse List" }, child.ViewDescriptions.Select(d => d.DisplayName));
                Assert.Equal(new[] { typeof(ResultsList), typeof(TraverseList) }, child.ViewDescriptions.Select(d => d.ViewType));
                // Folder children take image 3.
                Assert.Equal(3, child.ImageIndex);
            }
        }

        // On a UNC node the view asks WMI for the domain first; MONO_IOMAP maps \\tmp\x to /tmp/x.
        [Fact]
        public void PermissionsListOfAnUnreadableFolderShowsTheErrorView()
        {
            ScopeNode unc = Child(snapIn.RootNode, "UNC");
            // The UNC path is built from the temp folder: /tmp/xyz loses its leading slash, its
            // slashes become backslashes, and two backslashes are put in front, giving \\tmp\xyz.
            Dialogs.Answer(() => unc.DoAction((Action)unc.ActionsPaneItems[0]), "\\\\" + root.TrimStart('/').Replace('/', '\\'));
            foreach (ScopeNode node in new[] { Drive(), unc.Children.Single() })
            {
                ResultsList list = (ResultsList)View.Open(node, node.ViewDescriptions[0]);
                Assert.Equal(9, list.Columns.Count);
                // Opening the list has replaced the node's two view descriptions with one
                // ErrorView named after the exception. The snap-in has also asked for the node to
                // be selected, so the error view shows.
                ViewDescription error = node.ViewDescriptions.Single();
                Assert.Equal("Exception type : PlatformNotSupportedException", error.DisplayName);
                Assert.Equal(typeof(ErrorView), error.ViewType);
                Assert.Same(node, snapIn.SelectedScopeNode);
            }
        }

        [Fact]
        public void TraverseListListsEveryFolderBelowThatItCannotRead()
        {
            ScopeNode drive = Drive();
            MmcListView list = (MmcListView)View.Open(drive, drive.ViewDescriptions[1]);
            // Directory comes first, ahead of the group and permission columns.
            Assert.Equal(new[] { "Directory", "Group Name", "Access Allowed", "Applies to", "Full Control", "Modify", "Read & Exec", "Read", "Write", "Special" }, list.Columns.Select(c => c.Title));
            // One row per folder, root included.
            Assert.Equal(Folders.OrderBy(f => f), list.ResultNodes.Select(n => n.DisplayName).OrderBy(f => f));
            Assert.Equal(root, list.ResultNodes[0].DisplayName);
            foreach (ResultNode row in list.ResultNodes)
                Assert.Equal(Enumerable.Repeat("PlatformNotSupportedException", 9), row.SubItemDisplayNames);

            list.DoAction(Find(list.ActionsPaneItems, "Refresh"));
            // Four rows, not eight, so Refresh replaces the rows rather than adding to them.
            Assert.Equal(4, list.ResultNodes.Count);
        }

        [Fact]
        public void ShowSelectedOpensTheRightsWindowOfTheGroup()
        {
            ResultsList list = Selected(Drive(), account);
            list.DoSelectionAction(Find(list.SelectionData.ActionsPaneItems, "Show Selected"));
            // Close<AttributesView> yields one string array per window of that type. Single
            // requires exactly one window, and its first string must name the account.
            string[] window = Dialogs.Close<AttributesView>().Single();
            Assert.Contains(account, window[0]);
        }

        [Theory]
        [InlineData("Members", "Members of : \n", "This Group/User does not have any members")]
        [InlineData("Member Of", "The Group : \n", "This Group/User is not a member of any other group(s)")]
        public void MembershipWindowsListTheNamesOrSayThereAreNone(string action, string heading, string none)
        {
            ResultsList list = Selected(Drive(), account);
            list.DoSelectionAction(Find(list.SelectionData.ActionsPaneItems, action));
            string[] window = Dialogs.Close<Members>().Single();
            // The window's first line is the heading followed by the account, and root must be
            // among the names after it.
            Assert.StartsWith(heading + account, window[0]);
            Assert.Contains("root", window.Skip(1));

            list = Selected(Drive(), "nohost\\no-such-name");
            // A name that no host knows raises only a message box with the "none" text, and no
            // Members window.
            Assert.Equal(new[] { none }, Dialogs.Answer(() => list.DoSelectionAction(Find(list.SelectionData.ActionsPaneItems, action))));
        }

        [Fact]
        public void SearchesAddTheFolderAndGroupUnderSearch()
        {
            ScopeNode drive = Drive();
            drive.DoExpand();
            snapIn.RunInvoked(TimeSpan.FromSeconds(10));
            string folder = Path.Combine(root, "a");
            // Folder a, one level below the drive, is selected.
            ResultsList list = Selected(Child(drive, folder), account);
            ScopeNode search = Search(list, "Search Tree", folder);
            // The search node keeps the account in Tag and has one SearchTree view, and the
            // snap-in has asked for the Search node to be selected.
            Assert.Equal(account, search.Tag);
            Assert.Equal(typeof(SearchTree), search.ViewDescriptions.Single().ViewType);
            Assert.Same(Child(snapIn.RootNode, "Search"), snapIn.SelectedScopeNode);
            // Search Drive names its node after the drive the folder is under, root here, rather
            // than after the folder.
            Search(list, "Search Drive", root);

            Action custom = Find(list.SelectionData.ActionsPaneItems, "Custom Search");
            // An answer that is neither a drive path nor a UNC path gets this hint as the second
            // dialog, after the prompt.
            Assert.Equal("Please enter a valid directory path\nIn either the format of a local drive or UNC path",
                Dialogs.Answer(() => list.DoSelectionAction(custom), "not a path")[1]);
            // A valid path shows only the prompt, and the next line finds the node added for the
            // typed path.
            Assert.Single(Dialogs.Answer(() => list.DoSelectionAction(custom), @"C:\data"));
            Child(Child(snapIn.RootNode, "Search"), @"C:\data > " + account);
        }

        [Fact]
        public void SearchViewListsEveryFolderBelowAndRefreshesBothWays()
        {
            ScopeNode search = Search(Selected(Drive(), account), "Search Tree", root);
            MmcListView view = (MmcListView)View.Open(search, search.ViewDescriptions[0]);
            // The search view has seven columns, and each row carries six error sub-items.
            Assert.Equal(7, view.Columns.Count);
            foreach (string action in new[] { "Refresh", "Refresh Showing All Directories" })
            {
                // Both refresh actions must list all four folders, root included.
                view.DoAction(Find(view.ActionsPaneItems, action));
                Assert.Equal(Folders.OrderBy(f => f), view.ResultNodes.Select(n => n.DisplayName).OrderBy(f => f));
                Assert.All(view.ResultNodes, row => Assert.Equal(Enumerable.Repeat("PlatformNotSupportedException", 6), row.SubItemDisplayNames));
            }
        }
    }
}
