/*
 * Drives the library's TcpListener with TcpClientConnection clients over loopback. It checks the
 * listener's events, its reading rules, abort and dispose, and how TcpStatementParser splits a
 * statement into command and data. Event handlers run on the listener's threads, so they push into
 * BlockingCollections, and the test thread takes items through Next, which waits at most five
 * seconds. The tests run in the Alone collection, apart from other tests, because one test
 * measures the CPU time of the whole process and all of them bind loopback ports.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Klasses.Tests
{
    /// <summary>
    /// DisableParallelization stops this collection from running at the same time as any other
    /// collection.
    /// </summary>
    [CollectionDefinition("Alone", DisableParallelization = true)]
    public class AloneCollection
    {
    }

    [Collection("Alone")]
    public class TcpTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Binding to port 0 lets the system pick an unused loopback port. The probe is then closed
        /// so that the caller can bind that port.
        /// </summary>
        internal static int FreePort()
        {
            Socket probe = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            probe.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            int port = ((IPEndPoint)probe.LocalEndPoint).Port;
            probe.Close();
            return port;
        }

        /// <summary>
        /// Connects immediately, so a refused connection throws here.
        /// </summary>
        private static TcpClientConnection Client(int port)
        {
            TcpClientConnection client = new TcpClientConnection("127.0.0.1", port);
            client.Connect();
            return client;
        }

        /// <summary>
        /// Blocks for up to five seconds for the next item in arrival order. A timeout fails the
        /// test instead of leaving it hanging.
        /// </summary>
        private static T Next<T>(BlockingCollection<T> items)
        {
            T item;
            Assert.True(items.TryTake(out item, Wait), "nothing arrived");
            return item;
        }

        [Fact]
        public void ServerAndClientExchangeStatements()
        {
            int port = FreePort();
            BlockingCollection<string> log = new BlockingCollection<string>();
            BlockingCollection<int> connected = new BlockingCollection<int>();
            BlockingCollection<int> disconnected = new BlockingCollection<int>();
            BlockingCollection<TcpStatementParser> received = new BlockingCollection<TcpStatementParser>();
            // The test keeps its connections, as a server may.
            BlockingCollection<TcpConnection> connections = new BlockingCollection<TcpConnection>();
            // Handlers are attached before StartListening so that the first log line and
            // connections are not missed.
            using (TcpListener listener = new TcpListener(port))
            {
                listener.WroteToLog += (s, e) => log.Add(e.LogText);
                listener.ClientConnected += (s, e) => { connected.Add(e.Connection.Id); connections.Add(e.Connection); };
                listener.ClientDisconnected += (s, e) => disconnected.Add(e.Id);
                listener.DataReceived += (s, e) =>
                {
                    received.Add(e.Request);
                    // Replies on the connection's socket with command ECHO, and with the request
                    // rejoined as command:data.
                    new TcpStatementParser("ECHO", e.Request.Command + ":" + e.Request.Data).Send(e.Connection.Socket);
                };
                listener.StartListening();
                Assert.Equal("Started listening on Port " + port + ".", Next(log));

                TcpClientConnection first = Client(port);
                // Connections are numbered from 1 in the order they are accepted.
                Assert.Equal(1, Next(connected));
                first.WriteStatement("HELLO", "big  world ");
                TcpStatementParser hello = Next(received);
                Assert.Equal("HELLO", hello.Command);
                // The trailing space is trimmed from the data, while the double space inside it is
                // kept.
                Assert.Equal("big  world", hello.Data);
                TcpStatementParser reply = first.ReadStatement();
                Assert.Equal("ECHO", reply.Command);
                Assert.Equal("HELLO:big  world", reply.Data);

                // A tab also separates command from data. The reply's Statement joins ECHO and its
                // data with a single space.
                first.WriteStatement(new TcpStatementParser("PING\tnow"));
                Assert.Equal("now", Next(received).Data);
                Assert.Equal("ECHO PING:now", first.ReadStatement().Statement);

                using (TcpClientConnection second = Client(port))
                {
                    Assert.Equal(2, Next(connected));
                    // CPU use with two idle clients connected serves as the baseline for the check
                    // after the disconnect.
                    TimeSpan connectedIdle = CpuOverASecond();
                    first.Disconnect();
                    // The first client's id comes through ClientDisconnected. The check that
                    // follows reads /proc/net/tcp, where a port appears as four uppercase hex
                    // digits after a colon and the fourth field is the state; 08 is CLOSE_WAIT.
                    Assert.Equal(1, Next(disconnected));
                    // The server closes its end too: no socket on the port is left in CLOSE_WAIT.
                    Assert.True(SpinWait.SpinUntil(() => !File.ReadAllLines("/proc/net/tcp").Any(line =>
                        line.Contains(":" + port.ToString("X4") + " ") && line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[3] == "08"), Wait));

                    // The connection that lost its client stops reading: the process idles as
                    // it did with both clients connected, instead of spinning on empty reads.
                    TimeSpan disconnectedIdle = CpuOverASecond();
                    // The 300 ms margin over the baseline allows for noise but still catches a
                    // read loop that keeps spinning.
                    Assert.True(disconnectedIdle - connectedIdle < TimeSpan.FromMilliseconds(300),
                        "busy after a disconnect: " + disconnectedIdle + " against " + connectedIdle);
                }
                // Disposing the second client at the end of the using block raises its disconnect,
                // with id 2.
                Assert.Equal(2, Next(disconnected));
            }
        }

        /// <summary>
        /// The 200 ms sleep first lets work from earlier steps settle. Refresh discards any values
        /// the Process object cached before the one-second interval.
        /// </summary>
        private static TimeSpan CpuOverASecond()
        {
            Thread.Sleep(200);
            Process process = Process.GetCurrentProcess();
            TimeSpan start = process.TotalProcessorTime;
            Thread.Sleep(1000);
            process.Refresh();
            return process.TotalProcessorTime - start;
        }

        [Theory]
        [InlineData("none")]
        [InlineData("stopWaiting")]
        [InlineData("stopReading")]
        public void ReadingRules(string handler)
        {
            int port = FreePort();
            BlockingCollection<string> received = new BlockingCollection<string>();
            using (TcpListener listener = new TcpListener(port))
            {
                // Records the data of each statement. With "stopReading", the handler sets
                // KeepReading to false, so the connection reads nothing after the first statement.
                listener.DataReceived += (s, e) =>
                {
                    received.Add(e.Request.Data);
                    e.KeepReading = handler != "stopReading";
                };
                if (handler == "stopWaiting")
                {
                    // With WaitForData set to false at connect time, the connection is not read at
                    // all, so neither statement arrives.
                    listener.ClientConnected += (s, e) => e.WaitForData = false;
                }
                listener.StartListening();
                using (TcpClientConnection client = Client(port))
                {
                    client.WriteStatement("LINE", "1");
                    client.WriteStatement("LINE", "2");
                    // With no handler changes, both statements arrive in order.
                    if (handler == "none")
                    {
                        Assert.Equal("1", Next(received));
                        Assert.Equal("2", Next(received));
                        return;
                    }
                    if (handler == "stopReading")
                    {
                        Assert.Equal("1", Next(received));
                    }
                    // Next can only wait for an item, not prove that none will come. Half a second
                    // with nothing received is therefore taken as no delivery.
                    Thread.Sleep(500);
                    Assert.Empty(received);
                }
            }
        }

        [Fact]
        public void AbortDisposeAndAPortInUse()
        {
            int port = FreePort();
            BlockingCollection<string> log = new BlockingCollection<string>();
            BlockingCollection<int> connected = new BlockingCollection<int>();
            // This listener holds the port for the next block and the abort that follows it.
            TcpListener listener = new TcpListener(port);
            listener.ClientConnected += (s, e) => connected.Add(e.Connection.Id);
            listener.StartListening();

            using (TcpListener second = new TcpListener(port))
            {
                second.WroteToLog += (s, e) => log.Add(e.LogText);
                // The port is already bound, so starting reports the failure through the log
                // instead of throwing.
                second.StartListening();
                Assert.StartsWith("Error starting to listen: ", Next(log));
            }

            // After AbortListener, one more client is accepted and raises ClientConnected. The
            // second client still connects at the TCP level but is never accepted, which the 500
            // ms wait confirms.
            listener.AbortListener();
            using (TcpClientConnection last = Client(port))
            using (TcpClientConnection notAccepted = Client(port))
            {
                Assert.Equal(1, Next(connected));
                Thread.Sleep(500);
                Assert.Empty(connected);
            }

            listener = new TcpListener(FreePort());
            listener.ClientConnected += (s, e) => connected.Add(e.Connection.Id);
            listener.StartListening();
            int disposedPort = listener.IP.Port;
            // Dispose closes the listening socket: a new connection is refused, no event follows,
            // and the same port can be listened on again straight away below.
            listener.Dispose();
            Assert.Throws<SocketException>(() => Client(disposedPort));
            Thread.Sleep(200);
            Assert.Empty(connected);

            using (TcpListener again = new TcpListener(disposedPort))
            {
                again.WroteToLog += (s, e) => log.Add(e.LogText);
                again.ClientConnected += (s, e) => connected.Add(e.Connection.Id);
                again.StartListening();
                Assert.Equal("Started listening on Port " + disposedPort + ".", Next(log));
                using (Client(disposedPort))
                {
                    Assert.Equal(1, Next(connected));
                }
            }
        }

        [Theory]
        [InlineData("  SET\ta b  ", "SET", "a b")]
        [InlineData("QUIT", "QUIT", "")]
        [InlineData(null, "", "")]
        public void StatementParsingRules(string statement, string command, string data)
        {
            // Leading and trailing whitespace is dropped, and the first whitespace, here a tab,
            // splits command from data. A null statement gives an empty command and empty data.
            TcpStatementParser parser = new TcpStatementParser(statement);
            Assert.Equal(command, parser.Command);
            Assert.Equal(data, parser.Data);
            // Statement returns the text as given until Data is set. After that it is rebuilt as
            // the command, one space and the data, and the space is kept even when the data is
            // empty.
            Assert.Equal(statement, parser.Statement);
            parser.Data = "x";
            Assert.Equal(command + " x", parser.Statement);
            Assert.Equal("CMD ", new TcpStatementParser("CMD", "").Statement);
        }
    }
}
