/*
 * Carries a connection and its TcpStatementParser to DataReceived handlers, together with a
 * KeepReading flag that handlers can change.
 */
using System;

namespace Klasses
{
    public class TcpListenerDataReceivedEventArgs : EventArgs
    {
        private TcpConnection connection;
        private TcpStatementParser tsp;
        /// <summary>
        /// True unless the three-argument constructor passes false; the two-argument constructor
        /// leaves it at this value.
        /// </summary>
        private bool keepReading = true;



        public TcpListenerDataReceivedEventArgs(TcpConnection theConnection, TcpStatementParser theTsp)
            : base()
        {
            connection = theConnection;
            tsp = theTsp;
        }

        public TcpListenerDataReceivedEventArgs(TcpConnection theConnection, TcpStatementParser theTsp, bool keepOnReading) : base()
        {
            tsp = theTsp;
            connection = theConnection;
            keepReading = keepOnReading;
        }

        public TcpConnection Connection
        {
            get
            {
                return connection;
            }
        }



        public bool KeepReading
        {
            get { return keepReading; }
            set { keepReading = value; }
        }


        public TcpStatementParser Request
        {
            get { return tsp; }
        }
    }
}
