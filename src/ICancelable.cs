namespace Klasses
{
    /// <summary>
    /// Represents an object whose work can be canceled, such as a WaitBox whose Cancel button
    /// was clicked.
    /// </summary>
    public interface ICancelable
    {
        /// <summary>
        /// Gets whether or not the work has been canceled.
        /// </summary>
        bool Canceled
        {
            get;
        }
    }
}
