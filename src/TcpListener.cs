/*
 * Accepts TCP clients on a port on every local address and reports them through events.
 * StartListening binds and queues one asynchronous accept. Each completed accept wraps the socket
 * in a TcpConnection with the next id, counted from 1, records socket to id, raises
 * ClientConnected and then queues the next accept, so only one accept is pending at a time. A
 * connection reports its closed client through OnClientDisconnected, which raises
 * ClientDisconnected with the recorded id. AbortListener and Dispose stop the accept loop, and
 * Dispose also closes the listening socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Globalization;

namespace Klasses
{
    public class TcpListener : IDisposable
    {
        private IPEndPoint _ipEndPoint;
        public IPEndPoint IP
        {
            get { return _ipEndPoint; }
        }


        private bool _abort;
        public bool Abort
        {
            get { return _abort; }
            set { _abort = value; }
        }

        private Socket _socket;




        private Hashtable _socketIdMapper;

        /// <summary>
        /// Incremented only in onClientConnect, which handles one accept at a time because the next
        /// accept is queued at its end.
        /// </summary>
        private int _nextClientId = 1;

        public event EventHandler<TcpListenerLogEventArgs> WroteToLog;

        public event EventHandler<TcpListenerClientConnectedEventArgs> ClientConnected;

        public event EventHandler<TcpListenerDataReceivedEventArgs> DataReceived;

        public event EventHandler<TcpListenerClientDisconnectedEventArgs> ClientDisconnected;

        public TcpListener(int port)
        {
            // Accepts and disconnects change the map from different thread-pool threads.
            _socketIdMapper = Hashtable.Synchronized(new Hashtable());
            _ipEndPoint = new IPEndPoint(IPAddress.Any, port);
        }

        public void StartListening()
        {
            try
            {
                _socket = new Socket(_ipEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                _socket.Bind(_ipEndPoint);
                // Asks the system to queue up to 4 incoming connections while none is being
                // accepted.
                _socket.Listen(4);
                acceptConnections();

                WriteToLog(String.Format(CultureInfo.CurrentCulture, Resources.Klasses.TcpListenerStartedListeningOnPort, _ipEndPoint.Port));

            }
            catch (SocketException e)
            {
                // A failure, such as the port already being in use, is logged through WroteToLog
                // and not rethrown, so the caller learns of it only from that event.
                if (_socket != null)
                {
                    _socket.Close();
                }
                WriteToLog("Error starting to listen: " + e.Message);
            }
        }


        private void acceptConnections()
        {
            _socket.BeginAccept(new AsyncCallback(onClientConnect), null);
        }

        /// <summary>
        /// Runs on the thread that completes the accept, not on the one that called StartListening,
        /// so ClientConnected handlers run there too.
        /// </summary>
        private void onClientConnect(IAsyncResult asyn)
        {
            Socket s = null;
            try
            {
                s = _socket.EndAccept(asyn);

                TcpConnection connection = new TcpConnection(this, s, _nextClientId++);

                // The connection gets a copy of the handlers subscribed at this moment; handlers
                // added to the listener later do not reach connections already accepted.
                if (DataReceived != null)
                {
                    connection.DataReceived += DataReceived;
                }
                _socketIdMapper[s] = connection.Id;

                TcpListenerClientConnectedEventArgs args = new TcpListenerClientConnectedEventArgs(connection, true);
                if (ClientConnected != null)
                {
                    ClientConnected(this, args);
                }
                // Reading starts unless a ClientConnected handler turned WaitForData off.
                if (args.WaitForData)
                {
                    connection.WaitForData();
                }

            }
            catch (ObjectDisposedException)
            {
                // EndAccept throws this once Dispose has closed the listening socket; the message
                // goes only to an attached debugger.
                System.Diagnostics.Debugger.Log(0, "1", Resources.Klasses.TcpListenerOnClientConnectionSocketHasBeenClosed);
            }
            catch (SocketException excp)
            {
                WriteToLog(String.Format(CultureInfo.CurrentCulture, Resources.Klasses.TcpListenerErrorInListenSocket, excp.Message));
            }

            // AbortListener alone does not cancel the accept already queued: the next client is
            // still accepted, and only then does the loop stop.
            if (!_abort)
            {
                acceptConnections();
            }
        }

        public void WriteToLog(string logText)
        {
            if (WroteToLog != null)
            {
                WroteToLog(this, new TcpListenerLogEventArgs(logText));
            }
        }

        /// <summary>
        /// Called by a connection whose client closed its end: raises ClientDisconnected with
        /// that client's id and forgets the socket.
        /// </summary>
        internal void OnClientDisconnected(Socket socket)
        {
            // Expects a socket recorded by onClientConnect and not yet removed.
            int id = (int)_socketIdMapper[socket];
            _socketIdMapper.Remove(socket);
            if (ClientDisconnected != null)
            {
                ClientDisconnected(this, new TcpListenerClientDisconnectedEventArgs(id));
            }
        }

        public void AbortListener()
        {
            _abort = true;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Setting Abort first stops the next accept from being queued. Closing the listening
        /// socket frees its port and ends the pending accept in onClientConnect, which still
        /// reads the field.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                AbortListener();
                if (_socket != null)
                {
                    _socket.Close();
                }
            }
        }

        #endregion
    }
}
