using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SOLLALIO.Framework.Data
{
    /// <summary>
    /// Used to represent the baseline attributes and behaviors of all business/data model entities in the enterprise system.
    /// </summary>
    public class ModelBase : IModel, INotifyPropertyChanged, IEquatable<ModelBase>
    {
        #region Fields

        /// <summary>
        /// The user account identifier creating the record.
        /// </summary>
        protected int _createdByUserId;

        /// <summary>
        /// The datetime in UTC of when the record was initially created.
        /// </summary>
        protected DateTime? _dateCreatedUTC;

        /// <summary>
        /// The datetime in UTC of when the record was last modified/updated.
        /// </summary>
        protected DateTime? _dateModifiedUTC;

        /// <summary>
        /// The database or storage level identifier for instances of the model.
        /// </summary>
        protected int _id;

        /// <summary>
        /// The user account identifier updating/modifying the record.
        /// </summary>
        protected int _modifiedByUserId;

        #endregion Fields


        #region Properties

        /// <summary>
        /// Get or sets the account which originally created the record.
        /// </summary>
        [Range(0, int.MaxValue, ErrorMessage = "CreatedByUserId value is outside of the expected range.")]
        public int CreatedByUserId
        {
            get
            {
                return _createdByUserId;
            }
            set
            {
                // The event fires only on a real change; assigning the current value raises
                // nothing.
                if (_createdByUserId != value)
                {
                    _createdByUserId = value;
                    NotifyPropertyChanged("CreatedByUserId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the UTC datetime the record was initially created.
        /// </summary>
        public DateTime? DateCreatedUTC
        {
            get
            {
                return _dateCreatedUTC;
            }
            set
            {
                // Nullable comparison treats two nulls as equal, so setting null over null raises
                // no event.
                if (_dateCreatedUTC != value)
                {
                    _dateCreatedUTC = value;
                    NotifyPropertyChanged("DateCreatedUTC");
                }
            }
        }

        /// <summary>
        /// Gets or sets the UTC datetime the record was last updated or modified.
        /// </summary>
        public DateTime? DateModifiedUTC
        {
            get
            {
                return _dateModifiedUTC;
            }
            set
            {
                if (_dateModifiedUTC != value)
                {
                    _dateModifiedUTC = value;
                    NotifyPropertyChanged("DateModifiedUTC");
                }
            }
        }

        /// <summary>
        /// Gets the name for system generated identifer.
        /// <para>Full preformatted name of the entity. This value of this property does not yet exist when a new business object is created, not yet stored on the database.</para>
        /// </summary>
        [Key]
        [Range(0, int.MaxValue, ErrorMessage = "Identifier exceeds expected range.")]
        public virtual int Id
        {
            get
            {
                return _id;
            }
            set
            {
                // Entity Framework sets Id after insert through this setter, so saving a new
                // record raises a change notification for Id.
                if (_id != value)
                {
                    _id = value;
                    NotifyPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// Get or sets the account which modified the record in the system.
        /// </summary>
        [Range(0, int.MaxValue, ErrorMessage = "ModifiedByUserId value is outside of the expected range.")]
        public int ModifiedByUserId
        {
            get
            {
                return _modifiedByUserId;
            }
            set
            {
                if (_modifiedByUserId != value)
                {
                    _modifiedByUserId = value;
                    NotifyPropertyChanged("ModifiedByUserId");
                }
            }
        }

        #endregion Properties


        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events


        #region Constructors

        /// <summary>
        /// Initializes a new <see cref="ModelBase"/> object.
        /// </summary>
        public ModelBase()
        {
        }

        #endregion Constructors


        #region Methods

        /// <summary>
        /// Identity is by Id alone, so two unsaved records that both have Id 0 compare equal.
        /// </summary>
        public bool Equals(ModelBase other)
        {
            return (other != null) && (this.Id == other.Id);
        }

        /// <summary>
        /// A derived instance equals any other ModelBase with the same Id, even of a different
        /// derived type.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (object.ReferenceEquals(this, obj))
                return true;

            ModelBase otherModel = obj as ModelBase;

            if (otherModel == null)
                return false;

            return Equals(otherModel);
        }

        /// <summary>
        /// The hash is the Id, so a record whose Id changes while it is held in a hashed collection
        /// can no longer be found in it.
        /// </summary>
        public override int GetHashCode()
        {
            return Id;
        }

        protected void NotifyPropertyChanged(string name)
        {
            // The handler is copied to a local so a subscriber removed on another thread between
            // the check and the call cannot cause a null invoke.
            PropertyChangedEventHandler propertyChanged = PropertyChanged;

            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion Methods
    }
}
