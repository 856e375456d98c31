/*
 * Carries one text message to WroteToLog handlers; the constructor's text replaces the empty
 * starting value.
 */
using System;

namespace Klasses
{
    public class TcpListenerLogEventArgs : EventArgs
    {
        string logText = "";

        public TcpListenerLogEventArgs(string theLogText)
            : base()
        {
            logText = theLogText;
        }

        public string LogText
        {
            get { return logText; }
        }
    }
}
