/*
 * Runs WebRoutines and WebControlRoutines against a real HttpListener on the loopback address.
 * Serve starts the listener and handles one request on a worker task while the test thread sends
 * through a helper. It then joins both sides into a string of the form "method path content-type
 * body => reply" that each assertion compares. The certificate test first shells out to openssl to
 * build a PKCS#12 file. The last test checks null replacement in an OrderedDictionary against a
 * DataTable's column rules.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Klasses.Tests
{
    public class WebRequestTests
    {
        /// <summary>
        /// Answers one request on a free loopback port with "reply" and hands back what it saw.
        /// </summary>
        private static string Serve(Func<string, string> send)
        {
            // HttpListener prefixes must end in a slash; the helper is then pointed at the "page"
            // path beneath it.
            string prefix = "http://127.0.0.1:" + TcpTests.FreePort() + "/site/";
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // GetContext blocks until the helper's request arrives, so the listener runs on
                // its own task while the send delegate runs on this thread.
                Task<string> seen = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    // Fields are joined with single spaces, so an absent content type or an empty
                    // body shows as extra spaces in the expected text.
                    string request = context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " +
                        context.Request.ContentType + " " + body;
                    // Disposing the writer closes the output stream, which ends the response the
                    // helper is waiting on.
                    using (StreamWriter writer = new StreamWriter(context.Response.OutputStream))
                    {
                        writer.Write("reply");
                    }
                    return request;
                });
                string response = send(prefix + "page");
                // The ten-second wait keeps a request that never arrives from hanging the test
                // run.
                Assert.True(seen.Wait(TimeSpan.FromSeconds(10)));
                return seen.Result + " => " + response;
            }
        }

        [Fact]
        public void SendsRequestsToAWebsite()
        {
            // For GET the data is appended as the query string, and for POST it is sent as a
            // form-urlencoded body. With the last flag false, the reply is not read and an empty
            // string comes back.
            Assert.Equal("GET /site/page?a=1&b=2   => reply",
                Serve(url => WebRoutines.SendRequestToWebsite(url, "a=1&b=2", false, true)));
            Assert.Equal("POST /site/page application/x-www-form-urlencoded a=1&b=2 => reply",
                Serve(url => WebRoutines.SendRequestToWebsite(url, "a=1&b=2", true, true)));
            Assert.Equal("GET /site/page   => ",
                Serve(url => WebRoutines.SendRequestToWebsite(url, "", false, false)));
            // XML is posted as text/xml, and the accented character survives the listener's UTF-8
            // reader. Null or empty certificate arguments send no certificate.
            Assert.Equal("POST /site/page text/xml <order id=\"é\"/> => reply",
                Serve(url => WebRoutines.SendXmlRequestToWebsite(url, "<order id=\"é\"/>", true, null, null)));
            Assert.Equal("POST /site/page text/xml <a/> => ",
                Serve(url => WebRoutines.SendXmlRequestToWebsite(url, "<a/>", false, "", "")));
        }

        [Fact]
        public void SendsXmlWithAClientCertificateFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "klasses-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string script = "openssl req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -subj /CN=klasses -days 1 2>/dev/null" +
                    " && openssl pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -out client.pfx -inkey key.pem -in cert.pem -passout pass:secret";
                // This needs /bin/sh and openssl on the path; the key, the certificate and the
                // password-protected client.pfx are written into the temporary folder.
                Process openssl = Process.Start(new ProcessStartInfo("/bin/sh", "-c \"" + script + "\"") { WorkingDirectory = folder, UseShellExecute = false });
                openssl.WaitForExit();
                string pfx = Path.Combine(folder, "client.pfx");
                Assert.True(File.Exists(pfx));
                // The listener serves plain HTTP, so this shows that the file and password load
                // and the request still goes through; the certificate itself is not inspected.
                Assert.Equal("POST /site/page text/xml <a/> => reply",
                    Serve(url => WebRoutines.SendXmlRequestToWebsite(url, "<a/>", true, pfx, "secret")));
            }
            finally
            {
                // The recursive delete removes the generated key files even when an assertion
                // fails.
                Directory.Delete(folder, true);
            }
        }

        [Theory]
        [InlineData("Windows CE (WinCE)", true)]
        [InlineData("PalmOS", true)]
        [InlineData("Pocket PC", true)]
        [InlineData("wince", false)]
        public void TextForPages(string platform, bool mobile)
        {
            // Matching is case sensitive, so lowercase "wince" is not treated as mobile.
            Assert.Equal(mobile, WebRoutines.IsMobilePlatform(platform));
            Assert.Equal("a<br />b<br />", WebRoutines.NewLineToHtmlBreak("a\nb\n"));
            // Single quotes and backslashes are escaped, while double quotes are left alone.
            Assert.Equal("it\\'s a \\\\ \"x\"", WebRoutines.EscapeJavascriptString("it's a \\ \"x\""));
        }

        [Fact]
        public void ConvertNullsToEmptyStringsInDataSourceOnlyForRequiredStrings()
        {
            DataTable definition = new DataTable();
            definition.Columns.Add("name", typeof(string)).AllowDBNull = false;
            definition.Columns.Add("code", typeof(string)).AllowDBNull = false;
            definition.Columns.Add("note", typeof(string));
            definition.Columns.Add("age", typeof(int)).AllowDBNull = false;
            OrderedDictionary parameters = new OrderedDictionary();
            parameters["name"] = null;
            parameters["code"] = null;
            parameters["note"] = null;
            parameters["age"] = null;
            parameters["other"] = null;

            WebControlRoutines.ConvertNullsToEmptyStringsInDataSource(parameters, definition);

            // Only the two non-nullable string columns turn null into an empty string. The
            // nullable string column, the int column and a key with no matching column all stay
            // null.
            Assert.Equal(new object[] { "", "", null, null, null }, new[] { parameters["name"], parameters["code"], parameters["note"], parameters["age"], parameters["other"] });
        }
    }
}
