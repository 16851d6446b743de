// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): PrincipalSearchResult<T>,
// the enumerable (and disposable) result of GetGroups, GetAuthorizationGroups and GetMembers.
using System.Collections;
using System.Collections.Generic;

namespace System.DirectoryServices.AccountManagement
{
    public class PrincipalSearchResult<T> : IEnumerable<T>, IDisposable
    {
        private readonly List<T> _items;

        internal PrincipalSearchResult(IEnumerable<T> items)
        {
            _items = new List<T>(items);
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() { }
    }
}
