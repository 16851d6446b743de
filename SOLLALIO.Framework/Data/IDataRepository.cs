using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SOLLALIO.Framework.Data
{
    /// <summary>
    /// Simple contract for all repository implemenations in the system- independent of the underlying data access stragety.
    /// </summary>
    /// <typeparam name="T">The model type which this repository exchanges.</typeparam>
    public interface IDataRepository<T> : IDisposable where T : IModel
    {
        /// <summary>
        /// Creates the specified record.
        /// </summary>
        /// <param name="record">The object record to persist to the database.</param>
        /// <returns>The persisted record.</returns>
        T Create(T record);

        /// <summary>
        /// Asynchronous counterpart of Create; returns the persisted record once the task
        /// completes.
        /// </summary>
        Task<T> CreateAsync(T record);

        /// <summary>
        /// Deletes the specified record.
        /// </summary>
        /// <param name="record">The object record to persist to the database.</param>
        void Delete(T record);

        /// <summary>
        /// Asynchronous counterpart of Delete.
        /// </summary>
        Task DeleteAsync(T record);

        /// <summary>
        /// Gets a record by the specified identifier.
        /// </summary>
        /// <param name="id">The primary key or identifier for the requested object.</param>
        /// <returns>The requested record.</returns>
        T Get(int id);

        /// <summary>
        /// Gets the entire collection of records.
        /// </summary>
        /// <returns>The collection of records.</returns>
        List<T> GetAll();

        /// <summary>
        /// Gets the entire collection of records according to the specified predicate.
        /// </summary>
        /// <param name="predicate">The key or predicate used to find the desired model.</param>
        /// <returns>The collection of matching records.</returns>
        List<T> GetAll(Expression<Func<T, bool>> predicate);

        /// <summary>
        /// Gets the entire collection of records asynchronously.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing an asynchronous operation.</returns>
        Task<List<T>> GetAllAsync();

        /// <summary>
        /// Gets the entire collection of records according to the specified predicate asynchronously.
        /// </summary>
        /// <param name="predicate">The key or predicate used to find the desired model.</param>
        /// <returns>A <see cref="Task"/> representing an asynchronous operation.</returns>
        Task<List<T>> GetAllAsync(Expression<Func<T, bool>> predicate);

        /// <summary>
        /// Gets a record by the specified identifier.
        /// </summary>
        /// <param name="id">The primary key or identifier for the requested object.</param>
        /// <returns>A <see cref="Task"/> representing an asynchronous operation.</returns>
        Task<T> GetAsync(int id);

        /// <summary>
        /// Updates a record within persistent storage.
        /// </summary>
        /// <param name="record">The object record to persist to the database.</param>
        void Update(T record);

        /// <summary>
        /// Updates a record within persistent storage asynchronously.
        /// </summary>
        /// <param name="record">The object record to persist to the database.</param>
        /// <returns>A <see cref="Task"/> representing an asynchronous operation.</returns>
        Task UpdateAsync(T record);
    }
}
