using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SOLLALIO.Framework.Data
{
    /// <summary>
    /// Used as a base class for repository implementations related to all data access strategies.
    /// <para>A data context factory is accepted but not instantiated.</para>
    /// </summary>
    public abstract class DataRepositoryBase<T> : IDataRepository<T> where T : ModelBase, IModel
    {
        #region Fields

        /// <summary>
        /// A reference to the required factory for instantiating new objects of type <see cref="DbContext"/>.
        /// </summary>
        protected readonly IDataContextFactory _contextFactory;

        /// <summary>
        /// An indicator of whether or not the instance is disposed.
        /// </summary>
        protected bool _disposed = false;

        /// <summary>
        /// Indicates whether or not the resulting IQueryable for the <see cref="Get"/> family of methods
        /// should be enriched with each of the specified Include extensions found in <see cref="_includes"/>.
        /// <para>TRUE = Each of the specified Include extensions in <see cref="_includes"/> are added.</para>
        /// </summary>
        protected bool _includeRelated = true;

        /// <summary>
        /// The collection property expressions on the specific entity types that need to be included when making and returning queries.
        /// <para>The resulting IQueryable for the <see cref="Get"/> family of methods will include
        /// each of the specified Include extensions found in <see cref="_includes"/>.</para>
        /// </summary>
        protected List<Expression<Func<T, object>>> _includes;

        #endregion Fields


        #region Constructors

        /// <summary>
        /// Initializes a new <see cref="DataRepositoryBase{T}"/> instance requiring a
        /// context factory to facilitate the CRUD actions.
        /// </summary>
        /// <param name="contextFactory">The context factory for instantiated contexts that are managed by other members of the system.</param>
        public DataRepositoryBase(IDataContextFactory contextFactory)
        {
            // The factory is required because every CRUD call opens its own context from it.
            if (contextFactory == null)
                throw new ArgumentNullException("contextFactory");

            this._contextFactory = contextFactory;
            this._includes = new List<Expression<Func<T, object>>>();

            // This is a virtual call from the base constructor, so it runs before any derived
            // constructor body; derived fields set in their constructor are not yet assigned here.
            RegisterIncludes();
        }

        /// <summary>
        /// Client code will never call the finalizer.  Rather the finalizer will be called by the garbage collector.
        /// This is useful only when there is a need to ensure that a resource is disposed of when the application closes.
        /// </summary>
        ~DataRepositoryBase()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of readability and maintainability.
            Dispose(false);
        }

        #endregion Constructors


        #region Properties

        /// <summary>
        /// Gets the <see cref="IDataContextFactory"/> instance reference used by the repository to
        /// instantiate <see cref="DbContext"/> objects.
        /// </summary>
        public IDataContextFactory DataContextFactory
        {
            get { return this._contextFactory; }
        }

        /// <summary>
        /// Indicates whether or not the resulting IQueryable for the <see cref="Get"/> family of methods
        /// should be enriched with each of the specified Include extensions found in <see cref="_includes"/>.
        /// <para>TRUE = Each of the specified Include extensions in <see cref="_includes"/> are added.</para>
        /// </summary>
        public bool IncludeRelated
        {
            get { return _includeRelated; }
            set { _includeRelated = value; }
        }

        #endregion Properties


        #region Abstract/Virtual Methods

        public virtual T Create(T record)
        {
            if (record == null)
                throw new ArgumentNullException("record");

            // Each operation uses a short-lived context that is disposed on return, so returned
            // entities are detached and lazy navigation loads after return cannot use it.
            using (var context = _contextFactory.CreateContext())
            {
                // Add returns the same tracked instance; SaveChanges fills store-generated values
                // such as Id on it before it is returned.
                var returnObject = context.Set<T>().Add(record);
                context.SaveChanges();

                return returnObject;
            }
        }

        public virtual Task<T> CreateAsync(T record)
        {
            // Task.Run moves the synchronous call onto a thread-pool thread; it does not make the
            // database I/O asynchronous.
            return Task.Run<T>(() => Create(record));
        }

        public virtual void Delete(T record)
        {
            if (record == null)
                throw new ArgumentNullException("record");

            using (var context = _contextFactory.CreateContext())
            {
                // The record comes from another, already disposed context, so it must be attached
                // before Remove can mark it deleted in this one.
                context.Set<T>().Attach(record);
                context.Set<T>().Remove(record);
                context.SaveChanges();
            }
        }

        public virtual Task DeleteAsync(T record)
        {
            return Task.Run(() =>
            {
                Delete(record);
            });
        }


        /// <summary>
        /// Provides a simple means for nearly all find operations of <see cref="Get"/>, <see cref="GetAll"/>, <see cref="GetAsync"/>, and <see cref="GetAllAsync"/>
        /// to be much simpler to implement in derived classes.
        /// <para>Consequently, all find operations will attempt to include any navigation collections as specified
        /// by the Include extension in <see cref="_includes"/>.</para>
        /// For more information: See: http://msdn.microsoft.com/en-us/data/jj574232.aspx :: 2013-08-25.
        /// </summary>
        protected abstract void RegisterIncludes();

        #endregion Abstract/Virtual Methods


        #region Methods

        #region Public Methods

        /// <summary>
        /// Gets the <see cref="{T}"/> with the specified identifier.
        /// </summary>
        /// <param name="id">The database or storage level identifier for the requested record.</param>
        /// <returns>The <see cref="{T}"/> as found, or null if not found.</returns>
        public virtual T Get(int id)
        {
            // An id of zero or less never yields a record, because Get(predicate) discards any
            // result whose Id is not positive.
            return Get(r => r.Id == id);
        }

        /// <summary>
        /// Gets any <see cref="{T}"/> instance found matching the specified predicate.
        /// <para>The resulting IQueryable for the <see cref="Get"/> family of methods will include
        /// each of the specified Include extensions found in <see cref="_includes"/>.</para>
        /// </summary>
        /// <param name="predicate">The test to apply to the collection members for location.</param>
        /// <returns>The first <see cref="{T}"/> instance found satisfying the provided predicate.</returns>
        public virtual T Get(Expression<Func<T, bool>> predicate)
        {
            using (var context = _contextFactory.CreateContext())
            {
                // Registered includes are applied before the predicate, so the first match already
                // carries its related data.
                var result = QueryInclude(context.Set<T>()).FirstOrDefault(predicate);

                // A matched record with Id 0 or below is reported the same as no match, by
                // returning null.
                return ((result != null) && (result.Id > 0) ? result : default(T));
            }
        }

        /// <summary>
        /// Gets all <see cref="{T}"/> instances within the entire database.
        /// <para>The resulting IQueryable for the <see cref="Get"/> family of methods will include
        /// each of the specified Include extensions found in <see cref="_includes"/>.</para>
        /// </summary>
        /// <returns>A collection of all <see cref="{T}"/> instances within the library.</returns>
        public virtual List<T> GetAll()
        {
            using (var context = _contextFactory.CreateContext())
            {
                // The includes are applied here too, so IncludeRelated = false is the only way to
                // fetch without related data.
                return QueryInclude(context.Set<T>()).ToList();
            }
        }

        /// <summary>
        /// Gets the collection of all <see cref="{T}"/> instances satisfying the specified predicate.
        /// <para>The resulting IQueryable for the <see cref="Get"/> family of methods will include
        /// each of the specified Include extensions found in <see cref="_includes"/>.</para>
        /// </summary>
        /// <param name="predicate">The test to apply to the collection members for location.</param>
        /// <returns>The collection of all <see cref="{T}"/> instances found satisfying the provided predicate.</returns>
        public virtual List<T> GetAll(Expression<Func<T, bool>> predicate)
        {
            using (var context = _contextFactory.CreateContext())
            {
                // The predicate is an expression tree translated by Entity Framework, so it may
                // use only members and methods that the provider can translate.
                return QueryInclude(context.Set<T>()).Where(predicate).ToList();
            }
        }

        /// <summary>
        /// Gets all <see cref="{T}"/> instances within the entire database.
        /// <para>The resulting IQueryable for the <see cref="GetAllAsync"/> family of methods will include
        /// each of the specified Include extensions found in <see cref="_includes"/>.</para>
        /// </summary>
        /// <returns>A collection of all <see cref="{T}"/> instances within the library.</returns>
        public virtual Task<List<T>> GetAllAsync()
        {
            return Task.Run<List<T>>(() => GetAll());
        }

        /// <summary>
        /// Gets the collection of all <see cref="{T}"/> instances satisfying the specified predicate.
        /// <para>The resulting IQueryable for the <see cref="Get"/> family of methods will include
        /// each of the specified Include extensions found in <see cref="_includes"/>.</para>
        /// </summary>
        /// <param name="predicate">The test to apply to the collection members for location.</param>
        /// <returns>The collection of all <see cref="{T}"/> instances found satisfying the provided predicate.</returns>
        public virtual Task<List<T>> GetAllAsync(Expression<Func<T, bool>> predicate)
        {
            return Task.Run<List<T>>(() => GetAll(predicate));
        }

        /// <summary>
        /// Gets any <see cref="{T}"/> instance found matching the specified predicate.
        /// <para>The resulting IQueryable for the <see cref="GetAsync"/> family of methods will include
        /// each of the specified Include extensions found in <see cref="_includes"/>.</para>
        /// </summary>
        /// <param name="id">The identifier of the <see cref="{T}"/> instance to locate.</param>
        /// <returns>The first <see cref="{T}"/> instance found satisfying the provided identifier.</returns>
        public virtual Task<T> GetAsync(int id)
        {
            return Task.Run<T>(() => Get(id));
        }

        /// <summary>
        /// Gets any <see cref="{T}"/> instance found matching the specified predicate.
        /// <para>The resulting IQueryable for the <see cref="GetAsync"/> family of methods will include
        /// each of the specified Include extensions found in <see cref="_includes"/>.</para>
        /// </summary>
        /// <param name="predicate">The test to apply to the collection members for location.</param>
        /// <returns>The first <see cref="{T}"/> instance found satisfying the provided predicate.</returns>
        public virtual Task<T> GetAsync(Expression<Func<T, bool>> predicate)
        {
            return Task.Run<T>(() => Get(predicate));
        }

        public virtual void Update(T record)
        {
            if (record == null)
                throw new ArgumentNullException("record");

            using (var context = _contextFactory.CreateContext())
            {
                // Attach plus Modified makes SaveChanges write every mapped column, not only
                // changed ones; a record whose key is not in the store makes SaveChanges fail.
                context.Set<T>().Attach(record);
                context.Entry(record).State = System.Data.Entity.EntityState.Modified;
                context.SaveChanges();
            }
        }

        public virtual Task UpdateAsync(T record)
        {
            return Task.Run(() =>
            {
                Update(record);
            });
        }

        #endregion Public Methods


        #region Protected Methods

        /// <summary>
        /// Disposes the member references for this instance.
        /// </summary>
        /// <param name="disposing">True when called from <see cref="Dispose()"/>; false when called from the finalizer.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls only set the flag once; there is no owned context to release because
            // each operation disposes its own.
            if (_disposed == false)
            {
                _disposed = true;
            }
        }

        /// <summary>
        /// Determines whether or not to include related navigation collections in the resulting <see cref="IQueryable{T}"/> object
        /// as specified by any Include extensions found in <see cref="_includes"/>.
        /// <para>The resulting IQueryable for the <see cref="Get"/> family of methods will include
        /// each of the specified Include extensions found in <see cref="_includes"/>.</para>
        /// </summary>
        /// <param name="set">The set to query.</param>
        /// <returns>The query with the registered includes applied.</returns>
        protected IQueryable<T> QueryInclude(DbSet<T> set)
        {
            IQueryable<T> query = set;

            // The includes are applied in registration order; when none are registered the plain
            // set is returned.
            if ((_includeRelated == true) && (_includes != null) && (_includes.Count > 0))
            {
                foreach (var item in _includes)
                {
                    query = query.Include(item);
                }
            }

            return query;
        }

        #endregion Protected Methods

        #endregion Methods


        #region Interfaces

        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.

            // Dispose of this instance, its members, and cease the finalizer scheduled for garbage collection.
            Dispose(true);
            // The finalizer is skipped once explicit disposal has run.
            GC.SuppressFinalize(this);
        }

        #endregion Interfaces
    }
}
