/*
 * Contract for looking up users by id and for reading the current user and their roles.
 */
using System.Collections.Generic;
using EBLL = SOLLALIO.Galileo.Entity.Security;

namespace SOLLALIO.Galileo.BLL.Security
{
    public interface IUserService
    {
        EBLL.User GetById(int id);

        EBLL.User GetCurrentUser();

        IEnumerable<EBLL.Role> GetCurrentUserRoles();
    }
}
