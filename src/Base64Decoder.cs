using System;

namespace Klasses
{
    /// <summary>
    /// Decodes Base64 text (standard alphabet, with padding) back into bytes.
    /// </summary>
    public class Base64Decoder
    {
        private char[] _source;

        /// <summary>
        /// Initializes a decoder for the specified Base64 text.
        /// </summary>
        /// <param name="source">The Base64 text to decode.</param>
        public Base64Decoder(char[] source)
        {
            _source = source;
        }

        /// <summary>
        /// Gets the bytes that the Base64 text holds.
        /// </summary>
        public byte[] GetDecoded()
        {
            return Convert.FromBase64CharArray(_source, 0, _source.Length);
        }
    }
}
