/*
 * Root, Administrator and TestTecnic each use one bit, and User is 0, with no bits set.
 */
namespace Core.Modules.UserPrivileges
{
    public enum Privileges
    {
        Root = 0x0001,
        Administrator = 0x0002,
        TestTecnic = 0x0004,
        User = 0x0000
    }
}
