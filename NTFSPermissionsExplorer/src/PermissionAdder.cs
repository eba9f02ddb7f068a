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
            uint Deny = (uint)Ace.FileSystemRights;
            string DenyMask = Enum.Format(typeof(Mask), Deny, "g");
            DenyMask = DenyMask.Replace(" ", "");
            // convert the string mask in to a arraylist
            string[] b = DenyMask.Split(',');
            ArrayList bArray = new ArrayList();
            bArray.AddRange(b);
            addToArrayList(bArray);

            foreach (FileSystemAccessRule Denace in ACL)
            {
                // bArray is still empty here after its names were merged, so clearing it has no
                // effect on the result.
                bArray.Clear();
                string Group = "";
                string sid = "";
                try
                {
                    // this function inturn looks up a hashtable which might in turn
                    // use a domain or machine depending on the reference of the computer
                    sid = rSID.checkHash(Denace.IdentityReference.Value, dir);
                    Group = utils.returnGroup(sid);
                }
                catch
                {
                    Group = Denace.IdentityReference.Value;
                }

                // A rule applies if its group is among the user's groups, it names the same
                // identity as Ace, or its resolved SID equals name.
                if (Groups.Contains(Group) ||
                    Ace.IdentityReference.Value == Denace.IdentityReference.Value || sid == name)
                {
                    uint All = (uint)Denace.FileSystemRights;
                    string AllMask = Enum.Format(typeof(Mask), All, "g");
                    AllMask = AllMask.Replace(" ", "");
                    string[] ba = AllMask.Split(',');
                    ArrayList baArray = new ArrayList();
                    baArray.AddRange(ba);
                    if (Denace.AccessControlType.ToString() == "Allow")
                    {
                        addToArrayList(baArray);
                    }
                    else
                    {
                        permissionsToRemove.AddRange(ba);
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
