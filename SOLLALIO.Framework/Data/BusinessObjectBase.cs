/*
 * Wraps a persisted model T, exposes its Id and audit fields, and persists it through an
 * IDataRepository. Property setters write through to the model and mark the object dirty via
 * NotifyPropertyChanged. Save does nothing while the object is clean; otherwise it raises
 * RecordBeforeSave, checks IsValid, creates or updates the record, reloads it, raises RecordSaved
 * and clears the flag. LoadById replaces the model with a stored record and marks it clean. Delete
 * removes a record with a positive Id and resets to a blank model, and disposing releases the
 * repository.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using SOLLALIO.Framework.Validation;

namespace SOLLALIO.Framework.Data
{
    public abstract class BusinessObjectBase<T> : ValidateableBase, 
        IBusinessObject, IEquatable<BusinessObjectBase<T>>
        where T : ModelBase, new()
    {
        /// <summary>
        /// Subclasses supply this handler, and the repository constructor subscribes it to
        /// RecordBeforeSave. It therefore runs inside Save before validation and can still change
        /// values that validation checks.
        /// </summary>
        protected abstract void RecordBeforeSaveHandler(object sender, EventArgs e);

        /// <summary>
        /// The repository constructor subscribes this to RecordSaved. It runs after the model has
        /// been reloaded from the repository and before the dirty flag is cleared.
        /// </summary>
        protected abstract void RecordSavedHandler(object sender, EventArgs e);
        /// <summary>
        /// Starts from a blank model marked dirty, so the first Save is not skipped. No repository
        /// is set here and no save handlers are subscribed.
        /// </summary>
        public BusinessObjectBase()
        {
            this._modelBase = new T();
            this._isDirty = true;
        }

        /// <summary>
        /// Wraps an existing model as clean, so Save does nothing until a property setter changes a
        /// value.
        /// </summary>
        protected BusinessObjectBase(T model, IDataRepository<T> repository)
        {
            this._modelBase = model;
            this._repository = repository;
            this._isDirty = false;
            RecordBeforeSave += RecordBeforeSaveHandler;
            RecordSaved += RecordSavedHandler;
        }

        /// <summary>
        /// The finalizer path only marks the object disposed; it leaves the model and repository
        /// references alone.
        /// </summary>
        ~BusinessObjectBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Each public property below reads and writes straight through to the model. A setter
        /// raises PropertyChanged and marks the object dirty only when the value actually differs,
        /// so assigning the same value leaves a clean object clean.
        /// </summary>
        public int CreatedByUserId
        {
            get
            {
                return this._modelBase.CreatedByUserId;
            }
            set
            {
                if (this._modelBase.CreatedByUserId != value)
                {
                    this._modelBase.CreatedByUserId = value;
                    this.NotifyPropertyChanged("CreatedByUserId");
                }
            }
        }

        public DateTime? DateCreatedUTC
        {
            get
            {
                return this._modelBase.DateCreatedUTC;
            }
            set
            {
                if (this._modelBase.DateCreatedUTC != value)
                {
                    this._modelBase.DateCreatedUTC = value;
                    this.NotifyPropertyChanged("DateCreatedUTC");
                }
            }
        }

        public DateTime? DateModifiedUTC
        {
            get
            {
                return this._modelBase.DateModifiedUTC;
            }
            set
            {
                if (this._modelBase.DateModifiedUTC != value)
                {
                    this._modelBase.DateModifiedUTC = value;
                    this.NotifyPropertyChanged("DateModifiedUTC");
                }
            }
        }

        public int Id
        {
            get
            {
                return this._modelBase.Id;
            }
            set
            {
                if (this._modelBase.Id != value)
                {
                    this._modelBase.Id = value;
                    this.NotifyPropertyChanged("Id");
                }
            }
        }

        public int ModifiedByUserId
        {
            get
            {
                return this._modelBase.ModifiedByUserId;
            }
            set
            {
                if (this._modelBase.ModifiedByUserId != value)
                {
                    this._modelBase.ModifiedByUserId = value;
                    this.NotifyPropertyChanged("ModifiedByUserId");
                }
            }
        }

        internal T ModelBase
        {
            get { return this._modelBase; }
            set { this._modelBase = value; }
        }

        internal Type ModelType
        {
            get
            {
                return typeof(T);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler RecordBeforeSave;

        public event EventHandler RecordSaved;

        /// <summary>
        /// A model whose Id is 0 or below was never stored, so only the local model is reset. In
        /// either case the wrapper then holds a fresh blank model, and the dirty flag stays as it
        /// was.
        /// </summary>
        public virtual void Delete()
        {
            if (this._modelBase.Id > 0)
            {
                this._repository.Delete(this._modelBase);
            }
            this._modelBase = new T();
        }

        /// <summary>
        /// Runs the synchronous method on a thread-pool thread, and its exceptions surface when the
        /// returned task is awaited. The other Async methods follow the same pattern.
        /// </summary>
        public virtual Task DeleteAsync()
        {
            return Task.Run(() =>
            {
                this.Delete();
            });
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Equality rests on Id alone, so two wrappers with the same Id are equal whatever their
        /// other values. GetHashCode returns that Id to stay consistent with it.
        /// </summary>
        public bool Equals(BusinessObjectBase<T> other)
        {
            return other != null && this.Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }
            var b = obj as BusinessObjectBase<T>;
            return b != null && this.Equals(b);
        }

        public override int GetHashCode()
        {
            return this.Id;
        }

        public virtual void LoadById(int id)
        {
            // A missing record raises RecordNotFoundException with the id as its message. A found
            // record becomes the clean current state.
            this._modelBase = this._repository.Get(id);
            if (this._modelBase == null)
            {
                throw new RecordNotFoundException(id.ToString());
            }
            this._isDirty = false;
        }

        public virtual Task LoadByIdAsync(int id)
        {
            return Task.Run(() =>
            {
                this.LoadById(id);
            });
        }

        public virtual void Save()
        {
            // A clean object skips the whole save, including the before-save event.
            if (!this._isDirty) return;

            // handle before record save event
            this.NotifyRecordBeforeSave();

            // The check follows the before-save event so handlers can fill in values first. This
            // exception is thrown outside the try block, so it reaches the caller unwrapped.
            if (!this.IsValid)
            {
                throw new RecordValidationException(RecordValidationException.DefaultMessage);
            }
            try
            {
                // An Id of 0 selects an insert; any other Id, including a negative one, selects an
                // update.
                if (this._modelBase.Id == 0)
                {
                    this._repository.Create(this._modelBase);
                }
                else
                {
                    this._repository.Update(this._modelBase);
                }
                // The reload reads the model's Id after Create, so it fetches the new record only
                // if Create set that Id on the model. It also picks up any values the store filled
                // in.
                this._modelBase = this._repository.Get(this._modelBase.Id);
                this.NotifyRecordSaved();
                // The flag is cleared only after the RecordSaved handlers run, so a property
                // change made inside a handler is not kept as pending.
                this._isDirty = false;
            }
            catch (Exception ex)
            {
                // Failures in the repository calls, the reload or the RecordSaved handlers are
                // wrapped here, with the original kept as InnerException.
                throw new Exception("One or more errors encountered during save.", ex);
            }
        }

        public virtual Task SaveAsync()
        {
            return Task.Run(() =>
            {
                this.Save();
            });
        }

        /// <summary>
        /// Swaps the model without touching the dirty flag. The collection uses this to wrap each
        /// loaded record.
        /// </summary>
        internal virtual void ApplyModel(T model)
        {
            this._modelBase = model;
        }

        /// <summary>
        /// Only the disposing path drops the model and disposes the repository. The flag keeps a
        /// second call from disposing the repository twice.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    this._modelBase = null;
                    if (this._repository != null)
                    {
                        this._repository.Dispose();
                        this._repository = null;
                    }
                }
                this._disposed = true;
            }
        }

        /// <summary>
        /// Any property notification marks the object dirty. The handler is copied to a local so
        /// that an unsubscribe on another thread between the check and the call cannot make it
        /// null.
        /// </summary>
        protected virtual void NotifyPropertyChanged(string name)
        {
            this._isDirty = true;
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        protected void NotifyRecordBeforeSave()
        {
            var eventHandler = RecordBeforeSave;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        protected void NotifyRecordSaved()
        {
            var eventHandler = RecordSaved;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Decides whether Save does any work. Property changes set it, and loading or a completed
        /// save clears it.
        /// </summary>
        protected bool _isDirty;
        protected T _modelBase;
        protected IDataRepository<T> _repository;
        private bool _disposed = false;
    }
}
