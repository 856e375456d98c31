using System;
using System.Runtime.Serialization;

namespace Klasses
{
    /// <summary>
    /// Represents errors that occur in a DatabaseHelper.
    /// </summary>
    [Serializable()]
    public class DatabaseHelperException : System.Exception
    {
        /// <summary>
        /// Initializes an instance of the DatabaseHelperException class.
        /// </summary>
        /// <param name="message">
        /// The message displayed for errors.
        /// </param>
        public DatabaseHelperException(string message)
            : base(message)
        {
            // empty body
        }

        /// <summary>
        /// Initializes an instance of the DatabaseHelperException class
        /// </summary>
        public DatabaseHelperException()
            : base()
        {
            // empty body
        }

        /// <summary>
        /// Initializes an instance of the DatabaseHelperException class.
        /// </summary>
        /// <param name="message">
        /// The message displayed for errors.
        /// </param>
        /// <param name="innerException">
        /// The excetpion that we are wrapping
        /// </param>
        public DatabaseHelperException(string message, Exception innerException)
            : base(message, innerException)
        {
            // empty body
        }

        /// <summary>
        /// Required for serializable error objects.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected DatabaseHelperException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // empty body
        }
    }
}
