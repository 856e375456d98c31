using System;
using System.Net.Sockets;

namespace Klasses
{
    /// <summary>
    /// Holds a statement of the form "command data", with the first space or tab separating the two
    /// parts. Setting Command or Data rebuilds Statement.
    /// </summary>
    public class TcpStatementParser
    {
        /// <summary>
        /// Gets or sets the command portion of the statement.
        /// </summary>
        /// <value>The command.</value>
        public string Command
        {
            get
            {
                return cmd;
            }
            set
            {
                cmd = value;
                updateStatement();
            }
        }

        /// <summary>
        /// Gets or sets the data portion of the statement.
        /// </summary>
        /// <value>The data.</value>
        public string Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
                updateStatement();
            }
        }

        /// <summary>
        /// Gets the full statement.
        /// </summary>
        /// <value>The full statement.</value>
        public string Statement
        {
            get
            {
                return statement;
            }
        }

        private string cmd = "";
        private string data = "";
        private string statement = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="TcpStatementParser"/> class.
        /// </summary>
        /// <param name="theStatement">The statement.</param>
        public TcpStatementParser(string theStatement)
        {
            statement = theStatement;
            parseStatement();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TcpStatementParser"/> class.
        /// </summary>
        /// <param name="theCommand">The command.</param>
        /// <param name="theData">The data.</param>
        public TcpStatementParser(string theCommand, string theData)
        {
            cmd = theCommand;
            data = theData;
            updateStatement();
        }

        /// <summary>
        /// Updates the statement.
        /// </summary>
        private void updateStatement()
        {
            // Always adds the separator, so an empty data string gives "cmd " with a trailing
            // space, which a later parse trims away.
            statement = cmd+" "+data;
        }

        /// <summary>
        /// Parses the statement.
        /// </summary>
        private void parseStatement()
        {
            // A null statement gives an empty command and empty data, while Statement itself stays
            // null.
            if (statement == null)
            {
                cmd = "";
                data = "";
                return;
            }

            string theStatement = statement.Trim();
            // Only the first separator splits the statement; "SET a b" gives the command "SET" and
            // the data "a b".
            int whitespace = theStatement.IndexOfAny(new char[] { ' ', '\t' });
            if (whitespace >= 0)
            {
                cmd = theStatement.Substring(0, whitespace);
                data = theStatement.Substring(whitespace).Trim();
            }
            else
            {
                cmd = theStatement;
                data = "";
            }

        }

        /// <summary>
        /// Sends the statement over the specified socket.
        /// </summary>
        /// <param name="socket">The socket.</param>
        public int Send(Socket socket)
        {
            // Sends Statement as it is stored, not rebuilt from its parts, so text passed to the
            // constructor goes out untrimmed.
            return SocketRoutines.SendLine(socket, statement);
        }
    }
}
