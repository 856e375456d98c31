/*
 * Hosts the Site folder beside the test assembly in an ASP.NET application domain and sends it
 * single requests without a web server. AspNetSite copies every DLL of the test folder into
 * Site/bin, then creates an AspNetHost inside the new domain, and Get and Post call that host
 * through a proxy. Request gives HttpRuntime a Worker, waits until the worker reports the end of
 * the request, and returns status, headers and body as three strings. Response turns those strings
 * back into properties. TownData supplies a small table to the site.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace Klasses.Tests
{
    /// <summary>
    /// Runs the test site of Site/ in Mono's in-process ASP.NET host and requests its pages.
    /// </summary>
    public class AspNetSite
    {
        /// <summary>
        /// Proxy to the host object that lives in the site's application domain; every request goes
        /// through it.
        /// </summary>
        private readonly AspNetHost _host;

        public AspNetSite()
        {
            // The site is served from the Site folder next to the test assembly, at the virtual
            // root /.
            string site = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Site");
            string bin = Path.Combine(site, "bin");
            // ASP.NET loads code from the site's bin folder, so the test assemblies are copied
            // there, overwriting copies left by earlier runs.
            Directory.CreateDirectory(bin);
            foreach (string assembly in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                File.Copy(assembly, Path.Combine(bin, Path.GetFileName(assembly)), true);
            }
            // CreateApplicationHost builds AspNetHost inside a new application domain rooted at
            // the site folder; the cast works because the type derives from MarshalByRefObject and
            // comes back as a proxy.
            _host = (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", site);
        }

        /// <summary>
        /// Sends a GET with an optional query string and an optional raw Cookie header value; the
        /// form is null, so no body is sent.
        /// </summary>
        public Response Get(string page, string query = "", string cookie = null)
        {
            return new Response(_host.Request(page, query, "GET", null, cookie));
        }

        /// <summary>
        /// form is sent as ASCII bytes under the form-urlencoded content type, so it must already
        /// be encoded, for example a=1&amp;b=2.
        /// </summary>
        public Response Post(string page, string form, string cookie = null)
        {
            return new Response(_host.Request(page, "", "POST", form, cookie));
        }
    }

    public class Response
    {
        /// <summary>
        /// Takes the three strings from Request in the order status, headers, body; the status must
        /// parse as an int or the constructor throws.
        /// </summary>
        public Response(string[] parts)
        {
            Status = int.Parse(parts[0]);
            Headers = parts[1];
            Body = parts[2];
        }

        public int Status { get; private set; }

        public string Headers { get; private set; }

        public string Body { get; private set; }

        /// <summary>
        /// Compares names case-insensitively and returns the text after "Name: " on the first
        /// matching line, or null. With Headers "Location: /a\nSet-Cookie: x=1\n",
        /// Header("set-cookie") gives "x=1". Repeated headers yield only their first value.
        /// </summary>
        public string Header(string name)
        {
            foreach (string line in Headers.Split('\n'))
            {
                if (line.StartsWith(name + ": ", StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(name.Length + 2);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Runs inside the site's domain and is called through a remoting proxy, so it hands back only
    /// strings and no ASP.NET objects.
    /// </summary>
    public class AspNetHost : MarshalByRefObject
    {
        /// <summary>
        /// A null lease keeps the proxy usable for the whole test run instead of letting it expire
        /// while idle.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public string[] Request(string page, string query, string method, string form, string cookie)
        {
            StringWriter body = new StringWriter();
            Worker worker = new Worker(page, query, body, method, form, cookie);
            // ProcessRequest may return before the request has ended, so the worker's Ended event,
            // set in EndOfRequest, is what marks status, headers and body as complete.
            HttpRuntime.ProcessRequest(worker);
            // Fails the test with the page name after 60 seconds instead of hanging.
            Assert.True(worker.Ended.Wait(TimeSpan.FromSeconds(60)), "no response to " + page);
            return new[] { worker.Status.ToString(), worker.Headers.ToString(), body.ToString() };
        }

        /// <summary>
        /// A SimpleWorkerRequest that also sends a POST's verb, form and cookie, and keeps the
        /// response's status and headers.
        /// </summary>
        private class Worker : SimpleWorkerRequest
        {
            private readonly string _method;
            private readonly byte[] _form;
            private readonly string _cookie;

            public Worker(string page, string query, TextWriter output, string method, string form, string cookie)
                : base(page, query, output)
            {
                _method = method;
                // The POST body as ASCII bytes, or null for a GET; null also makes the worker
                // report no body and no content headers.
                _form = form == null ? null : Encoding.ASCII.GetBytes(form);
                _cookie = cookie;
                // Stays 200 for a response that never calls SendStatus.
                Status = 200;
            }

            /// <summary>
            /// Set once the runtime ends the request; Request blocks on it.
            /// </summary>
            public readonly ManualResetEventSlim Ended = new ManualResetEventSlim();
            public readonly StringBuilder Headers = new StringBuilder();
            public int Status;

            public override string GetHttpVerbName()
            {
                return _method;
            }

            /// <summary>
            /// Content-Type and Content-Length are supplied only when a form was given, and Cookie
            /// only when a cookie was given; any other header comes from SimpleWorkerRequest.
            /// </summary>
            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderContentType && _form != null)
                {
                    return "application/x-www-form-urlencoded";
                }
                if (index == HeaderContentLength && _form != null)
                {
                    return _form.Length.ToString();
                }
                if (index == HeaderCookie && _cookie != null)
                {
                    return _cookie;
                }
                return base.GetKnownRequestHeader(index);
            }

            /// <summary>
            /// The whole body is handed over at once. It matches the length reported below, so the
            /// runtime has nothing more to read.
            /// </summary>
            public override byte[] GetPreloadedEntityBody()
            {
                return _form;
            }

            public override bool IsEntireEntityBodyIsPreloaded()
            {
                return _form != null;
            }

            public override int GetTotalEntityBodyLength()
            {
                return _form == null ? 0 : _form.Length;
            }

            /// <summary>
            /// Only the status code is kept; the description is dropped.
            /// </summary>
            public override void SendStatus(int statusCode, string statusDescription)
            {
                Status = statusCode;
            }

            public override void SendKnownResponseHeader(int index, string value)
            {
                // Every header becomes one "Name: value\n" line, the format that Response.Header
                // splits on.
                Headers.Append(GetKnownResponseHeaderName(index) + ": " + value + "\n");
            }

            public override void SendUnknownResponseHeader(string name, string value)
            {
                Headers.Append(name + ": " + value + "\n");
            }

            public override void EndOfRequest()
            {
                // Ended is set last, so the thread waiting in Request wakes only after the base
                // work is done.
                base.EndOfRequest();
                Ended.Set();
            }
        }
    }
}

namespace Klasses.Tests
{
    /// <summary>
    /// The test site's ObjectDataSource reads its towns here.
    /// </summary>
    public class TownData
    {
        /// <summary>
        /// Builds a new table on every call. It has columns id and name, and its ids 1 and 3 are
        /// not consecutive.
        /// </summary>
        public System.Data.DataTable GetTowns()
        {
            System.Data.DataTable towns = new System.Data.DataTable();
            towns.Columns.Add("id", typeof(int));
            towns.Columns.Add("name", typeof(string));
            towns.Rows.Add(1, "Paris");
            towns.Rows.Add(3, "Nice");
            return towns;
        }
    }
}
