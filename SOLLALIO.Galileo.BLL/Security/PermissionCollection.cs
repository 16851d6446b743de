/*
 * Holds Permission business objects built from permission entities; the repository is handed to
 * the base collection, and ApplyModels feeds an existing entity collection through the base's
 * ProcessResults.
 */
using System.Collections.Generic;
using SOLLALIO.Framework.Data;
using SOLLALIO.Galileo.Data.Security;

namespace SOLLALIO.Galileo.BLL.Security
{
    public class PermissionCollection : BusinessObjectCollectionBase<Permission, Entity.Security.Permission>
    {
        private PermissionDataRepository permissionDataRepository;

        public PermissionCollection()
            :this(new PermissionDataRepository(ApplicationDataContextFactoryProvider.GetFactory()))
        {
        }

        public PermissionCollection(PermissionDataRepository repository)
            : base(repository)
        {
            this.permissionDataRepository = repository;
        }

        internal void ApplyModels(ICollection<Entity.Security.Permission> models)
        {
            this.ProcessResults(models);
        }
    }
}
