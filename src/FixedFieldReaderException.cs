using System;
using System.Runtime.Serialization;

namespace Klasses
{
    /// <summary>
    /// Represents errors that occur while reading from a fixed width field stream.
    /// </summary>
    [Serializable()]
    public class FixedFieldReaderException : System.Exception
    {
        /// <summary>
        /// Initializes an instance of the FixedFieldReaderException class.
        /// </summary>
        /// <param name="message">
        /// The message displayed for errors.
        /// </param>
        public FixedFieldReaderException(string message)
            : base(message)
        {
            // empty body
        }

        /// <summary>
        /// Initializes an instance of the FixedFieldReaderException class
        /// </summary>
        public FixedFieldReaderException()
            : base()
        {
            // empty body
        }

        /// <summary>
        /// Initializes an instance of the FixedFieldReaderException class.
        /// </summary>
        /// <param name="message">
        /// The message displayed for errors.
        /// </param>
        /// <param name="innerException">
        /// The excetpion that we are wrapping
        /// </param>
        public FixedFieldReaderException(string message, Exception innerException)
            : base(message, innerException)
        {
            // empty body
        }

        /// <summary>
        /// Required for serializable error objects.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected FixedFieldReaderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // empty body
        }
    }
}
