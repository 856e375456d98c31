using System;

namespace Klasses
{
    /// <summary>
    /// Encodes bytes as Base64 text (standard alphabet, with padding).
    /// </summary>
    public class Base64Encoder
    {
        private byte[] _source;

        /// <summary>
        /// Initializes an encoder for the specified bytes.
        /// </summary>
        /// <param name="source">The bytes to encode.</param>
        public Base64Encoder(byte[] source)
        {
            _source = source;
        }

        /// <summary>
        /// Gets the Base64 text of the bytes.
        /// </summary>
        public char[] GetEncoded()
        {
            return Convert.ToBase64String(_source).ToCharArray();
        }
    }
}
