using System;
using System.Net.Sockets;
using System.Text;

namespace Klasses
{
    /// <summary>
    /// Provides utility functions for networking.
    /// </summary>
    public static class SocketRoutines
    {
        /// <summary>
        /// Sends a line (by supplying a newline to the string) to a socket.
        /// </summary>
        /// <param name="socket">The socket to send the data over.</param>
        /// <param name="text">The text data to send.</param>
        /// <returns>The number of bytes sent over the socket connection.</returns>
        public static int SendLine(Socket socket, String text)
        {
            if (text == null)
            {
                throw(new ArgumentNullException("text"));
            }

            if (socket == null)
            {
                throw(new ArgumentNullException("socket"));
            }

            // CRLF is appended and the text is encoded as ASCII, so characters outside ASCII are
            // sent as '?'. Send may return fewer bytes than requested.
            return socket.Send(Encoding.ASCII.GetBytes(text + "\r\n"));
        }
    }
}
