// Stand-in for System.DirectoryServices (Mono's copy cannot search Active Directory through a serverless
// LDAP://DC=... path): DirectorySearcher over the stand-in directory (directory.txt), with Active
// Directory's semantics for the two filters that are asked:
//   (&(anr=NAME))  users and groups whose samAccountName or name begins with NAME;
//   (&(objectCategory=person)(distinguishedName=USERDN)(memberOf:1.2.840.113556.1.4.1941:=GROUPDN))
//                  the user with that DN when it is in that group directly or through nested groups.
// Only objects whose DN ends with the search root's DN are searched. Filter values are read back from
// their \XX escapes. Any other filter throws NotSupportedException.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.DirectoryServices
{
    public class DirectorySearcher
    {
        private static readonly Regex AmbiguousNameFilter = new Regex(@"^\(&\(anr=(?<name>[^()]*)\)\)$", RegexOptions.IgnoreCase);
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

            var match = AmbiguousNameFilter.Match(filter);
            if (match.Success)
            {
                var name = Unescape(match.Groups["name"].Value);
                matches = a => a.SamAccountName.StartsWith(name, StringComparison.OrdinalIgnoreCase)
                            || a.Name.StartsWith(name, StringComparison.OrdinalIgnoreCase);
            }
            else if ((match = NestedMemberFilter.Match(filter)).Success)
            {
                var user = DirectoryStore.NormalizeDn(Unescape(match.Groups["user"].Value));
                var group = DirectoryStore.NormalizeDn(Unescape(match.Groups["group"].Value));
                matches = a => a.Kind == AccountKind.User && SameDn(a.DistinguishedName, user) && IsNestedMember(a, group);
            }
            else
            {
                throw new NotSupportedException("Directory stand-in: the filter " + filter + " is not supported.");
            }

            var found = DirectoryStore.Current.Accounts.FirstOrDefault(a => IsUnderRoot(a.DistinguishedName) && matches(a));
            return found == null ? null : new SearchResult(found, PropertiesToLoad.Cast<string>());
        }

        private bool IsUnderRoot(string dn)
        {
            var root = _searchRoot.DistinguishedName;
            return SameDn(dn, root) || dn.EndsWith("," + root, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsNestedMember(DirectoryAccount account, string groupDn)
        {
            var seen = new HashSet<DirectoryAccount>();
            var pending = new Queue<DirectoryAccount>(account.MemberOf);
            while (pending.Count > 0)
            {
                var group = pending.Dequeue();
                if (!seen.Add(group))
                    continue;
                if (SameDn(group.DistinguishedName, groupDn))
                    return true;
                foreach (var outer in group.MemberOf)
                    pending.Enqueue(outer);
            }
            return false;
        }

        private static bool SameDn(string left, string right) => string.Equals(left, right, StringComparison.OrdinalIgnoreCase);

        private static string Unescape(string value) =>
            Regex.Replace(value, @"\\([0-9a-fA-F]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
    }
}
