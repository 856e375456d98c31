using System;

namespace Klasses
{
	/// <summary>
	/// Manages some general routines related to exceptions.
	/// </summary>
	public static class ExceptionRoutines
	{
		/// <summary>
		/// Builds an exception message from the current exception and all its inner
		/// exceptions.
		/// </summary>
		public static string GetEntireExceptionMessage(Exception exception)
		{
			// Each message is followed by a blank line, so even a single exception ends with two
			// newlines. A null exception gives an empty string.
			string exMsg = string.Empty;

			while (exception != null)
			{
				exMsg += exception.Message + Environment.NewLine +
					Environment.NewLine;

				// The while loop provides a method to format the following
				// logic for any level of nested exceptions.
				exception = exception.InnerException;
			}

			return exMsg;
		}
	}
}
