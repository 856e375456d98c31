/*
 * Carries the id the listener gave a client, counted from 1, to ClientDisconnected handlers.
 */
using System;

namespace Klasses
{
    public class TcpListenerClientDisconnectedEventArgs : EventArgs
    {
        private int id;

        public TcpListenerClientDisconnectedEventArgs(int theId) : base()
        {
            id = theId;
        }

        public int Id
        {
            get { return id; }
        }
    }
}
