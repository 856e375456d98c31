namespace Klasses
{
	/// <summary>
	/// Provides an interface for a generic object that has keys
	/// and values.
	/// </summary>
	public class KeysAndValues
	{
		/// <summary>
		/// Both arrays are held as given, not copied. Keeping them index-aligned is up to the
		/// caller.
		/// </summary>
		private object[] _keys;
		public object[] GetKeys()
		{
			return _keys;
		}

		public void SetKeys(object[] keys)
		{
			_keys = keys;
		}

		private object[] _values;
		public object[] GetValues()
		{
			return _values;
		}

		public void SetValues(object[] values)
		{
			_values = values;
		}

		/// <summary>
		/// Callers are expected to pass arrays of equal length, with keys[i] matching values[i].
		/// </summary>
		public KeysAndValues(object[] keys, object[] values)
		{
			_keys = keys;
			_values = values;
		}
	}
}
