/*
 * Read-only queries over one entity set whose type implements IEntity. Disposing a repository ends
 * its use. Every argument is optional, and Get defaults includeProperties to null while GetFirst
 * and GetOne default it to an empty string. IRepository extends this interface with Create, Update
 * and Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SOLLALIO.Galileo.Entity.Entities;

namespace SOLLALIO.Galileo.Data.Repositories
{
    /// <summary>
    /// Queries over one entity set; callers pass the optional arguments by name.
    /// </summary>
    public interface IReadOnlyRepository<TEntity> : IDisposable
        where TEntity : class, IEntity
    {
        /// <summary>
        /// orderBy receives the whole queryable and returns it ordered, for example q =&gt;
        /// q.OrderBy(e =&gt; e.Id).
        /// </summary>
        IEnumerable<TEntity> Get(
            Expression<Func<TEntity, bool>> filter = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            string includeProperties = null,
            int? skip = null,
            int? take = null);

        /// <summary>
        /// The key is typed object, so a wrong key type is not caught at compile time, even though
        /// IEntity.Id is an int.
        /// </summary>
        TEntity GetById(object id);

        bool GetExists(Expression<Func<TEntity, bool>> filter = null);

        TEntity GetFirst(
            Expression<Func<TEntity, bool>> filter = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            string includeProperties = "");

        TEntity GetOne(Expression<Func<TEntity, bool>> filter = null, string includeProperties = "");
    }
}
