// Stand-in for System.DirectoryServices (Mono's copy cannot search Active Directory through a serverless
// LDAP://DC=... path): SearchResult, one object found by DirectorySearcher in the stand-in directory
// (directory.txt). Path is LDAP:// and the object's DN; Properties holds the loaded attributes
// (all of distinguishedName, samAccountName, name, member and memberOf when none are asked).
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;

namespace System.DirectoryServices
{
    public class SearchResult
    {
        internal SearchResult(DirectoryAccount account, IEnumerable<string> propertiesToLoad)
        {
            Path = DirectoryEntry.PathOf(account.DistinguishedName);
            var attributes = new Dictionary<string, IEnumerable<string>>(StringComparer.OrdinalIgnoreCase)
            {
                { "distinguishedName", new[] { account.DistinguishedName } },
                { "samAccountName", new[] { account.SamAccountName } },
                { "name", new[] { account.Name } },
                { "member", account.Members.Select(m => m.DistinguishedName) },
                { "memberOf", account.MemberOf.Select(g => g.DistinguishedName) },
            };
            var asked = propertiesToLoad.Where(p => !string.IsNullOrEmpty(p)).ToList();
            foreach (var attribute in attributes.Where(a => asked.Count == 0 || asked.Contains(a.Key, StringComparer.OrdinalIgnoreCase)))
            {
                if (attribute.Value.Any())
                    Properties.Add(attribute.Key, new ResultPropertyValueCollection(attribute.Value));
            }
        }

        public string Path { get; }

        public ResultPropertyCollection Properties { get; } = new ResultPropertyCollection();
    }

    /// <summary>The loaded attributes of a SearchResult by name (case-insensitive); null for one not loaded.</summary>
    public class ResultPropertyCollection
    {
        private readonly Dictionary<string, ResultPropertyValueCollection> _values =
            new Dictionary<string, ResultPropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

        public ResultPropertyValueCollection this[string name]
        {
            get
            {
                ResultPropertyValueCollection values;
                return _values.TryGetValue(name, out values) ? values : null;
            }
        }

        internal void Add(string name, ResultPropertyValueCollection values) => _values.Add(name, values);
    }

    /// <summary>The values of one attribute of a SearchResult.</summary>
    public class ResultPropertyValueCollection : ReadOnlyCollectionBase
    {
        internal ResultPropertyValueCollection(IEnumerable<string> values)
        {
            foreach (var value in values)
                InnerList.Add(value);
        }
    }
}
