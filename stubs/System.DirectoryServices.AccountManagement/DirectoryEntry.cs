// Stand-in for System.DirectoryServices (Mono's copy cannot search Active Directory through a serverless
// LDAP://DC=... path): DirectoryEntry, the search root of a DirectorySearcher over the stand-in directory
// (directory.txt). Dispose releases nothing.
namespace System.DirectoryServices
{
    public class DirectoryEntry : IDisposable
    {
        private const string Scheme = "LDAP://";

        public DirectoryEntry(string path)
        {
            if (path == null || !path.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Directory stand-in: only LDAP://<distinguished name> paths are supported.");
            DistinguishedName = AccountManagement.DirectoryStore.NormalizeDn(path.Substring(Scheme.Length));
        }

        internal string DistinguishedName { get; }

        public void Dispose()
        {
        }

        internal static string PathOf(string distinguishedName) => Scheme + distinguishedName;
    }
}
