/*
 * Holds a list of business objects of type T, each wrapping a model U, fills it from a repository
 * of U models, and passes Save and Delete on to every item. Load either fetches all records or
 * translates a predicate written against T into one against U. ProcessResults then replaces the
 * list contents with a fresh T for each model. The add, insert, remove, search and sort members
 * take a shared lock object, and the list is also exposed as an in-memory queryable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SOLLALIO.Framework.Data
{
    public abstract class BusinessObjectCollectionBase<T, U> : CollectionBase,
        IBusinessObjectCollection<T>, IEnumerable<T>, IQueryable
        where T : BusinessObjectBase<U>, new()
        where U : ModelBase, new()
    {
        public BusinessObjectCollectionBase()
        { }

        public BusinessObjectCollectionBase(DataRepositoryBase<U> repository)
        {
            this._repository = repository;
        }

        /// <summary>
        /// Each IQueryable member wraps the enumerable afresh with AsQueryable, so queries run in
        /// memory over the current items rather than against the repository.
        /// </summary>
        public Type ElementType
        {
            get { return ((IEnumerable<T>)this).AsQueryable().ElementType; }
        }

        public Expression Expression
        {
            get { return ((IEnumerable<T>)this).AsQueryable().Expression; }
        }

        public IQueryProvider Provider
        {
            get { return ((IEnumerable<T>)this).AsQueryable().Provider; }
        }

        /// <summary>
        /// List is the CollectionBase wrapper over the inner ArrayList. An index out of range
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public T this[int index]
        {
            get
            {
                return (T)this.List[index];
            }
            set
            {
                this.List[index] = value;
            }
        }

        public virtual int Add(T item)
        {
            lock (this._entityCollectionLocker)
            {
                return this.List.Add(item);
            }
        }

        public virtual void AddRange(IEnumerable<T> collection)
        {
            // The whole range is added under one lock, so no other locked member sees a partly
            // added range.
            lock (this._entityCollectionLocker)
            {
                foreach (T obj in collection)
                {
                    this.List.Add(obj);
                }
            }
        }

        public virtual void AddRange(T[] collection)
        {
            lock (this._entityCollectionLocker)
            {
                for (int i = 0; i < collection.Length; i++)
                {
                    this.List.Add(collection[i]);
                }
            }
        }

        public virtual bool Contains(T item)
        {
            lock (this._entityCollectionLocker)
            {
                return this.List.Contains(item);
            }
        }

        public virtual void CopyTo(Array array, int index)
        {
            lock (this._entityCollectionLocker)
            {
                this.List.CopyTo(array, index);
            }
        }

        /// <summary>
        /// Each item deletes its own record, and then the list is emptied. If one item's Delete
        /// throws, the remaining items are not deleted and the list is not cleared.
        /// </summary>
        public void Delete()
        {
            foreach (var item in this.List)
            {
                ((T)item).Delete();
            }
            this.List.Clear();
        }

        public Task DeleteAsync()
        {
            return Task.Run(() =>
            {
                this.Delete();
            });
        }

        /// <summary>
        /// This is an iterator, so the predicate runs only as the caller enumerates, against the
        /// list as it stands at that time.
        /// </summary>
        public virtual IEnumerable<T> FindAll(Predicate<T> predicate)
        {
            foreach (T item in this.List)
            {
                if (predicate(item))
                {
                    yield return item;
                }
            }
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            foreach (T item in this.List)
            {
                yield return item;
            }
        }

        public virtual int IndexOf(T item)
        {
            lock (this._entityCollectionLocker)
            {
                return this.List.IndexOf(item);
            }
        }

        public virtual void Insert(int index, T item)
        {
            lock (this._entityCollectionLocker)
            {
                this.List.Insert(index, item);
            }
        }

        public void Load()
        {
            var records = this._repository.GetAll();
            this.ProcessResults(records);
        }

        public void Load(Expression<Func<T, bool>> predicate)
        {
            // The converter is given both types and rewrites the predicate over T into one over U
            // so the repository can filter models. The cast expects it to return that shape.
            var converter = new BusinessObjectExpressionConverter(typeof(T), typeof(U));
            var expression = (Expression<Func<U, bool>>)converter.Convert(predicate);
            var records = this._repository.GetAll(expression);
            this.ProcessResults(records);
        }

        public Task LoadAsync()
        {
            return Task.Run(() =>
            {
                this.Load();
            });
        }

        public Task LoadAsync(Expression<Func<T, bool>> predicate)
        {
            return Task.Run(() =>
            {
                this.Load(predicate);
            });
        }

        public virtual void Remove(T item)
        {
            lock (this._entityCollectionLocker)
            {
                // CollectionBase's Remove throws ArgumentException for an item it does not hold,
                // so this check makes removing an absent item a no-op. Matching uses Equals, which
                // compares Id, so the first item with the same Id is removed.
                if (this.List.Contains(item))
                {
                    this.List.Remove(item);
                }
            }
        }

        public virtual void RemoveAll()
        {
            lock (this._entityCollectionLocker)
            {
                this.List.Clear();
            }
        }

        public virtual void RemoveAt(int index)
        {
            lock (this._entityCollectionLocker)
            {
                this.List.RemoveAt(index);
            }
        }
        
        /// <summary>
        /// Items are saved one by one in list order. A failure stops the loop, and the earlier
        /// saves stay in place.
        /// </summary>
        public void Save()
        {
            foreach (var item in this.List)
            {
                ((T)item).Save();
            }
        }
        public Task SaveAsync()
        {
            return Task.Run(() =>
            {
                this.Save();
            });
        }

        /// <summary>
        /// Sorts the inner ArrayList directly, which bypasses the CollectionBase change hooks that
        /// List would call.
        /// </summary>
        public virtual void Sort(string propertyName, SortOrder sortOrder)
        {
            var comparer = new PropertyComparer(propertyName, sortOrder);
            lock (this._entityCollectionLocker)
            {
                this.InnerList.Sort(comparer);
            }
        }

        /// <summary>
        /// Behaves like the two-argument overload with ascending order.
        /// </summary>
        public virtual void Sort(string propertyName)
        {
            var comparer = new PropertyComparer(propertyName, SortOrder.Ascending);
            lock (this._entityCollectionLocker)
            {
                this.InnerList.Sort(comparer);
            }
        }

        protected virtual void ProcessResults(ICollection<U> records)
        {
            lock (this._entityCollectionLocker)
            {
                // Clearing first makes a load replace the contents rather than append to them, and
                // an empty result leaves the collection empty.
                this.List.Clear();
                foreach (U result in records)
                {
                    // Each record gets its own new T wrapping it through ApplyModel.
                    var instance = new T();
                    instance.ApplyModel(result);
                    this.List.Add(instance);
                }
            }
        }

        protected DataRepositoryBase<U> _repository;
        protected Object _entityCollectionLocker = new Object();
    }
}
