/*
 * Handles one accepted socket on the server side: WaitForData starts an asynchronous receive. Each
 * completion splits the incoming ASCII text into newline-ended statements and raises DataReceived
 * for each, with the listener as sender. It then starts the next receive, and partial lines wait
 * in _requests between receives. Reading stops when the peer closes, a socket error occurs, or a
 * handler clears KeepReading.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;

namespace Klasses
{
	public class TcpConnection
	{
		/// <summary>
		/// Size of one receive; longer messages arrive over several callbacks.
		/// </summary>
		private const int BUFFER_LEN = 2048;
		private string _requests = "";
		private TcpListener _listener;
		private bool _authenticated = false;

		public event EventHandler<TcpListenerLogEventArgs> WroteToLog;
		public event EventHandler<TcpListenerDataReceivedEventArgs> DataReceived;

		public Socket Socket
		{
			get { return _socket; }
		}

		public int Id
		{
			get { return _id; }
		}

		private string _authenticationCode = "";
		public string AuthenticationCode
		{
			get 
			{
				return this._authenticationCode;
			}
			set
			{
				_authenticationCode = value;
			}
		}

		public bool Authenticated
		{
			get 
			{
				return this._authenticated;
			}
			set
			{
				_authenticated = value;
			}
		}

        private Socket _socket;
        private byte[] _buffer;
        private int _id;

		public TcpConnection(TcpListener listener, Socket socket, int id)
		{
			_listener = listener;
            this._socket = socket;
            _buffer = new byte[BUFFER_LEN];
            this._id = id;
		}

		public void WaitForData()
		{
			AsyncCallback onDataReceivedCallback = new AsyncCallback(onDataReceived);
			// Only one receive is pending at a time; the next one is started from the callback.
			this._socket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, onDataReceivedCallback, null);
		}

		private void onDataReceived(IAsyncResult syncResult)
		{
			bool keepReading = true;

			try
			{
				int bufferLen = this._socket.EndReceive(syncResult);
				if (bufferLen == 0)
				{
					// The client closed its end, so reading ends here and this end is closed too.
					_listener.OnClientDisconnected(this._socket);
					this._socket.Close();
					return;
				}
				// The bytes are appended to text left over from earlier receives, so a statement
				// split across packets is joined before parsing.
				this._requests += System.Text.ASCIIEncoding.ASCII.GetString(this._buffer, 0, bufferLen);
				int pos = this._requests.IndexOf('\n');
				while (pos >= 0 && keepReading != false)
				{
					// Text before the newline becomes the statement and is removed together with
					// its newline; a '\r' from CRLF endings stays in the statement. Example:
					// "A\nB" yields "A" and leaves "B" waiting for its newline.
					string copiedText = this._requests.Substring(0, pos);
					this._requests = this._requests.Remove(0, pos + 1);
					pos = this._requests.IndexOf('\n');

					if (this.DataReceived != null)
					{
						TcpListenerDataReceivedEventArgs eventArgs = new TcpListenerDataReceivedEventArgs(this, new TcpStatementParser(copiedText), true);
						this.DataReceived(this._listener, eventArgs);
						// A handler can set KeepReading to false to stop both this loop and
						// further receives; complete lines not yet handled stay in _requests.
						keepReading = eventArgs.KeepReading;
					}
				}
			}
			catch (InvalidOperationException)
			{
				// Reading stops here without closing the socket.
				keepReading = false;
			}
			catch (SocketException)
			{
				keepReading = false;
				this._socket.Close();
			}

			if (keepReading == true)
			{
				WaitForData();
			}
		}

		public void WriteToLog(string logText)
		{
			if (this.WroteToLog != null)
			{
                this.WroteToLog(this, new TcpListenerLogEventArgs(logText));
			}
		}
	}
}
