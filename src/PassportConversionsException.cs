using System;
using System.Runtime.Serialization;
using System.Data;

namespace Klasses
{
    /// <summary>
    /// The exception that is thrown when an error occurs converting a 
    /// <see cref="DataColumn"/>'s data from a typed DataSet to a class.
    /// </summary>
    [Serializable]
    public class PassportConversionsException : Exception
    {
        /// <overloads>Initializes a new instance of the 
        /// <see cref="PassportConversionsException"/> class.</overloads>
        /// <summary>
        /// Initializes a new instance of the <see cref="PassportConversionsException"/> 
        /// with a specified error message.
        /// </summary>		
        /// <param name="message">A message that describes the error.</param>
        public PassportConversionsException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PassportConversionsException"/> class.
        /// </summary>
        public PassportConversionsException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PassportConversionsException"/>
        /// with a specified error message and a reference to the inner exception that is
        /// the cause of this exception.
        /// </summary>
        /// <param name="message">The message that described the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.
        /// If the <c>innerException</c> parameter is not a null reference, the current exception 
        /// is raised in a catch block that handles the inner exception.</param>
        public PassportConversionsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PassportConversionsException"/> class
        /// with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized
        /// object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual
        /// information about the source or destination.</param>
        protected PassportConversionsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
