/*
 * Supplies user entities. Lookup by Id goes through the injected read-only repository, while the
 * current user and their roles come from the BLL User.CurrentUser wrapper and are unwrapped to
 * their ModelBase entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SOLLALIO.Galileo.BLL.Security;
using SOLLALIO.Galileo.Data.Repositories;
using EBLL = SOLLALIO.Galileo.Entity.Security;
    
namespace SOLLALIO.Galileo.BLL.Security
{
    public class UserService : IUserService
    {
        private readonly IReadOnlyRepository<EBLL.User> _userRepository;

        public UserService(IReadOnlyRepository<EBLL.User> userRepository)
        {
            // Rejecting a null repository here means GetById cannot fail later on a null field.
            if (userRepository == null)
                throw new ArgumentNullException(nameof(userRepository));

            _userRepository = userRepository;
        }

        public EBLL.User GetById(int id)
        {
            return _userRepository.GetOne(x => x.Id == id, "Roles.Permissions");
        }

        public EBLL.User GetCurrentUser()
        {
            return BLL.Security.User.CurrentUser().ModelBase;
        }

        public IEnumerable<EBLL.Role> GetCurrentUserRoles()
        {
            // GetRoles runs immediately, but the ModelBase projection is deferred until the result
            // is enumerated.
            return BLL.Security.User.CurrentUser().GetRoles().Select(r => r.ModelBase);
        }
    }
}
