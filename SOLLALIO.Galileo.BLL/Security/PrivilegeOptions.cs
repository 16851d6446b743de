using System;

namespace SOLLALIO.Galileo.BLL.Security
{
    /// <summary>
    /// Flags, so values are combined with | and tested by bit. Full combines every named privilege.
    /// </summary>
    [Flags]
    public enum PrivilegeOptions
    {
        None = 0x00000000,
        Create = 0x00000001,
        Read = 0x00000002,
        Edit = 0x00000004,
        Delete = 0x00000008,
        Submit = 0x00000010,
        Full = Read | Create | Edit | Delete | Submit,
        /// <summary>
        /// Write control over the whole application: granted by any permission that may edit.
        /// </summary>
        Global_WriteAllControl = Edit
    }
}
