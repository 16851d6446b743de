// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): PrincipalContext.
// A context is a view of the stand-in directory (directory.txt): accounts under the container when one
// is given, else under the domain named (dotted "SOLLALIO.COM" or NetBIOS "NA"), else all accounts.
using System.Collections.Generic;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public class PrincipalContext : IDisposable
    {
        private readonly string _name;
        private readonly string _container;
        private bool _disposed;

        public PrincipalContext(ContextType contextType, string name)
            : this(contextType, name, null)
        {
        }

        public PrincipalContext(ContextType contextType, string name, string container)
        {
            if (contextType != ContextType.Domain)
                throw new NotSupportedException("Directory stand-in: only ContextType.Domain is supported.");
            _name = string.IsNullOrWhiteSpace(name) ? null : name.Trim();
            _container = string.IsNullOrWhiteSpace(container) ? null : DirectoryStore.NormalizeDn(container);
        }

        /// <summary>True when userName (samAccountName or DOMAIN\samAccountName) is a user of this context with that password.</summary>
        public bool ValidateCredentials(string userName, string password)
        {
            ThrowIfDisposed();
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
                return false;

            var matches = FindAccounts(userName, AccountKind.User).ToList();
            return matches.Count == 1 && string.Equals(matches[0].Password, password, StringComparison.Ordinal);
        }

        public void Dispose()
        {
            _disposed = true;
        }

        internal void ThrowIfDisposed()
        {
            if (_disposed)
                throw new ObjectDisposedException(GetType().Name);
        }

        /// <summary>Accounts of this context with the given kind whose samAccountName (and domain, in the DOMAIN\sam form) match.</summary>
        internal IEnumerable<DirectoryAccount> FindAccounts(string identity, AccountKind kind)
        {
            string domain = null;
            var sam = identity.Trim();
            var slash = sam.IndexOf('\\');
            if (slash >= 0)
            {
                domain = sam.Substring(0, slash);
                sam = sam.Substring(slash + 1);
            }

            return DirectoryStore.Current.Accounts.Where(a =>
                a.Kind == kind
                && string.Equals(a.SamAccountName, sam, StringComparison.OrdinalIgnoreCase)
                && (domain == null || string.Equals(a.Domain, domain, StringComparison.OrdinalIgnoreCase))
                && InScope(a));
        }

        private bool InScope(DirectoryAccount account)
        {
            if (_container != null)
                return IsUnder(account.DistinguishedName, _container);
            if (_name == null)
                return true;
            if (_name.IndexOf('.') >= 0)
                return IsUnder(account.DistinguishedName, "DC=" + string.Join(",DC=", _name.Split('.')));
            return string.Equals(account.Domain, _name, StringComparison.OrdinalIgnoreCase);
        }

        internal static bool IsUnder(string dn, string container)
        {
            return string.Equals(dn, container, StringComparison.OrdinalIgnoreCase)
                || dn.EndsWith("," + container, StringComparison.OrdinalIgnoreCase);
        }
    }
}
