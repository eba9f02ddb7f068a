/*
 * Checks how the snap-in turns access rules into rows and account names. Most tests build rules in
 * memory from SDDL strings and give them to GroupNode, to ResultsList's private ProcessAcl, to
 * PermissionAdder, to ResolveSID and to CommonUtils. Row puts a GroupNode's display name and
 * sub-items in one list: index 0 is the account, 1 Allowed or Denied, 2 where the rule applies,
 * and 3 to 7 the level marks. ReadACL, GroupMember and compareACLInfo are run against the real
 * temp folder and this machine's accounts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.ManagementConsole;
using Xunit;

namespace Tests
{
    /// <summary>The rules that the views' rows rest on, with access rules built in memory.</summary>
    public class RuleTests
    {
        /// <summary>
        /// An account SID that resolves to no name on the test machine, so wherever a name is
        /// expected the SID string itself comes back.
        /// </summary>
        private const string Unnamed = "S-1-5-21-1-2-3-1001";
        /// <summary>
        /// All three arguments are equal, which the ResolveSID test shows gives typeUsed 1. Every
        /// row built here uses this resolver.
        /// </summary>
        private static readonly ResolveSID Local = new ResolveSID("pc", "pc", "pc");
        private readonly CommonUtils utils = new CommonUtils();

        /// <summary>
        /// The "D:" prefix makes the string a DACL of the given ACEs; for example "(A;;FA;;;WD)" is
        /// one Allow rule for Everyone. GetAccessRules(true, true, ...) returns explicit and
        /// inherited rules alike, with identities as SIDs, so Everyone reads back as S-1-1-0.
        /// </summary>
        private static AuthorizationRuleCollection Rules(string aces)
        {
            DirectorySecurity security = new DirectorySecurity();
            security.SetSecurityDescriptorSddlForm("D:" + aces);
            return security.GetAccessRules(true, true, typeof(SecurityIdentifier));
        }

        /// <summary>
        /// Single throws unless the ACE string yields exactly one rule.
        /// </summary>
        private static FileSystemAccessRule Rule(string ace) { return Rules(ace).Cast<FileSystemAccessRule>().Single(); }

        // The row that GroupNode makes of the rule: its name, then its sub-items.
        private static List<string> Row(string ace, ArrayList combined = null)
        {
            // The combined list defaults to null; the Denied test below passes an empty one.
            GroupNode node = new GroupNode(Rule(ace), "dir", Local, combined);
            return new[] { node.DisplayName }.Concat(node.SubItemDisplayNames).ToList();
        }

        [Theory]
        [InlineData("FA", 3)]
        [InlineData("0x1301bf", 4)]
        [InlineData("0x1200a9", 5)]
        [InlineData("0x120089", 6)]
        [InlineData("0x100116", 7)]
        public void GroupNodeMarksTheLevelThatTheRightsMake(string rights, int column)
        {
            List<string> row = Row("(A;;" + rights + ";;;WD)");
            Assert.Equal(new[] { "Everyone", "Allowed" }, row.Take(2));
            Assert.Equal(8, row.Count);
            // Columns 3 to 7 are the levels. The rule must mark its own level with X and leave the
            // other four blank; FA, for example, marks column 3 only. Eight items in all means no
            // ninth item was added.
            for (int i = 3; i < row.Count; i++) Assert.Equal(i == column ? "X" : "", row[i]);
        }

        [Fact]
        public void GroupNodeShowsDeniedAndAbbreviatesRightsThatMakeNoLevel()
        {
            // A Deny whose rights make no level: with no inheritance flags it applies to This
            // Folder Only, all five level columns stay blank, and a ninth item holds the rights in
            // short form.
            Assert.Equal(new[] { "Everyone", "Denied", "This Folder Only", "", "", "", "", "", "R-D-S" }, Row("(D;;0x110001;;;WD)"));
            // An empty combined list makes the row read Denied even though the ACE allows.
            Assert.Equal("Denied", Row("(A;;FA;;;WD)", new ArrayList())[1]);
            // An unresolved SID is shown as the SID string itself.
            Assert.Equal(Unnamed, Row("(A;;FA;;;" + Unnamed + ")")[0]);
        }

        [Theory]
        [InlineData("", "This Folder Only")]
        [InlineData("CI", "This Folder & Subfolders")]
        [InlineData("OI", "This Folder & Files")]
        [InlineData("OICI", "This Folder, Subfolder & Files")]
        [InlineData("CIIO", "Subfolder Only")]
        [InlineData("OIIO", "Files Only")]
        [InlineData("OICIIO", "Subfolders & Files Only")]
        public void GroupNodeNamesWhereTheRuleApplies(string flags, string appliesTo)
        {
            // In SDDL, CI and OI are container and object inherit and IO is inherit-only. Each
            // combination maps to one "Applies to" text in column 2, and the row keeps its 8
            // items.
            List<string> row = Row("(A;" + flags + ";FA;;;WD)");
            Assert.Equal(appliesTo, row[2]);
            Assert.Equal(8, row.Count);
        }

        [Fact]
        public void ProcessAclMergesRulesAlikeButForInheritanceIntoOneRow()
        {
            // Two explicit rules and two inherited (ID) ones; the three rules for Everyone all
            // give full access and differ only in their inheritance flags.
            AuthorizationRuleCollection acl = Rules("(A;CI;FA;;;WD)(A;;0x1200a9;;;BA)(A;OICIID;FA;;;WD)(A;OIID;FA;;;WD)");
            // ProcessAcl is private, hence reflection. It takes the rule collection and returns
            // one rule per row.
            MethodInfo processAcl = typeof(ResultsList).GetMethod("ProcessAcl", BindingFlags.NonPublic | BindingFlags.Instance);
            List<FileSystemAccessRule> rows = (List<FileSystemAccessRule>)processAcl.Invoke(new ResultsList(), new object[] { acl });
            Assert.Equal(new[] { "S-1-1-0", "S-1-5-32-544" }, rows.Select(r => r.IdentityReference.Value).OrderBy(v => v));
            // Everyone's single row carries the union of the flags: CI from the first rule and OI
            // from the last two, giving ContainerInherit | ObjectInherit.
            Assert.Equal(InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, rows.First(r => r.IdentityReference.Value == "S-1-1-0").InheritanceFlags);
        }

        [Fact]
        public void PermissionAdderAddsTheAccountsAndItsGroupsRightsLessWhatADenyTakes()
        {
            PermissionAdder adder = new PermissionAdder();
            ArrayList groups = new ArrayList { "Everyone" };
            // The unnamed account has its own Allow and a Deny, Everyone (which is in groups) has
            // an Allow, and Administrators (which is not in groups) has one too.
            AuthorizationRuleCollection acl = Rules("(A;;0x120089;;;" + Unnamed + ")(A;;0x100116;;;WD)(A;;0x10000;;;BA)(D;;0x2;;;" + Unnamed + ")");
            FileSystemAccessRule own = acl.Cast<FileSystemAccessRule>().First(r => r.AccessControlType == AccessControlType.Allow && r.IdentityReference.Value == Unnamed);
            // Expected are the right names from the account's and Everyone's Allow masks, sorted
            // ordinally. Administrators' rule adds nothing. FileWriteData, which the same Everyone
            // mask yields in the second case, is missing because the Deny takes it.
            Assert.Equal(new[] { "FileAppendData", "FileReadAttributes", "FileReadData", "FileReadEA", "FileWriteAttributes", "FileWriteEA", "ReadControl", "Synchronize" },
                adder.addPermissions(acl, groups, own, Local, "dir", Unnamed).Cast<string>().OrderBy(n => n, StringComparer.Ordinal));

            // A Deny on one folder takes nothing from the next.
            acl = Rules("(A;;0x100116;;;" + Unnamed + ")");
            Assert.Contains("FileWriteData", adder.addPermissions(acl, groups, acl.Cast<FileSystemAccessRule>().Single(), Local, "dir", Unnamed).Cast<string>());
        }

        [Fact]
        public void CommonUtilsAcceptsAndRefusesPaths()
        {
            // A UNC path needs a server and a share, and a trailing backslash is allowed. A bare
            // server, a drive path or a | in the share is refused.
            Assert.True(utils.checkUNCPath(@"\\server\share") && utils.checkUNCPath(@"\\server\share\dir\"));
            Assert.False(utils.checkUNCPath(@"\\server") || utils.checkUNCPath(@"C:\data") || utils.checkUNCPath(@"\\server\sha|re"));
            // A directory path needs a drive letter, a colon and a backslash, in either case. A
            // bare C:, a UNC path and a path with ? are refused.
            Assert.True(utils.checkDIRpath(@"C:\") && utils.checkDIRpath(@"d:\data\x\"));
            Assert.False(utils.checkDIRpath("C:") || utils.checkDIRpath(@"\\server\share") || utils.checkDIRpath(@"C:\a?b"));
        }

        [Fact]
        public void CommonUtilsTellsUncPathsAndDomainNamesApart()
        {
            Assert.True(utils.checkString(@"\\server\share"));
            // null gives false rather than an exception, here and in checkGroupString.
            Assert.False(utils.checkString(@"C:\data") || utils.checkString(null));
            Assert.True(utils.checkGroupString(@"DOMAIN\user"));
            Assert.False(utils.checkGroupString("user") || utils.checkGroupString(null));
            // returnGroup gives the part after the backslash, the whole name when there is no
            // backslash, and an empty string for null.
            Assert.Equal("Users", utils.returnGroup(@"DOMAIN\Users"));
            Assert.Equal("Everyone", utils.returnGroup("Everyone"));
            Assert.Equal("", utils.returnGroup(null));
        }

        [Fact]
        public void CompareAclInfoIsFalseWithoutAParentOrWhenTheRulesCannotBeRead()
        {
            string dir = Path.GetTempPath();
            Assert.False(utils.compareACLInfo(dir, null));
            // TrimEnd('/') drops the temp path's trailing slash, so GetDirectoryName gives the
            // temp folder's parent rather than the folder itself. The result is still false
            // because the rules cannot be read here.
            Assert.False(utils.compareACLInfo(dir, Path.GetDirectoryName(dir.TrimEnd('/'))));
        }

        [Fact]
        public void ResolveSidPicksItsTypeAndNamesWhatItCan()
        {
            // In these three cases the type follows which arguments differ: a first argument
            // unlike the second gives 2, a third unlike the others gives 3, and all equal gives 1.
            Assert.Equal(2, new ResolveSID("corp", "pc", "pc").typeUsed);
            Assert.Equal(3, new ResolveSID("pc", "pc", "server").typeUsed);
            Assert.Equal(1, Local.typeUsed);
            Assert.Equal("Everyone", Local.getName("S-1-1-0", "dir"));
            Assert.Equal(Unnamed, Local.getName(Unnamed, "dir"));
            // Type 3 asks the UNC host over WMI, which cannot read the descriptor here.
            Assert.Equal(Unnamed, new ResolveSID("pc", "pc", "localhost").getName(Unnamed, @"\\localhost\share\a"));
            // A host that can't be reached is reported once, and the SID stays as it is.
            List<string> shown = Dialogs.Answer(() => Assert.Equal(Unnamed, new ResolveSID("pc", "pc", "server").getName(Unnamed, @"\\server\share\a")));
            // The unreachable host must raise exactly one dialog, and its text must start with
            // this.
            Assert.StartsWith("Unable to connect to : server", Assert.Single(shown));
            // Splitting \\server\share\a\b on backslashes gives "", "", server, share, a, b.
            // appendDir rebuilds what follows the share, \a\b, and gives an empty string when
            // nothing does.
            Assert.Equal(@"\a\b", Local.appendDir(@"\\server\share\a\b".Split('\\')));
            Assert.Equal("", Local.appendDir(@"\\server\share".Split('\\')));
        }

        [Fact]
        public void ReadAclNamesTheFailureInItsPermissionsException()
        {
            // msg holds the name of the exception type that Read hit: a null path gives
            // ArgumentNullException, and a real folder, whose rules this runtime cannot read,
            // gives PlatformNotSupportedException.
            Assert.Equal("ArgumentNullException", Assert.Throws<PermissionsException>(() => new ReadACL().Read(null)).msg);
            Assert.Equal("PlatformNotSupportedException", Assert.Throws<PermissionsException>(() => new ReadACL().Read(Path.GetTempPath())).msg);
        }

        [Fact]
        public void GroupMemberListsMembersAndGroupsOfThisMachinesAccounts()
        {
            GroupMember member = new GroupMember("localhost", Path.GetTempPath());
            // whoIsMember lists the members of the named account and checkGroupMembers lists what
            // it belongs to; for pc\root both include root. An unknown name and a name with no
            // machine part give empty lists.
            Assert.Contains("root", member.whoIsMember(@"pc\root").Cast<string>());
            Assert.Empty(member.whoIsMember(@"pc\nobody"));
            ArrayList groups = member.checkGroupMembers(@"pc\root");
            Assert.Contains("root", groups.Cast<string>());
            // A second call must return an equal list.
            Assert.Equal(groups, member.checkGroupMembers(@"pc\root"));
            Assert.Empty(member.whoIsMember("root"));
            Assert.Empty(member.checkGroupMembers("root"));
            // A share on another host is not looked up in this machine's accounts.
            Assert.Empty(new GroupMember("server", @"\\server\share").whoIsMember(@"server\root"));
        }

        [Fact]
        public void GroupMemberCachesAGroupsCompleteListAndLooksNamesUpAsGiven()
        {
            GroupMember member = new GroupMember("localhost", Path.GetTempPath());
            Assert.Empty(member.checkGroupMembers(@"pc\adm"));
            // Even an empty result is stored in groupMapping, under the name exactly as given.
            Assert.True(member.groupMapping.ContainsKey(@"pc\adm"));
            // The space is kept, so pc\ro ot finds nothing although pc\root does.
            Assert.Empty(member.checkGroupMembers(@"pc\ro ot"));
        }
    }
}
