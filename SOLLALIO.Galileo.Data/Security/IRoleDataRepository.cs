/*
 * Role data access through the framework's IDataRepository, adding no members of its own.
 */
using SOLLALIO.Framework.Data;
using SOLLALIO.Galileo.Entity.Security;

namespace SOLLALIO.Galileo.Data.Security
{
    public interface IRoleDataRepository : IDataRepository<Role>
    {
    }
}
