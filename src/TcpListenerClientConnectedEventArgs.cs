/*
 * Carries a newly accepted connection to ClientConnected handlers. A handler can set WaitForData
 * to false so that the listener does not start reading from that connection.
 */
using System;

namespace Klasses
{
    public class TcpListenerClientConnectedEventArgs : EventArgs
    {
        private TcpConnection connection;
        private bool waitForData = true;

        public TcpListenerClientConnectedEventArgs(TcpConnection theConnection, bool defaultWaitForData)
            : base()
        {
            connection = theConnection;
            waitForData = defaultWaitForData;
        }

        public TcpConnection Connection
        {
            get
            {
                return connection;
            }
        }

        public bool WaitForData
        {
            get { return waitForData;  }
            set { waitForData = value;  }
        }
    }
}
