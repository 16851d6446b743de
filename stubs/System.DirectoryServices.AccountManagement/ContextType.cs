// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): ContextType.
// Only the domain store is offered; it is backed by stubs/directory.txt.
namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Domain = 1,
    }
}
