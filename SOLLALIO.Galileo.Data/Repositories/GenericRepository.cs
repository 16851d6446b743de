using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using System.Threading.Tasks;
using SOLLALIO.Framework.Logging;
using SOLLALIO.Galileo.Entity.Entities;

namespace SOLLALIO.Galileo.Data.Repositories
{
    /// <summary>
    /// Data repository for a specific context set.
    /// </summary>
    /// <typeparam name="TContext">
    /// The context.
    /// </typeparam>
    /// <typeparam name="TEntity">
    /// The entity type.
    /// </typeparam>
    public class GenericRepository<TContext, TEntity>
        : GenericReadOnlyRepository<TContext, TEntity>, IRepository<TEntity>
        where TContext : DbContext
        where TEntity : class, IEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericRepository{TContext, TEntity}"/> class.
        /// </summary>
        /// <param name="context">
        /// The context.
        /// </param>
        public GenericRepository(TContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Inserts a new entity into the database.
        /// </summary>
        /// <param name="entity">
        /// The entity to insert.
        /// </param>
        /// <param name="createdBy">The user that created this entity.</param>
        public virtual void Create(TEntity entity, string createdBy = null)
        {
            // This only marks the entity as Added. Nothing is written until Save or SaveAsync is
            // called.
            this.contextSet.Add(entity);
        }

        /// <summary>
        /// Deletes the entity instance using the specified primary key.
        /// </summary>
        /// <param name="id">The primary key of the entity to delete.</param>
        public virtual void Delete(object id)
        {
            logger.Trace("Context set: {0} {{ \"id\": {1} }}", GenericReadOnlyRepository<TContext, TEntity>.contextSetName, id);

            // Find may return an instance the context already tracks, so the same object is passed
            // on instead of a second copy.
            var entity = this.contextSet.Find(id);

            this.Delete(entity);
        }

        /// <summary>
        /// Deletes the entity from the database context.
        /// </summary>
        /// <param name="entity">The entity to delete.</param>
        public virtual void Delete(TEntity entity)
        {
            // The whole entity is serialised to JSON for the trace, including any navigation
            // properties that are loaded.
            logger.Trace("Context set: {0} {{ \"entity\": {1} }}", GenericReadOnlyRepository<TContext, TEntity>.contextSetName, JsonSerializer.SerializeObject(entity));

            var dbSet = this.contextSet;
            // Remove needs a tracked entity, so a detached instance is attached first and can then
            // be marked Deleted.
            if (this.context.Entry(entity).State == EntityState.Detached)
            {
                dbSet.Attach(entity);
            }

            dbSet.Remove(entity);
        }

        /// <summary>
        /// Saves any changes made to the database context for the context set.
        /// </summary>
        public virtual void Save()
        {
            try
            {
                logger.Trace("Saving context. {0}", GenericReadOnlyRepository<TContext, TEntity>.contextSetName);
                // This saves all pending changes on the context, not only those for this entity
                // set.
                this.context.SaveChanges();
            }
            catch (DbEntityValidationException dbEx)
            {
                // The helper always throws. The new exception carries the joined validation
                // messages, and the original exception is logged.
                this.ThrowEnhancedValidationException(dbEx);
            }
            catch (DbUpdateException dbEx)
            {
                logger.Fatal(dbEx, "Unhandled db update exception thrown while saving the context for {0}", GenericReadOnlyRepository<TContext, TEntity>.contextSetName);
                // The exception is logged, then rethrown unchanged, which keeps the original stack
                // trace.
                throw;
            }
        }

        /// <summary>
        /// Saves any changes made to the database context for the context set.
        /// </summary>
        /// <returns>A task.</returns>
        public virtual Task SaveAsync()
        {
            try
            {
                logger.Trace("Saving context. {0}", GenericReadOnlyRepository<TContext, TEntity>.contextSetName);
                // The task is returned without being awaited. Errors raised while it runs reach
                // the caller through the task, not through the catch below.
                return this.context.SaveChangesAsync();
            }
            catch (DbEntityValidationException dbEx)
            {
                this.ThrowEnhancedValidationException(dbEx);
            }

            // Reached only after the helper call, which always throws.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Attaches the outdated entity to the context and updates it. Does not save.
        /// </summary>
        /// <param name="entity">The entity to update.</param>
        /// <param name="modifiedBy">The user that made this modification.</param>
        public virtual void Update(TEntity entity, string modifiedBy = null)
        {
            logger.Trace("Context set: {0} {{ \"entity\": {1}, \"modifiedBy\": {2} }}", GenericReadOnlyRepository<TContext, TEntity>.contextSetName, JsonSerializer.SerializeObject(entity), modifiedBy);

            // Attach throws if another instance with the same key is already tracked. Setting the
            // state to Modified marks every scalar property as changed, so the update writes all
            // columns.
            this.contextSet.Attach(entity);
            this.context.Entry(entity).State = EntityState.Modified;
        }

        protected static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Wraps the given <see cref="DbEntityValidationException"/> with one that includes the contents of the validation errors.
        /// </summary>
        protected virtual void ThrowEnhancedValidationException(DbEntityValidationException dbEx)
        {
            // Example: two errors, "A" and "B", give "<original message> The validation errors
            // are: A; B".
            var validationErrors = dbEx.EntityValidationErrors.SelectMany(x => x.ValidationErrors).Select(x => x.ErrorMessage);
            var fullErrorMessage = string.Join("; ", validationErrors);
            var exceptionMessage = string.Concat(dbEx.Message, " The validation errors are: ", fullErrorMessage);

            var exception = new DbEntityValidationException(exceptionMessage, dbEx.EntityValidationErrors);

            logger.Error(dbEx, "Db entity validation error was found. Context set: {0}", GenericReadOnlyRepository<TContext, TEntity>.contextSetName);

            throw exception;
        }
    }
}
