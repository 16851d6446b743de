// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): UserPrincipal, a user
// account of the stand-in directory (directory.txt).
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public class UserPrincipal : Principal
    {
        internal UserPrincipal(PrincipalContext context, DirectoryAccount account)
            : base(context, account)
        {
        }

        public string GivenName => Account.GivenName;

        public string EmailAddress => Account.EmailAddress;

        /// <summary>The user's groups, including those reached through nested groups.</summary>
        public PrincipalSearchResult<Principal> GetAuthorizationGroups()
        {
            return new PrincipalSearchResult<Principal>(TransitiveGroups(Account).Select(g => Wrap(Context, g)).ToList());
        }

        /// <summary>The user of the context with that samAccountName (or DOMAIN\samAccountName), or null.</summary>
        public static UserPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            var account = FindOne(context, identityType, identityValue, AccountKind.User);
            return account == null ? null : new UserPrincipal(context, account);
        }
    }
}
