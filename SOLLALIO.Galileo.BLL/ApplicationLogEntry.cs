/*
 * Wraps an Entity.ApplicationLogEntry, held in the base class's _modelBase, as a business object
 * bound to an ApplicationLogEntryDataRepository. The parameterless constructor builds that
 * repository from ApplicationDataContextFactoryProvider.GetFactory(), which lazily creates a
 * default factory unless SetContext supplied another. Each property reads and writes the entity
 * field directly and calls NotifyPropertyChanged only when the value really changes. Before a
 * save, the entity goes through ModelBaseAuditHelper; ApplyModel lets assembly code swap in a
 * loaded entity and mark the object clean.
 */
namespace SOLLALIO.Galileo.BLL
{
    #region Namespace
    using System;
    using System.Collections.Generic;

    using Framework.Data;
    using Framework.Validation;

    using Data;
    #endregion

    /// <summary>
    /// BLL Class for ApplicationLogEntry
    /// </summary>
    public class ApplicationLogEntry : BusinessObjectBase<Entity.ApplicationLogEntry>
    {
        #region Fields

        /// <summary>
        /// The same repository instance is also handed to the base constructor; this typed copy
        /// keeps the ApplicationLogEntryDataRepository type.
        /// </summary>
        private ApplicationLogEntryDataRepository _dataRepository;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationLogEntry"/> class.
        /// </summary>
        public ApplicationLogEntry()
            : this(new ApplicationLogEntryDataRepository(ApplicationDataContextFactoryProvider.GetFactory()))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationLogEntry"/> class.
        /// </summary>
        /// <param name="repository">IDataRepository</param>
        public ApplicationLogEntry(ApplicationLogEntryDataRepository repository)
            : base(new Entity.ApplicationLogEntry(), repository)
        {
            // The base constructor has already received the repository by the time this check
            // runs, so a null argument is rejected only after base construction.
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }

            this._dataRepository = repository;
        }

        #endregion

        #region Public Properties

        public int EventId
        {
            get
            {
                return this._modelBase.EventId;
            }

            set
            {
                // Comparing first means setting EventId to 5 when it is already 5 makes no
                // assignment and raises no notification.
                if (this._modelBase.EventId != value)
                {
                    this._modelBase.EventId = value;
                    // The string passed must match the property name exactly, since it is the only
                    // link between the notification and this property.
                    this.NotifyPropertyChanged("EventId");
                }
            }
        }

        public string Exception
        {
            get
            {
                return this._modelBase.Exception;
            }

            set
            {
                // String != compares contents ordinally, so null and an empty string count as
                // different and trigger a notification.
                if (this._modelBase.Exception != value)
                {
                    this._modelBase.Exception = value;
                    this.NotifyPropertyChanged("Exception");
                }
            }
        }

        public int Level
        {
            get
            {
                return this._modelBase.Level;
            }

            set
            {
                if (this._modelBase.Level != value)
                {
                    this._modelBase.Level = value;
                    this.NotifyPropertyChanged("Level");
                }
            }
        }

        public string Message
        {
            get
            {
                return this._modelBase.Message;
            }

            set
            {
                if (this._modelBase.Message != value)
                {
                    this._modelBase.Message = value;
                    this.NotifyPropertyChanged("Message");
                }
            }
        }

        public string SessionDetails
        {
            get
            {
                return this._modelBase.SessionDetails;
            }

            set
            {
                if (this._modelBase.SessionDetails != value)
                {
                    this._modelBase.SessionDetails = value;
                    this.NotifyPropertyChanged("SessionDetails");
                }
            }
        }

        public string Source
        {
            get
            {
                return this._modelBase.Source;
            }

            set
            {
                if (this._modelBase.Source != value)
                {
                    this._modelBase.Source = value;
                    this.NotifyPropertyChanged("Source");
                }
            }
        }

        public DateTime Timestamp
        {
            get
            {
                return this._modelBase.Timestamp;
            }

            set
            {
                // DateTime equality compares ticks only, so changing just the Kind of an otherwise
                // equal timestamp is treated as no change.
                if (this._modelBase.Timestamp != value)
                {
                    this._modelBase.Timestamp = value;
                    this.NotifyPropertyChanged("Timestamp");
                }
            }
        }


        /// <summary>
        /// Exposes the underlying entity to code in this assembly without adding a public setter.
        /// </summary>
        internal Entity.ApplicationLogEntry ModelBase
        {
            get
            {
                return this._modelBase;
            }
        }
        #endregion

        #region Public Methods and Operators


        /// <summary>
        /// Hook up to the record before save event
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">EventArgs</param>
        protected override void RecordBeforeSaveHandler(object sender, EventArgs e)
        {
            // Runs on the entity itself rather than this wrapper, so anything the helper sets
            // lands directly in the data that gets saved.
            Utility.ModelBaseAuditHelper.HandleModelBaseBeforeSave(this._modelBase);
        }
        
        /// <summary>
        /// Hook up to the record saved event
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">EventArgs</param>
        protected override void RecordSavedHandler(object sender, EventArgs e)
        {        

        }

        /// <summary>
        /// Retrieves any rule Violations for this object
        /// </summary>
        /// <returns>A collection of rule violations or a reference to the empty collection</returns>
        public override IEnumerable<RuleViolation> GetRuleViolations()
        {
            // An empty iterator, so this object never reports a rule violation, whatever its
            // property values.
            yield break;
        }

        internal void ApplyModel(Entity.ApplicationLogEntry model)
        {
            // Replacing the entity wholesale raises no property notifications, and resetting
            // _isDirty afterwards leaves the object marked unchanged after a load.
            this._modelBase = model;
            this._isDirty = false;
        }
        #endregion
    }
}
