/*
 * Maps one logged event row with its request context, such as URL, addresses, port and user name,
 * plus level, logger name, message and exception. Only Exception has a backing field, which is
 * used to cut oversized text when it is assigned; every other property is auto-implemented.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SOLLALIO.Galileo.Entity.Entities;

namespace SOLLALIO.Galileo.Entity
{
    public class LogEvent : IEntity
    {
        #region Fields

        private string _exception;

        #endregion Fields

        #region Properties

        public string Application { get; set; }

        public string Callsite { get; set; }

        [Index("IX_LogEvent_Date", 1, IsUnique = false)]
        public DateTime Date { get; set; }

        [MaxLength(4000, ErrorMessage = "Exception must be less than 4000 characters.")]
        public string Exception
        {
            get { return (_exception); }
            // Text longer than 4000 characters keeps only its first 4000. A 4500-character
            // exception is therefore stored as characters 0 to 3999 and passes MaxLength, while
            // null is stored as null.
            set
            {
                if (value != null && value.Length > 4000)
                {
                    _exception = value.Substring(0, 4000);
                }
                else
                {
                    _exception = value;
                }
            }
        }
        public bool Https { get; set; }
        [Key]
        public int Id { get; set; }
        [Required]
        public string Level { get; set; }
        [Required]
        public string Logger { get; set; }
        public string Message { get; set; }
        public string Port { get; set; }
        public string RemoteAddress { get; set; }
        public string ServerAddress { get; set; }
        public string ServerName { get; set; }
        public string Url { get; set; }
        public string Username { get; set; }

        #endregion Properties
    }
}
