// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): GroupPrincipal, a group
// of the stand-in directory (directory.txt).
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public class GroupPrincipal : Principal
    {
        internal GroupPrincipal(PrincipalContext context, DirectoryAccount account)
            : base(context, account)
        {
        }

        /// <summary>The direct members of the group: users and groups.</summary>
        public PrincipalSearchResult<Principal> GetMembers()
        {
            return new PrincipalSearchResult<Principal>(Account.Members.Select(m => Wrap(Context, m)));
        }

        /// <summary>The group of the context with that samAccountName (or DOMAIN\samAccountName), or null.</summary>
        public static GroupPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            var account = FindOne(context, identityType, identityValue, AccountKind.Group);
            return account == null ? null : new GroupPrincipal(context, account);
        }
    }
}
