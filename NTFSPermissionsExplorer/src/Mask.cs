/*
 * Flags enum naming the Windows file access-mask bits, so a rights value can be combined bitwise
 * or formatted by Enum.Format "g" into comma-separated names, which PermissionAdder splits to
 * compare permissions by name.
 */
using System;

namespace Microsoft.ManagementConsole
{
    [Flags]
    enum Mask : uint
    {
        FileExecute = 0x00000020,
        FileReadData = 0x00000001,
        FileReadAttributes = 0x00000080,
        FileReadEA = 0x00000008,
        FileWriteData = 0x00000002,
        FileAppendData = 0x00000004,
        FileWriteAttributes = 0x00000100,
        FileWriteEA = 0x00000010,
        FileDeleteChild = 0x00000040,
        Delete = 0x00010000,
        ReadControl = 0x00020000,
        WriteDac = 0x00040000,
        WriteOwner = 0x00080000,
        Synchronize = 0x00100000,
        AccessSystemSecurity = 0x1000000,
        MaximumAllowed = 0x2000000,
        GenericAll = 0x10000000,
        GenericExecute = 0x20000000,
        GenericWrite = 0x40000000,
        GenericRead = 0x80000000,
    }
}
