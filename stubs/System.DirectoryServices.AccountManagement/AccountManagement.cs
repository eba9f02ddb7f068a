// Stand-in for System.DirectoryServices.AccountManagement, the Windows account store, which Mono
// lacks. Only the members that the snap-in calls. The Machine context works on this machine's own
// accounts, read from /etc/passwd and /etc/group: a user's groups are its primary group and every
// group that lists it; a group's members are the users that it lists and those whose primary group
// it is; local groups hold no groups. No domain controller can be had here, so a Domain context
// fails as the real one does when no server answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType { Machine, Domain }

    public enum IdentityType { SamAccountName, Name }

    public class PrincipalServerDownException : Exception
    {
        public PrincipalServerDownException(string message) : base(message) { }
    }

    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType) : this(contextType, null) { }

        public PrincipalContext(ContextType contextType, string name)
        {
            if (contextType == ContextType.Domain)
                throw new PrincipalServerDownException("The server could not be contacted.");
        }

        public void Dispose() { }

        // Each line of /etc/passwd or /etc/group, split at its colons.
        internal static IEnumerable<string[]> Entries(string file)
        {
            return File.ReadAllLines(file).Where(l => l.Length > 0 && l[0] != '#').Select(l => l.Split(':'));
        }

        internal static string[] Listed(string[] group)
        {
            return group[3].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    public abstract class Principal : IDisposable
    {
        public string Name { get; protected set; }

        public void Dispose() { }
    }

    public class PrincipalSearchResult<T> : List<T>, IDisposable
    {
        public void Dispose() { }
    }

    public class PrincipalCollection : List<Principal> { }

    public class UserPrincipal : Principal
    {
        private readonly string primaryGroupId;

        internal UserPrincipal(string[] entry)
        {
            Name = entry[0];
            primaryGroupId = entry[3];
        }

        public static UserPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            string[] user = PrincipalContext.Entries("/etc/passwd").FirstOrDefault(u => u[0] == identityValue);
            return user == null ? null : new UserPrincipal(user);
        }

        public PrincipalSearchResult<Principal> GetAuthorizationGroups()
        {
            PrincipalSearchResult<Principal> groups = new PrincipalSearchResult<Principal>();
            foreach (string[] group in PrincipalContext.Entries("/etc/group"))
                if (group[2] == primaryGroupId || PrincipalContext.Listed(group).Contains(Name))
                    groups.Add(new GroupPrincipal(group));
            return groups;
        }
    }

    public class GroupPrincipal : Principal
    {
        private readonly string[] entry;

        internal GroupPrincipal(string[] entry)
        {
            this.entry = entry;
            Name = entry[0];
        }

        public static GroupPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            string[] group = PrincipalContext.Entries("/etc/group").FirstOrDefault(g => g[0] == identityValue);
            return group == null ? null : new GroupPrincipal(group);
        }

        public PrincipalSearchResult<Principal> GetGroups()
        {
            return new PrincipalSearchResult<Principal>();
        }

        public PrincipalCollection Members
        {
            get
            {
                PrincipalCollection members = new PrincipalCollection();
                string[] listed = PrincipalContext.Listed(entry);
                foreach (string[] user in PrincipalContext.Entries("/etc/passwd"))
                    if (listed.Contains(user[0]) || user[3] == entry[2])
                        members.Add(new UserPrincipal(user));
                return members;
            }
        }
    }
}
