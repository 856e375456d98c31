namespace Klasses
{
	/// <summary>
	/// The form of tab-delimited files varies.  This type encapsulates
	/// options regarding both how tab-delimited files are read and written.
	/// </summary>
	public class TabDelimitedFileOptions
	{
		/// <summary>
		/// When true, fields holding a double quote or a comma are wrapped in double quotes, and
		/// embedded double quotes are doubled.
		/// </summary>
		private bool _mimicExcel;
		public bool MimicExcel
		{
			get { return _mimicExcel; }
			set { _mimicExcel = value; }
		}
	}
}
