/*
 * Describes one application log record stored through ModelBase: event id, severity level,
 * message, source, session details, exception text and timestamp. Every property passes straight
 * through to its private field, so, unlike the security entities, setting a value makes no
 * change-notification call. Validation attributes bound the lengths, and the named Index
 * attributes give EventId, Level, Source and Timestamp each a separate non-unique database index.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SOLLALIO.Framework.Data;

namespace SOLLALIO.Galileo.Entity
{
    public class ApplicationLogEntry : ModelBase
    {
        private int _eventId;
        private string _exception;
        private int _level;
        private string _message;
        private string _sessionDetails;
        private string _source;
        private DateTime _timestamp;

        #region "Ctor"

        public ApplicationLogEntry()
        {
        }

        #endregion

        #region "Properties"

        /// <summary>
        /// Range starts at zero, so a negative event id fails validation even though the int itself
        /// accepts it.
        /// </summary>
        [Range(0, Int32.MaxValue, ErrorMessage = "The EventId is outside the range of acceptable values.")]
        [Index("IX_ApplicationLogEntry_EventId", 1, IsUnique = false)]
        public int EventId
        {
            get { return (_eventId); }
            set { _eventId = value; }
        }

        /// <summary>
        /// MaxLength limits validation to 2000 characters; the setter does not trim, so longer
        /// exception text fails validation rather than being cut.
        /// </summary>
        [MaxLength(2000, ErrorMessage = "Exception must be less than 2000 characters in length.")]
        public string Exception
        {
            get { return (_exception); }
            set { _exception = value; }
        }

        /// <summary>
        /// Level has no range or enum limit; any int is accepted.
        /// </summary>
        [Index("IX_ApplicationLogEntry_Level", 1, IsUnique = false)]
        public int Level
        {
            get { return (_level); }
            set { _level = value; }
        }

        [Required(ErrorMessage = "Message is a required field.")]
        [MaxLength(255, ErrorMessage = "Message must be less than 255 characters in length.")]
        public string Message
        {
            get { return (_message); }
            set { _message = value; }
        }

        [MaxLength(255, ErrorMessage = "SessionDetails must be less than 255 characters in length.")]
        public string SessionDetails
        {
            get { return (_sessionDetails); }
            set { _sessionDetails = value; }
        }
        
        [Required(ErrorMessage = "Source is a required field.")]
        [MaxLength(128, ErrorMessage = "Source must be less than 128 characters in length.")]
        [Index("IX_ApplicationLogEntry_Source", 1, IsUnique = false)]
        public string Source
        {
            get { return (_source); }
            set { _source = value; }
        }

        /// <summary>
        /// Required does not fail for a DateTime, which is never null; an unset Timestamp holds
        /// DateTime.MinValue.
        /// </summary>
        [Required(ErrorMessage = "Timestamp is a required field.")]
        [Index("IX_ApplicationLogEntry_Timestamp", 1, IsUnique = false)]
        public DateTime Timestamp
        {
            get { return (_timestamp); }
            set { _timestamp = value; }
        }

        #endregion
    }
}
