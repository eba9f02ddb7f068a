using System;
using System.Collections;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Microsoft.ManagementConsole
{
    public class PermissionAdder
    {
        public ArrayList addedPermissions = new ArrayList();
        public ArrayList permissionsToRemove = new ArrayList();
        private CommonUtils utils = new CommonUtils();

        public PermissionAdder()
        {
        }

        /// <summary>
        /// Returns the effective rights as a list of Mask flag names: the rights of Ace, plus every
        /// Allow rule in ACL that matches the identity, minus the names from every Deny rule that
        /// matches.
        /// </summary>
        public ArrayList addPermissions(AuthorizationRuleCollection ACL,
                                         ArrayList Groups,
                                         FileSystemAccessRule Ace,
                                         ResolveSID rSID,
                                         string dir,
                                         string name)
        {
            // Clear Added and denied permissions if any are stored in the global variables
            addedPermissions.Clear();
            permissionsToRemove.Clear();
            // Enum.Format with "g" on a [Flags] enum gives comma-separated names, for example
            // 0x00000021 gives "FileReadData, FileExecute"; spaces are stripped so Split yields
            // bare names.
            uint aceRights = (uint)Ace.FileSystemRights;
            string aceMask = Enum.Format(typeof(Mask), aceRights, "g");
            aceMask = aceMask.Replace(" ", "");
            // convert the string mask in to a arraylist
            string[] aceNames = aceMask.Split(',');
            ArrayList aceNameList = new ArrayList();
            aceNameList.AddRange(aceNames);
            addToArrayList(aceNameList);

            foreach (FileSystemAccessRule rule in ACL)
            {
                // aceNameList's names are already merged, so clearing it has no effect on the
                // result.
                aceNameList.Clear();
                string Group = "";
                string sid = "";
                try
                {
                    // this function inturn looks up a hashtable which might in turn
                    // use a domain or machine depending on the reference of the computer
                    sid = rSID.checkHash(rule.IdentityReference.Value, dir);
                    Group = utils.returnGroup(sid);
                }
                catch
                {
                    Group = rule.IdentityReference.Value;
                }

                // A rule applies if its group is among the user's groups, it names the same
                // identity as Ace, or its resolved SID equals name.
                if (Groups.Contains(Group) ||
                    Ace.IdentityReference.Value == rule.IdentityReference.Value || sid == name)
                {
                    uint ruleRights = (uint)rule.FileSystemRights;
                    string ruleMask = Enum.Format(typeof(Mask), ruleRights, "g");
                    ruleMask = ruleMask.Replace(" ", "");
                    string[] ruleNames = ruleMask.Split(',');
                    ArrayList ruleNameList = new ArrayList();
                    ruleNameList.AddRange(ruleNames);
                    if (rule.AccessControlType.ToString() == "Allow")
                    {
                        addToArrayList(ruleNameList);
                    }
                    else
                    {
                        permissionsToRemove.AddRange(ruleNames);
                    }
                }
            }

            // Remove the denied permissions from the allowed permissions arraylist
            removeFromArrayList(permissionsToRemove);
            // Return the allowed permissions arraylist
            return addedPermissions;
        }

        /// <summary>
        /// Keeps addedPermissions free of duplicate names.
        /// </summary>
        public void addToArrayList(ArrayList Permissions)
        {
            foreach (string val in Permissions)
            {
                if (!addedPermissions.Contains(val))
                {
                    addedPermissions.Add(val);
                }
            }
        }

        public void removeFromArrayList(ArrayList Permissions)
        {
            foreach (string val in Permissions)
            {
                if (addedPermissions.Contains(val))
                {
                    addedPermissions.Remove(val);
                }
            }
        }

        private void clearArrayList()
        {
            addedPermissions.Clear();
        }
    }
}
