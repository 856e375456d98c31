/*
 * A line-based TCP client: Connect opens the socket and wraps its stream in a reader and a writer.
 * Statements are then exchanged one text line at a time through TcpStatementParser. Connect must
 * come before any read or write, because the reader and writer are null until then. Dispose runs
 * Disconnect, and progress messages go out through the WroteToLog event.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace Klasses
{
	public class TcpClientConnection : IDisposable
	{
		public event EventHandler<TcpListenerLogEventArgs> WroteToLog;
		private int _port;
		private NetworkStream _clientSockStream;
		private StreamReader _clientReader;
		private StreamWriter _clientWriter;
		private TcpClient _tcpClient = null;
		
		public string Host
		{
			get { return this._host; }
			set { this._host = value; }
		}

		public int Port
		{
			get { return this._port; }
			set { this._port = value; }
		}

		public TcpClient TcpClient
		{
			get { return _tcpClient; }
		}

		public bool Connected
		{
			get { return (_tcpClient != null && _tcpClient.Connected); }
		}

		/// <summary>
		/// A new timeout applies at once to an open stream and is stored for the next Connect.
		/// </summary>
		public int ReadTimeout
		{
			get { return _readTimeout; }
			set
			{
				_readTimeout = value;

				if (_clientSockStream != null)
				{
					_clientSockStream.ReadTimeout = value;
				}
			}
		}

		private string _host = "";
		/// <summary>
		/// Milliseconds, as NetworkStream.ReadTimeout expects.
		/// </summary>
		private int _readTimeout = 30000;  // 30 seconds

		public TcpClientConnection(string host, int port)
		{
			_host = host;
			_port = port;
		}

		public virtual void Disconnect()
		{
			if (_clientSockStream != null)
			{
				_clientSockStream.Dispose();
				_clientSockStream = null;
			}
			if (_tcpClient != null)
			{
				_tcpClient.Close();
				_tcpClient = null;
			}
			if (_clientReader != null)
			{
				_clientReader.Dispose();
				_clientReader = null;
			}
			if (_clientWriter != null)
			{
				_clientWriter.Dispose();
				_clientWriter = null;
			}
		}

		public virtual void Connect()
		{
			// Calling Disconnect first lets Connect be repeated without leaving the previous
			// socket and streams open.
			this.Disconnect();

			this.WriteToLog("TCP Client connecting to " + _host + ":" + _port + "...");

			this._tcpClient = new TcpClient();
			this._tcpClient.Connect(_host, _port);

			this.WriteToLog("TCP client connected.");

			this._clientSockStream = this._tcpClient.GetStream();
			// Set before any read, so a silent server makes ReadLine throw an IOException after
			// the timeout instead of blocking forever.
			this._clientSockStream.ReadTimeout = this._readTimeout;

			this._clientReader = new StreamReader(this._clientSockStream);
			this._clientWriter = new StreamWriter(this._clientSockStream);
		}

		public TcpStatementParser ReadStatement()
		{
			// Blocks until a full line arrives; at end of stream ReadLine returns null, which is
			// passed on to TcpStatementParser.
			return new TcpStatementParser(this._clientReader.ReadLine());
		}

		public void WriteStatement(string command, string data)
		{
			TcpStatementParser statementParser = new TcpStatementParser(command, data);

			this._clientWriter.WriteLine(statementParser.Statement);
			// Flush sends the line now instead of leaving it in the StreamWriter buffer.
			this._clientWriter.Flush();
		}

		public void WriteStatement(TcpStatementParser statementParser)
		{
			if (statementParser == null)
			{
				throw new ArgumentNullException("statementParser");
			}

			this._clientWriter.WriteLine(statementParser.Statement);
			this._clientWriter.Flush();
		}

		public void WriteToLog(string logText)
		{
			// With no subscribers, the log text is dropped.
			if (this.WroteToLog != null)
			{
				this.WroteToLog(this, new TcpListenerLogEventArgs(logText));
			}
		}

		#region IDispose Members

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing == true)
			{
				Disconnect();
			}
		}

		#endregion
	}
}
