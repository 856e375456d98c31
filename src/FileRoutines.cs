using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Klasses
{
	/// <summary>
	/// Provides an encapsulation of various file routines.
	/// </summary>
	public static class FileRoutines
	{
		/// <summary>
		/// Parses a fully qualified file name and returns the path portion of the
		/// name.
		/// </summary>
		/// <param name="fileName">A fully qualified file name</param>
		/// <param name="trailingSlash">True if a trailing slash should be provided at
		/// the end of the path name; otherwise false.</param>
		/// <returns>Returns the fully qualified path portion of the file
		/// name.  Returns String.Empty if there is no path.</returns>
		public static string GetFilePath(string fileName, bool trailingSlash)
		{
			//
			// Validate parameters and preconditions
			//
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}

			//
			// Parse the path name
			//
			string pathName = String.Empty;
			// Both forward and back slashes count as separators, so "a/b\c.txt" gives "a/b\" with
			// a trailing slash.
			int slashIdx = fileName.LastIndexOfAny("/\\".ToCharArray());
			if (slashIdx >= 0)
			{
				if (trailingSlash)
				{
					pathName = fileName.Substring(0, slashIdx + 1);
				}
				else
				{
					// "C:\x.txt" gives "C:" here, and "C:\" when a trailing slash is asked for.
					pathName = fileName.Substring(0, slashIdx);
				}
			}

			//
			// Return results.
			//
			return pathName;
		}

		/// <summary>
		/// Parses a fully qualified file name and returns the path portion of the
		/// name, including a trailing slash.
		/// </summary>
		/// <param name="fileName">A fully qualified file name</param>
		/// <returns>Returns the fully qualified path portion of the file
		/// name including the trailing slash.  Returns String.Empty if
		/// there is no path.</returns>
		public static string GetFilePath(string fileName)
		{
			return FileRoutines.GetFilePath(fileName, true);
		}

		/// <summary>
		/// Obtains a filename suitable for use as a temporary file.
		/// </summary>
		public static string GetTempFileName(string baseName, string extension)
		{
			//
			// Obtain the temp path.
			//
			string temp = FileRoutines.EnsureTrailingSlash(
				System.IO.Path.GetTempPath(), '\\', true);

			//
			// Sanitize the extension, if possible.
			//
			if (extension == null)
			{
				extension = String.Empty;
			}
			else if (extension.Length > 0 && extension[0] != '.')
			{
				// "txt" becomes ".txt". An empty extension is left unchanged, so no dot is added.
				extension = "." + extension;
			}

			//
			// Make sure the base name does not already exist.
			//
			string newTempPath = baseName;
			int ctr = 1;
			// Candidates are tried in the order base, base(1), base(2), and so on until a name is
			// free. The file is not created, so another process may take the name before it is
			// used.
			while (File.Exists(temp + newTempPath + extension))
			{
				// InvariantCulture keeps the counter free of culture-specific digits or
				// separators.
				newTempPath = baseName + "(" + ctr.ToString(
					CultureInfo.InvariantCulture) + ")";
				ctr++;
			}

			//
			// Return results.
			//
			return temp + newTempPath + extension;
		}

		/// <summary>
		/// Parses a fully qualified file name and returns the file portion of the
		/// name.
		/// </summary>
		/// <param name="fullFileName">A fully qualified file name</param>
		/// <returns>Returns the file portion of the file
		/// name.  Returns String.Empty if there is no file portion.</returns>
		[Obsolete("The recommended alternative is System.IO.Path.GetFileName")]
		public static string GetFileName(string fullFileName)
		{
			//
			// Validate preconditions
			//
			if (fullFileName == null)
			{
				throw new ArgumentNullException("fullFileName");
			}

			//
			// Parse the file name.
			//
			string fileNameOnly = String.Empty;
			char[] slashOptions = "/\\".ToCharArray();
			int slashIdx = fullFileName.LastIndexOfAny(slashOptions);
			if (slashIdx >= 0)
			{
				// A name that ends in a slash, such as "dir\", gives an empty string.
				if (fullFileName.Length > slashIdx + 1)
				{
					fileNameOnly = fullFileName.Substring(slashIdx + 1);
				}
			}
			else
			{
				fileNameOnly = fullFileName;
			}

			//
			// Return results.
			//
			return fileNameOnly;
		}

		/// <summary>
		/// Retrieves the file name portion of the specified file name.
		/// </summary>
		/// <param name="fileName">A fully qualified file name</param>
		/// <returns>Returns the file base name portion of the file
		/// name.  Returns String.Empty if there is no valid file name.</returns>
		[Obsolete("The recommended alternative is System.IO.Path.GetFileNameWithoutExtension")]
		public static string GetFileBaseName(string fileName)
		{
			//
			// Get the file portion of the name.
			//
			string fileNameOnly = GetFileName(fileName);

			//
			// Determine the extension.
			//
			int extensionIdx = fileNameOnly.LastIndexOf(".");
			// Only the last dot counts, so "a.tar.gz" gives "a.tar".
			if (extensionIdx >= 0)
			{
				//
				// Remove the extension portion of the file.
				//
				fileNameOnly = fileNameOnly.Substring(0, extensionIdx);
			}

			//
			// Return results.
			//
			return fileNameOnly;
		}

		/// <summary>
		/// Retrieves the extension portion of the specified file name.
		/// </summary>
		/// <param name="fileName">A fully qualified or relative file name</param>
		/// <returns>Returns the extension of the specified file name,
		/// including the period.  Returns string.Empty if there is no
		/// extension.</returns>
		[Obsolete("The recommended alternative is System.IO.Path.GetExtension")]
		public static string GetFileExtension(string fileName)
		{
			//
			// Validate preconditions.
			//
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}

			//
			// Parse the file name.
			//
			string extension = String.Empty;
			// Only a dot after the last slash counts, so a dot in a directory name with none in
			// the file name gives no extension.
			int extensionIdx = fileName.LastIndexOf(".");
			if (extensionIdx > fileName.LastIndexOfAny("/\\".ToCharArray()))
			{
				extension = fileName.Substring(extensionIdx);
			}

			//
			// Return results.
			//
			return extension;
		}

		/// <summary>
		/// Ensures the presence or absence of a trailing slash on the specified string.
		/// </summary>
		/// <param name="value">A string value that pertains to an IO location.</param>
		/// <param name="slash">The slash character used in the value.</param>
		/// <param name="hasSlash">Indicates whether or not the specified value
		/// is to have a trailing slash.</param>
		/// <returns>The specified value with or without a trailing slash, as
		/// requested.</returns>
		public static string EnsureTrailingSlash(string value, char slash, bool hasSlash)
		{
			//
			// Validate state.
			//
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			// An empty value is returned unchanged, so no lone slash is ever produced.
			if (value.Length > 0)
			{
				if (hasSlash)
				{
					//
					// Validate that there is, in fact, a slash character
					// at the end of the string.
					//
					if (value[value.Length - 1] != slash)
					{
						//
						// Add a slash character to make buffer consistent with expectations.
						//
						value += slash;
					}
				}
				else
				{
					//
					// If there is a trailing slash, remove it.
					//
					if (value[value.Length - 1] == slash)
					{
						//
						// Remove the last character.
						//
						value = value.Remove(value.Length - 1, 1);
					}
				}
			}

			//
			// Return results.
			//
			return value;
		}

		/// <summary>
		/// Determines an available filename when given a proposed filename.
		/// </summary>
		/// <param name="fileName">A proposed filename.</param>
		/// <param name="delimiter">A proposed delimiter between the base filename and
		/// the sequence number.</param>
		/// <param name="forceNumberOfDigits">The number of digits to use in building the
		/// sequence number.  This argument can be used to force a result of appending
		/// "15" to "foo.txt" with a result of "foo - 15.txt", as an example.  Extra
		/// zeroes will be used to fill the gap resulting from a possible discrepancy
		/// between the number of digits in the sequence number and the specified forced
		/// number of digits.</param>
		/// <returns>A functional file name that will not overwrite any existing file.
		/// </returns>
		public static string SequenceFileName(string fileName, string delimiter, int forceNumberOfDigits)
		{
			string path = Path.GetDirectoryName(fileName);
			// GetDirectoryName returns empty for a bare name, and then no separator is added. For
			// a root path it returns null, which gives just "\".
			path = (path != null && path.Length == 0) ? string.Empty : path + "\\";
			string baseFN = Path.GetFileNameWithoutExtension(fileName);
			string ext = Path.GetExtension(fileName);

			string resultFN = baseFN;
			string formatString = "{0}";
			// With 3 digits the format is "{0:000}", so the sequence number 15 becomes "015".
			// Values of 0 or 1 mean no padding.
			if (forceNumberOfDigits > 1)
			{
				formatString = "{0:" + new string('0', forceNumberOfDigits) + "}";
			}
			// The unnumbered name is tried first; numbering starts at 1 only when that name is
			// taken.
			int fileSeq = 0;
			while (File.Exists(path + resultFN + ext))
			{
				fileSeq++;
				resultFN = baseFN + delimiter + string.Format(
					formatString, fileSeq);
			}

			return path + resultFN + ext;
		}

		public static bool DeleteFile(string fn)
		{
			bool deleted = false;
			if (File.Exists(fn))
			{
				File.Delete(fn);
				// The result reports whether the file is gone after the delete. A missing file
				// gives false, and errors from File.Delete propagate.
				deleted = !File.Exists(fn);
			}
			return deleted;
		}

		public static bool RenameFile(string originalFileName,
			string newFileName)
		{
			bool renamed = false;
			// The move is attempted only when the source exists and the target does not, so an
			// existing file is never overwritten.
			if (File.Exists(originalFileName) && !File.Exists(newFileName))
			{
				File.Move(originalFileName, newFileName);
				renamed = !File.Exists(originalFileName) &&
					File.Exists(newFileName);
			}
			return renamed;
		}

		/// <summary>
		/// Rotates archives: name{d}{maxArchives} is deleted, each name{d}{i} moves to
		/// name{d}{i+1}, and the original becomes name{d}1.
		/// </summary>
		public static void ArchiveFile(string fileName,
			string archiveDirectory, int maxArchives, string delimiter)
		{
			//
			// Sanitize arguments.
			//
			if (string.IsNullOrEmpty(archiveDirectory))
			{
				// With no archive directory given, archives are placed beside the original file.
				archiveDirectory = FileRoutines.EnsureTrailingSlash(
					Path.GetDirectoryName(fileName), '\\', true);
			}
			else
			{
				archiveDirectory = FileRoutines.EnsureTrailingSlash(
					archiveDirectory, '\\', true);
			}

			string fn = archiveDirectory +
				Path.GetFileNameWithoutExtension(fileName);
			string extension = Path.GetExtension(fileName);

			//
			// Process the files in reverse order so that we can
			// use the current file as destination for the next file.
			//
			string destination = string.Empty;
			// Counting down frees each slot before the next lower file moves into it. With
			// maxArchives 3: 3 is deleted, 2 moves to 3, and 1 moves to 2.
			for (int i = maxArchives; i >= 1; i--)
			{
				string from = fn + delimiter + i + extension;
				//
				// No need to do anything when a from file does not exist.
				//
				if (File.Exists(from))
				{
					//
					// If we are on the highest level file, then the destination
					// is non-existent.  In that case we simply delete
					// the from file.  Otherwise, the destination is a collapsing
					// roll up of renaming.
					//
					if (destination.Length == 0)
					{
						//
						// Get rid of the from file.
						//
						File.Delete(from);
					}
					else
					{
						//
						// Rename the from file to the new destination.
						//
						File.Move(from, destination);
					}
				}

				// The new destination should be the from file.
				destination = from;
			}

			//
			// Rename the original to be the base archive.
			//
			File.Move(fileName, destination);
		}

		/// <summary>
		/// Counts the lines in a text file.
		/// </summary>
		public static int CountLines(string fn)
		{
			// A final line without a newline is still counted, and an empty file gives 0.
			int lines = 0;

			//
			// Open the file as a text file.
			//
			using (StreamReader reader = new StreamReader(fn))
			{
				//
				// Iterate the lines.
				//
				while (reader.ReadLine() != null)
				{
					lines++;
				}
			}

			//
			// Return results.
			//
			return lines;
		}

		/// <summary>
		/// Builds a string appropriately reflecting a human-readable file size
		/// given a file size in bytes.
		/// </summary>
		/// <param name="size">File size in bytes</param>
		/// <returns>File size appropriately indicating a size indicator in a
		/// human-readable, easily understood fashion.</returns>
		public static string FormatFileSize(long size)
		{
			string tempSize = "";
			// The thresholds are 1024, 1024^2 and 1024^3, using binary units. For example, 1536
			// gives "1.50K" and 1048576 gives "1.00M".
			if (size < 1024)
			{
				// Below 1 KB the raw byte count is shown with no unit suffix.
				tempSize = size.ToString(CultureInfo.CurrentCulture);
			}
			else if (size < 1048576)
			{
				tempSize = string.Format(CultureInfo.CurrentCulture, "{0:F2}K", size * 1.0 / 1024.0);
			}
			else if (size < 1073741824)
			{
				tempSize = string.Format(CultureInfo.CurrentCulture, "{0:F2}M",
					size * 1.0 / (1024.0 * 1024.0));
			}
			else
			{
				tempSize = string.Format(CultureInfo.CurrentCulture, "{0:F2}G",
					size * 1.0 / (1024.0 * 1024.0 * 1024.0));
			}
			return tempSize;
		}
	}
}
