using SOLLALIO.Galileo.Entity.Entities;

namespace SOLLALIO.Galileo.Data.Repositories
{
    /// <summary>
    /// Changes to one entity set; nothing is written until Save.
    /// </summary>
    public interface IRepository<TEntity> : IReadOnlyRepository<TEntity>
        where TEntity : class, IEntity
    {
        void Create(TEntity entity, string createdBy = null);

        void Update(TEntity entity, string modifiedBy = null);

        void Save();
    }
}
