// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): IdentityType.
// Only the lookup kind the application uses is offered.
namespace System.DirectoryServices.AccountManagement
{
    public enum IdentityType
    {
        SamAccountName = 0,
    }
}
