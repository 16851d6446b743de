using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SOLLALIO.Framework.Logging;
using SOLLALIO.Galileo.Entity.Entities;

namespace SOLLALIO.Galileo.Data.Repositories
{
    /// <summary>
    /// Read-only repository for a specific context set.
    /// </summary>
    /// <typeparam name="TContext">The context.</typeparam>
    /// <typeparam name="TEntity">The entity type.</typeparam>
    public class GenericReadOnlyRepository<TContext, TEntity> : IReadOnlyRepository<TEntity>
        where TContext : DbContext
        where TEntity : class, IEntity
    {
        /// <summary>
        /// The context set.
        /// </summary>
        protected readonly TContext context;

        /// <summary>
        /// The entity set is taken from the context once, in the constructor; the add, attach and
        /// remove calls in the derived repository go through it.
        /// </summary>
        protected DbSet<TEntity> contextSet;

        /// <summary>
        /// This is static per closed generic type, so every repository for the same context and
        /// entity type shares one value. Each constructor run overwrites it with the same name.
        /// </summary>
        protected static string contextSetName;

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericReadOnlyRepository{TContext, TEntity}"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public GenericReadOnlyRepository(TContext context)
        {
            this.context = context;
            this.contextSet = this.context.Set<TEntity>();

            var type = this.contextSet.GetType();

            // DbSet<TEntity> has a single generic argument, so this is the full name of TEntity,
            // used as the label in every trace entry. If no argument were found, FirstOrDefault
            // and the null-conditional leave it null instead of throwing.
            GenericReadOnlyRepository<TContext, TEntity>.contextSetName = type.GetGenericArguments().FirstOrDefault()?.FullName;

            // Every SQL statement the context sends is routed into this class's trace log. This
            // replaces any earlier Log delegate on the context, so when several repositories share
            // one context, the last one built sets the delegate.
            this.context.Database.Log = (s => GenericReadOnlyRepository<TContext, TEntity>.logger.Trace(s));
        }

        /// <summary>
        /// Disposing the repository also disposes the context it was given. Any other repository
        /// that shares that context can no longer query after this.
        /// </summary>
        public void Dispose()
        {
            logger.Debug("Dispose");

            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets the entities in memory.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="orderBy">The order by.</param>
        /// <param name="includeProperties">The include properties.</param>
        /// <param name="skip">The skip.</param>
        /// <param name="take">The take.</param>
        /// <returns>The entities.</returns>
        public virtual IEnumerable<TEntity> Get(
            Expression<Func<TEntity, bool>> filter = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            string includeProperties = null,
            int? skip = null,
            int? take = null)
        {
            // The filter and orderBy are logged through ToString. For an expression this shows its
            // body; for the orderBy delegate it shows only the type name.
            logger.Trace(
                "Context set: {0} {{ \"filter\": {1}, \"orderBy\": {2}, \"includeProperties\": {3}, \"skip\": {4}, \"take\": {5} }}",
                GenericReadOnlyRepository<TContext, TEntity>.contextSetName,
                filter,
                orderBy,
                includeProperties,
                skip,
                take);

            // ToList runs the query now, so callers get an in-memory list rather than a query
            // still tied to the context.
            return this.GetQueryable(filter, orderBy, includeProperties, skip, take).ToList();
        }

        /// <summary>
        /// Gets the entities in memory.
        /// </summary>
        /// <param name="orderBy">The order by.</param>
        /// <param name="includeProperties">The include properties.</param>
        /// <param name="skip">The skip.</param>
        /// <param name="take">The take.</param>
        /// <returns>The entities.</returns>
        public virtual IEnumerable<TEntity> GetAll(
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            string includeProperties = null,
            int? skip = null,
            int? take = null)
        {
            logger.Trace(
                "Context set: {0} {{ \"orderBy\": {1}, \"includeProperties\": {2}, \"skip\": {3}, \"take\": {4} }}",
                GenericReadOnlyRepository<TContext, TEntity>.contextSetName,
                orderBy,
                includeProperties,
                skip,
                take);

            return this.GetQueryable(null, orderBy, includeProperties, skip, take).ToList();
        }

        /// <summary>
        /// Gets the entities in memory.
        /// </summary>
        /// <param name="orderBy">The order by.</param>
        /// <param name="includeProperties">The include properties.</param>
        /// <param name="skip">The skip.</param>
        /// <param name="take">The take.</param>
        /// <returns>The entities.</returns>
        public virtual async Task<IEnumerable<TEntity>> GetAllAsync(
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            string includeProperties = null,
            int? skip = null,
            int? take = null)
        {
            logger.Trace(
                "Context set: {0} {{ \"orderBy\": {1}, \"includeProperties\": {2}, \"skip\": {3}, \"take\": {4} }}",
                GenericReadOnlyRepository<TContext, TEntity>.contextSetName,
                orderBy,
                includeProperties,
                skip,
                take);

            // ToListAsync runs the query before the task completes, so the result does not depend
            // on the context afterwards.
            return await this.GetQueryable(null, orderBy, includeProperties, skip, take).ToListAsync();
        }

        /// <summary>
        /// Gets the entities in memory.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="orderBy">The order by.</param>
        /// <param name="includeProperties">The include properties.</param>
        /// <param name="skip">The skip.</param>
        /// <param name="take">The take.</param>
        /// <returns>The entities.</returns>
        public virtual async Task<IEnumerable<TEntity>> GetAsync(
            Expression<Func<TEntity, bool>> filter = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            string includeProperties = null,
            int? skip = null,
            int? take = null)
        {
            logger.Trace(
                "Context set: {0} {{ \"filter\": {1}, \"orderBy\": {2}, \"includeProperties\": {3}, \"skip\": {4}, \"take\": {5} }}",
                GenericReadOnlyRepository<TContext, TEntity>.contextSetName,
                filter,
                orderBy,
                includeProperties,
                skip,
                take);

            return await this.GetQueryable(filter, orderBy, includeProperties, skip, take).ToListAsync();
        }

        /// <summary>
        /// Gets the entity by the primary key.
        /// </summary>
        /// <param name="id">The primary key.</param>
        /// <returns>The entity with the given primary key.</returns>
        public virtual TEntity GetById(object id)
        {
            logger.Trace(
                "Context set: {0} {{ id: {1} }}",
                GenericReadOnlyRepository<TContext, TEntity>.contextSetName,
                id);

            // Find returns an entity the context already tracks without a database round trip;
            // otherwise it queries by key. It returns null when no row matches. The id must match
            // the type of the key.
            return this.contextSet.Find(id);
        }

        /// <summary>
        /// Gets the entity by the primary key.
        /// </summary>
        /// <param name="id">The primary key.</param>
        /// <returns>The entity with the given primary key.</returns>
        public virtual Task<TEntity> GetByIdAsync(object id)
        {
            logger.Trace(
                "Context set: {0} {{ id: {1} }}",
                GenericReadOnlyRepository<TContext, TEntity>.contextSetName,
                id);

            return this.contextSet.FindAsync(id);
        }

        /// <summary>
        /// Gets the count of entities.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns>The number of entities that match the filter.</returns>
        public virtual int GetCount(Expression<Func<TEntity, bool>> filter = null)
        {
            logger.Trace(
                "Context set: {0} {{ filter: {1} }}",
                GenericReadOnlyRepository<TContext, TEntity>.contextSetName,
                filter);

            // Count is translated to SQL and runs in the database. No includes are passed, so
            // nothing extra is joined.
            return this.GetQueryable(filter).Count();
        }

        /// <summary>
        /// Gets the count of entities.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns>The number of entities that match the filter.</returns>
        public virtual Task<int> GetCountAsync(Expression<Func<TEntity, bool>> filter = null)
        {
            logger.Trace(
                "Context set: {0} {{ filter: {1} }}",
                GenericReadOnlyRepository<TContext, TEntity>.contextSetName,
                filter);

            return this.GetQueryable(filter).CountAsync();
        }

        /// <summary>
        /// Gets a value indicating whether any entities exist that match the filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns>True if one or more entities exist that match the filter; otherwise, false.</returns>
        public virtual bool GetExists(Expression<Func<TEntity, bool>> filter = null)
        {
            logger.Trace(
                "Context set: {0} {{ filter: {1} }}",
                GenericReadOnlyRepository<TContext, TEntity>.contextSetName,
                filter);

            // Any stops at the first matching row, so it is cheaper than checking that GetCount is
            // above zero.
            return this.GetQueryable(filter).Any();
        }

        /// <summary>
        /// Gets a value indicating whether any entities exist that match the filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns>True if one or more entities exist that match the filter; otherwise, false.</returns>
        public virtual Task<bool> GetExistsAsync(Expression<Func<TEntity, bool>> filter = null)
        {
            logger.Trace(
                "Context set: {0} {{ filter: {1} }}",
                GenericReadOnlyRepository<TContext, TEntity>.contextSetName,
                filter);

            return this.GetQueryable(filter).AnyAsync();
        }

        /// <summary>
        /// Gets the first entity that matches the filter.
        /// </summary>
        /// <param name="filter">
        /// The filter. If <c>null</c>, the entire result set is accessed.
        /// </param>
        /// <param name="orderBy">
        /// The order by condition to apply to the filtered result set.
        /// </param>
        /// <param name="includeProperties">
        /// A comma delimited list of navigation properties to include.
        /// </param>
        /// <returns>
        /// The first entity that match the criteria.
        /// </returns>
        public virtual TEntity GetFirst(
            Expression<Func<TEntity, bool>> filter = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            string includeProperties = "")
        {
            logger.Trace(
                "Context set: {0} {{ \"filter\": {1}, \"orderBy\": {2}, \"includeProperties\": {3} }}",
                GenericReadOnlyRepository<TContext, TEntity>.contextSetName,
                filter,
                orderBy,
                includeProperties);

            // Without orderBy, the first row is whatever the database returns first, and that need
            // not be the same between calls. Returns null when nothing matches.
            return this.GetQueryable(filter, orderBy, includeProperties).FirstOrDefault();
        }

        /// <summary>
        /// Gets the first entity that matches the filter.
        /// </summary>
        /// <param name="filter">
        /// The filter. If <c>null</c>, the entire result set is accessed.
        /// </param>
        /// <param name="orderBy">
        /// The order by condition to apply to the filtered result set.
        /// </param>
        /// <param name="includeProperties">
        /// A comma delimited list of navigation properties to include.
        /// </param>
        /// <returns>
        /// The first entity that match the criteria.
        /// </returns>
        public virtual async Task<TEntity> GetFirstAsync(
            Expression<Func<TEntity, bool>> filter = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            string includeProperties = null)
        {
            logger.Trace(
                "Context set: {0} {{ \"filter\": {1}, \"orderBy\": {2}, \"includeProperties\": {3} }}",
                GenericReadOnlyRepository<TContext, TEntity>.contextSetName,
                filter,
                orderBy,
                includeProperties);

            return await this.GetQueryable(filter, orderBy, includeProperties).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Gets the 1 entity that matches the filter.
        /// </summary>
        /// <param name="filter">
        /// The filter. If <c>null</c>, the entire result set is accessed.
        /// </param>
        /// <param name="includeProperties">
        /// A comma delimited list of navigation properties to include.
        /// </param>
        /// <returns>
        /// The entity that match the criteria.
        /// </returns>
        public virtual TEntity GetOne(Expression<Func<TEntity, bool>> filter = null, string includeProperties = "")
        {
            logger.Trace(
                "Context set: {0} {{ \"filter\": {1}, \"includeProperties\": {2} }}",
                GenericReadOnlyRepository<TContext, TEntity>.contextSetName,
                filter,
                includeProperties);

            // SingleOrDefault returns null when no row matches and throws
            // InvalidOperationException when more than one row matches.
            return this.GetQueryable(filter, null, includeProperties).SingleOrDefault();
        }

        /// <summary>
        /// Gets the 1 entity that matches the filter.
        /// </summary>
        /// <param name="filter">
        /// The filter. If <c>null</c>, the entire result set is accessed.
        /// </param>
        /// <param name="includeProperties">
        /// A comma delimited list of navigation properties to include.
        /// </param>
        /// <returns>
        /// The entity that match the criteria.
        /// </returns>
        public virtual async Task<TEntity> GetOneAsync(
            Expression<Func<TEntity, bool>> filter = null,
            string includeProperties = null)
        {
            logger.Trace(
                "Context set: {0} {{ \"filter\": {1}, \"includeProperties\": {2} }}",
                GenericReadOnlyRepository<TContext, TEntity>.contextSetName,
                filter,
                includeProperties);

            return await this.GetQueryable(filter, null, includeProperties).SingleOrDefaultAsync();
        }

        /// <summary>
        /// This is static per closed generic type, so all instances for one context and entity type
        /// write to the same logger.
        /// </summary>
        protected static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The dispose pattern. If the disposing flag is true, the application database context is released.
        /// </summary>
        /// <param name="disposing">
        /// The dispose pattern flag.
        /// </param>
        protected void Dispose(bool disposing)
        {
            // The context is released only on the explicit disposing path.
            if (disposing && this.context != null)
            {
                this.context.Dispose();
            }
        }

        /// <summary>
        /// Builds an <see cref="IQueryable"/> against the entity set using the specified criteria.
        /// </summary>
        /// <param name="filter">
        /// The filter. If null the entire set is accessed.
        /// </param>
        /// <param name="orderBy">
        /// The order by.
        /// </param>
        /// <param name="includeProperties">
        /// The include properties.
        /// </param>
        /// <param name="skip">
        /// The skip.
        /// </param>
        /// <param name="take">
        /// The take.
        /// </param>
        /// <returns>
        /// The IQueryable of the given entity type.
        /// </returns>
        protected virtual IQueryable<TEntity> GetQueryable(
            Expression<Func<TEntity, bool>> filter = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            string includeProperties = null,
            int? skip = null,
            int? take = null)
        {
            // A null value is treated as no includes, so the Split below always has a string to
            // work on.
            includeProperties = includeProperties ?? string.Empty;

            // The query is only composed here; nothing is executed until the caller enumerates it
            // or aggregates over it.
            IQueryable<TEntity> query = context.Set<TEntity>();

            if (filter != null)
            {
                query = query.Where(filter);
            }

            // Names are split on commas only and surrounding spaces are kept, so "A, B" asks for "
            // B". Empty entries from ",," or a trailing comma are dropped. Dotted paths such as
            // "Team.Members" are passed to Include as they stand.
            foreach (var includeProperty in includeProperties.Split(
                new[] { ',' },
                StringSplitOptions.RemoveEmptyEntries))
            {
                query = query.Include(includeProperty);
            }

            // Ordering is applied after the filter and includes but before Skip and Take, so
            // paging works on the ordered rows. Entity Framework requires sorted input for Skip,
            // so passing skip without orderBy fails when the query runs.
            if (orderBy != null)
            {
                query = orderBy(query);
            }

            if (skip.HasValue)
            {
                // Skip is applied before Take. For example, skip 20 and take 10 return rows 21 to
                // 30.
                query = query.Skip(skip.Value);
            }

            if (take.HasValue)
            {
                query = query.Take(take.Value);
            }
            // Passing an Entity Framework query to the logger writes its generated SQL text.
            logger.Trace("Query built: {0}", query);

            return query;
        }
    }
}
