// Stand-in for System.DirectoryServices (Mono's copy cannot search Active Directory through a serverless
// LDAP://DC=... path): DirectorySearcher over the stand-in directory (directory.txt), with Active
// Directory's semantics for the two filters that are asked:
//   (&(objectCategory=group)(sAMAccountName=NAME))  the group with that samAccountName, ignoring case;
//   (&(objectCategory=person)(distinguishedName=USERDN)(memberOf:1.2.840.113556.1.4.1941:=GROUPDN))
//                  the user with that DN when it is in that group directly or through nested groups.
// Only objects whose DN ends with the search root's DN are searched. Filter values are read back from
// their \XX escapes. Any other filter throws NotSupportedException. Dispose releases nothing.
using System.Collections.Specialized;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.DirectoryServices
{
    public class DirectorySearcher : IDisposable
    {
        private static readonly Regex GroupNameFilter = new Regex(@"^\(&\(objectCategory=group\)\(sAMAccountName=(?<name>[^()]*)\)\)$", RegexOptions.IgnoreCase);
        private static readonly Regex NestedMemberFilter = new Regex(
            @"^\(&\(objectCategory=person\)\(distinguishedName=(?<user>[^()]*)\)\(memberOf:1\.2\.840\.113556\.1\.4\.1941:=(?<group>[^()]*)\)\)$",
            RegexOptions.IgnoreCase);

        private readonly DirectoryEntry _searchRoot;

        public DirectorySearcher(DirectoryEntry searchRoot)
        {
            _searchRoot = searchRoot;
        }

        public string Filter { get; set; }

        public StringCollection PropertiesToLoad { get; } = new StringCollection();

        /// <summary>The first object under the search root that the filter matches, or null.</summary>
        public SearchResult FindOne()
        {
            var filter = Filter ?? string.Empty;
            Func<DirectoryAccount, bool> matches;

            var match = GroupNameFilter.Match(filter);
            if (match.Success)
            {
                var name = Unescape(match.Groups["name"].Value);
                matches = a => a.Kind == AccountKind.Group && string.Equals(a.SamAccountName, name, StringComparison.OrdinalIgnoreCase);
            }
            else if ((match = NestedMemberFilter.Match(filter)).Success)
            {
                var user = DirectoryStore.NormalizeDn(Unescape(match.Groups["user"].Value));
                var group = DirectoryStore.NormalizeDn(Unescape(match.Groups["group"].Value));
                matches = a => a.Kind == AccountKind.User && SameDn(a.DistinguishedName, user)
                            && Principal.TransitiveGroups(a).Any(g => SameDn(g.DistinguishedName, group));
            }
            else
            {
                throw new NotSupportedException("Directory stand-in: the filter " + filter + " is not supported.");
            }

            var found = DirectoryStore.Current.Accounts.FirstOrDefault(a => PrincipalContext.IsUnder(a.DistinguishedName, _searchRoot.DistinguishedName) && matches(a));
            return found == null ? null : new SearchResult(found, PropertiesToLoad.Cast<string>());
        }

        public void Dispose()
        {
        }

        private static bool SameDn(string left, string right) => string.Equals(left, right, StringComparison.OrdinalIgnoreCase);

        private static string Unescape(string value) =>
            Regex.Replace(value, @"\\([0-9a-fA-F]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
    }
}
