// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): Principal, the common base
// of UserPrincipal and GroupPrincipal. Values come from one account of the stand-in directory (directory.txt).
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace System.DirectoryServices.AccountManagement
{
    public abstract class Principal : IDisposable
    {
        private readonly DirectoryAccount _account;
        private bool _disposed;

        internal Principal(PrincipalContext context, DirectoryAccount account)
        {
            Context = context;
            _account = account;
        }

        internal PrincipalContext Context { get; }

        internal DirectoryAccount Account
        {
            get
            {
                if (_disposed)
                    throw new ObjectDisposedException(GetType().Name);
                return _account;
            }
        }

        public SecurityIdentifier Sid => Account.Sid;

        public string DistinguishedName => Account.DistinguishedName;

        public string SamAccountName => Account.SamAccountName;

        public string Name => Account.Name;

        /// <summary>The groups this principal is directly a member of.</summary>
        public PrincipalSearchResult<Principal> GetGroups()
        {
            return new PrincipalSearchResult<Principal>(Account.MemberOf.Select(g => Wrap(Context, g)));
        }

        public void Dispose()
        {
            _disposed = true;
        }

        internal static Principal Wrap(PrincipalContext context, DirectoryAccount account)
        {
            if (account.Kind == AccountKind.User)
                return new UserPrincipal(context, account);
            return new GroupPrincipal(context, account);
        }

        /// <summary>The single account of the context matching the identity, or null; several matches throw.</summary>
        internal static DirectoryAccount FindOne(PrincipalContext context, IdentityType identityType, string identityValue, AccountKind kind)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            if (identityValue == null)
                throw new ArgumentNullException(nameof(identityValue));
            // Any identity type other than SamAccountName throws here, while the library also
            // resolves Sid, Guid, Name, UserPrincipalName and DistinguishedName.
            if (identityType != IdentityType.SamAccountName)
                throw new ArgumentOutOfRangeException(nameof(identityType));
            context.ThrowIfDisposed();

            var matches = context.FindAccounts(identityValue, kind).Take(2).ToList();
            // Two or more matches throw InvalidOperationException here, where the library's
            // FindByIdentity throws MultipleMatchesException.
            if (matches.Count > 1)
                throw new InvalidOperationException("Directory stand-in: more than one account matches '" + identityValue
                    + "'; write it as DOMAIN\\samAccountName or use a narrower container.");
            return matches.Count == 1 ? matches[0] : null;
        }

        /// <summary>All groups reachable through memberOf, each once.</summary>
        internal static IEnumerable<DirectoryAccount> TransitiveGroups(DirectoryAccount account)
        {
            var seen = new HashSet<DirectoryAccount>();
            var pending = new Queue<DirectoryAccount>(account.MemberOf);
            while (pending.Count > 0)
            {
                var group = pending.Dequeue();
                if (group == account || !seen.Add(group))
                    continue;
                yield return group;
                foreach (var parent in group.MemberOf)
                    pending.Enqueue(parent);
            }
        }
    }
}
