/*
 * Defines three serializable exception types, each with the usual four constructors, including the
 * one that restores state from SerializationInfo. BusinessObjectBase throws
 * RecordNotFoundException from LoadById with the missing id as the message. It throws
 * RecordValidationException from Save with DefaultMessage when any Error-level rule is broken.
 */
using System;
using System.Runtime.Serialization;

namespace SOLLALIO.Framework
{
    [Serializable]
    public class RecordNotFoundException : Exception
    {
        public RecordNotFoundException()
        {

        }

        public RecordNotFoundException(string message)
            : base(message)
        {

        }

        public RecordNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        public RecordNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }

    [Serializable]
    public class RecordValidationException : Exception
    {
        public RecordValidationException()
        {

        }

        public RecordValidationException(string message)
            : base(message)
        {

        }

        public RecordValidationException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        public RecordValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }

        /// <summary>
        /// Save passes this text when validation fails. The violations themselves come from
        /// GetRuleViolations on the object that failed.
        /// </summary>
        public static string DefaultMessage
        {
            get
            {
                return "One or more validation errors encountered. See the Rule Violations for more information.";
            }
        }
    }

    [Serializable]
    public class SecurityException : Exception
    {
        public SecurityException()
        {

        }

        public SecurityException(string message)
            : base(message)
        {

        }

        public SecurityException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        public SecurityException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }

    }
}
