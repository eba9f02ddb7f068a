using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Microsoft.ManagementConsole
{
    class ReadACL
    {
        public AuthorizationRuleCollection acl;

        public ReadACL()
        { 
        }

        /// <summary>
        /// Fills acl with explicit and inherited rules, identities as SecurityIdentifier. Every
        /// failure is rethrown as PermissionsException carrying the original exception type name.
        /// </summary>
        public void Read(string d)
        {
            // This method will throw a PermissionsException if they access is denied
            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(d);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                acl = dSecurity.GetAccessRules(true, true, typeof(SecurityIdentifier));
            }
            catch (ArgumentNullException)
            {
                throw new PermissionsException("ArgumentNullException");
            }
            catch (IOException)
            {
                throw new PermissionsException("IOException");
            }
            catch (PlatformNotSupportedException)
            {
                throw new PermissionsException("PlatformNotSupportedException");
            }
            catch (UnauthorizedAccessException)
            {
                throw new PermissionsException("UnauthorizedAccessException");
            }
            catch (SystemException)
            {
                throw new PermissionsException("SystemException");
            }
        }
    }
}
/*

Exception	Condition

ArgumentNullException	path is a null reference (Nothing in Visual Basic).
IOException	An I/O error occurred while opening the file.
PlatformNotSupportedException	The current operating system is not Microsoft Windows NT or later.
UnauthorizedAccessException	The caller does not have the required permission.
SystemException	rights is not a valid combination of FileSystemRights values.
 */
