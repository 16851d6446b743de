using System.Collections.Generic;
using SOLLALIO.Galileo.Entity.Security;

namespace SOLLALIO.Galileo.BLL.Security
{
    /// <summary>
    /// Resolves users by id and gives the current user and that user's roles.
    /// </summary>
    public interface IUserService
    {
        User GetById(int id);

        User GetCurrentUser();

        IEnumerable<Role> GetCurrentUserRoles();
    }
}
