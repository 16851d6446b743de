using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SOLLALIO.Framework.Data
{
    /// <summary>
    /// Root interface for operating on collections of IBusinessObjects.
    /// </summary>
    public interface IBusinessObjectCollection<T> : System.Collections.IList, System.Collections.Generic.IEnumerable<T>, IQueryable
        where T : IBusinessObject
     {
        /// <summary>
        /// Adds the specified item to the collection.
        /// </summary>
        /// <param name="item">The item to add.</param>
        /// <returns>The position at which the item was added.</returns>
        int Add(T item);

        /// <summary>
        /// Adds a range of IBusinessObject objects to the collection.
        /// </summary>
        /// <param name="collection">The collection of IBusinessObject items to add to this collection.</param>
        void AddRange(System.Collections.Generic.IEnumerable<T> collection);

        /// <summary>
        /// Adds a range of IBusinessObject objects to the collection.
        /// </summary>
        /// <param name="collection">The collection of IBusinessObject items to add to this collection.</param>
        void AddRange(T[] collection);

        /// <summary>
        /// Removes all of the items from the collection.
        /// </summary>
        new void Clear();

        /// <summary>
        /// Determines whether the collection contains the specified item.
        /// </summary>
        /// <param name="item">The item to locate.</param>
        bool Contains(T item);

        /// <summary>
        /// Copies the items of the collection to the array, starting at the specified index.
        /// </summary>
        /// <param name="array">The destination array.</param>
        /// <param name="index">The zero-based index in the array at which copying begins.</param>
        new void CopyTo(Array array, int index);

        /// <summary>
        /// Deletes all of the members in this collection.
        /// </summary>
        void Delete();

        /// <summary>
        /// Deletes all of the members in this collection asynchronously.
        /// </summary>
        /// <returns>A new <see cref="Task"/> representing the asynchronous operation.</returns>
        Task DeleteAsync();

        /// <summary>
        /// Returns a pseudo-IEnumerable of the current instance(s) based on a foreach iteration of a predicate comparison method.
        /// </summary>
        /// <param name="predicate">The conditional test or comparison method to execute.</param>
        /// <returns>A pseudo-IEnumerable of the current instance(s).</returns>
        System.Collections.Generic.IEnumerable<T> FindAll(Predicate<T> predicate);

        /// <summary>
        /// Returns the zero-based index of the item in the collection.
        /// </summary>
        /// <param name="item">The item for which to find its index.</param>
        int IndexOf(T item);

        /// <summary>
        /// Inserts the item into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which to insert the item.</param>
        /// <param name="item">The item to insert.</param>
        void Insert(int index, T item);

        /// <summary>
        /// Loads all of the items of this collection's type from the database.
        /// </summary>
        void Load();

        /// <summary>
        /// Loads items of this collection's type from the database where the objects meet the specified criteria.
        /// </summary>
        /// <param name="predicate">The predicate to filter the query against.</param>
        void Load(Expression<Func<T, bool>> predicate);

        /// <summary>
        /// Loads all of the items of this collection's type from the database asynchronously.
        /// </summary>
        /// <returns>A new <see cref="Task"/> representing the asynchronous operation.</returns>
        Task LoadAsync();

        /// <summary>
        /// Loads items of this collection's type from the database where the objects meet the specified criteria asynchronously.
        /// </summary>
        /// <returns>A new <see cref="Task"/> representing the asynchronous operation.</returns>
        Task LoadAsync(Expression<Func<T, bool>> predicate);

        /// <summary>
        /// Removes the specified item from the collection.
        /// </summary>
        /// <param name="item">The item to remove.</param>
        void Remove(T item);

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        new void RemoveAt(int index);

        /// <summary>
        /// Persists all of the members in this collection.
        /// </summary>
        void Save();

        /// <summary>
        /// Persists all of the members in this collection asynchronously.
        /// </summary>
        /// <returns>A new <see cref="Task"/> representing the asynchronous operation.</returns>
        Task SaveAsync();

        /// <summary>
        /// Sorts this collection in ascending order in-memory only (not using stored procedure of any kind).
        /// </summary>
        /// <param name="propertyName">The property name to use for sorting the in-memory set of data.</param>
        void Sort(string propertyName);

        /// <summary>
        /// Sorts this collection in ascending or descending order in-memory only (not using stored procedure of any kind).
        /// </summary>
        /// <param name="propertyName">The property name to use for sorting the in-memory set of data.</param>
        void Sort(string propertyName, SortOrder sortOrder);
        
    }
}
