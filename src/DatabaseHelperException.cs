using System;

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
    }
}
