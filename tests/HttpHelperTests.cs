/*
 * Tests HttpHelper against real System.Web objects. A custom worker request supplies chosen
 * X-Forwarded-For and remote addresses, a fresh HttpContext per case drives the pager and URL
 * helpers, an ASP.NET application domain maps site paths, and a local HttpListener answers GET and
 * POST calls. The helpers take no context argument, so each case sets HttpContext.Current just
 * before the call.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using CommonUnit.Base;
using Xunit;

namespace CommonUnit.Tests
{
    public class HttpHelperTests
    {
        /// <summary>
        /// A request as a web server hands it to System.Web, with its own headers and remote address.
        /// </summary>
        private class Request : SimpleWorkerRequest
        {
            /// <summary>
            /// A null forwardedFor means the request carries no X-Forwarded-For header at all.
            /// </summary>
            private readonly string forwardedFor, remoteAddress;

            /// <summary>
            /// The base request has virtual path "/", the temp folder as its physical root,
            /// default.aspx as the page, an empty query, and output that is thrown away.
            /// </summary>
            public Request(string forwardedFor, string remoteAddress)
                : base("/", Path.GetTempPath(), "default.aspx", "", TextWriter.Null)
            {
                this.forwardedFor = forwardedFor;
                this.remoteAddress = remoteAddress;
            }

            public override string GetRemoteAddress()
            {
                return remoteAddress;
            }

            public override string GetUnknownRequestHeader(string name)
            {
                return name == "X-Forwarded-For" ? forwardedFor : null;
            }

            /// <summary>
            /// Gives the same header in list form, or an empty list when none is set, so both
            /// lookups agree.
            /// </summary>
            public override string[][] GetUnknownRequestHeaders()
            {
                return forwardedFor == null ? new string[0][] : new[] { new[] { "X-Forwarded-For", forwardedFor } };
            }
        }

        /// <summary>
        /// Installs a context around the fake request and reads the client address the helper picks
        /// from it.
        /// </summary>
        private static string ClientIP(string forwardedFor, string remoteAddress)
        {
            HttpContext.Current = new HttpContext(new Request(forwardedFor, remoteAddress));
            return HttpHelper.IPAddress;
        }

        [Fact]
        public void ClientIPIsTheFirstPublicForwardedAddressElseTheRemoteOne()
        {
            // The private 10.x and 192.168.x entries are skipped, and the first public forwarded
            // address wins over the remote one.
            Assert.Equal("203.0.113.7", ClientIP("10.1.2.3, 192.168.0.9, 203.0.113.7", "198.51.100.1"));
            Assert.Equal("203.0.113.8", ClientIP("203.0.113.8", "198.51.100.1"));
            Assert.Equal("198.51.100.1", ClientIP("10.1.2.3, 192.168.0.9", "198.51.100.1"));
            // "unknown" is not an address, so the remote address is used.
            Assert.Equal("198.51.100.1", ClientIP("unknown", "198.51.100.1"));
            Assert.Equal("198.51.100.1", ClientIP(null, "198.51.100.1"));
            Assert.True(HttpHelper.IsIPAddress("192.168.1.10"));
            // An address needs all four parts.
            Assert.False(HttpHelper.IsIPAddress("192.168.1"));
        }

        private static void Browse(string url, string query)
        {
            // Builds the request straight from its URL and query string, with the response written
            // to nowhere.
            HttpContext.Current = new HttpContext(new HttpRequest("", url, query), new HttpResponse(TextWriter.Null));
        }

        [Fact]
        public void PageContentGetsAPagerForTheCurrentUrl()
        {
            Browse("http://localhost/news.aspx?id=3", "id=3");
            // "[pages]" splits the content into parts, and page 2 returns the second part with a
            // pager: the previous and next links point to pages 1 and 3, the current page is a
            // span, and & is written as &amp;.
            Assert.Equal("two<div class='newspage'><a href='/news.aspx?id=3&amp;p=1'>上一页</a> <a href='/news.aspx?id=3&amp;p=1'>1 </a> "
                + "<span>2</span>   <a href='/news.aspx?id=3&amp;p=3'>3 </a> <a href='/news.aspx?id=3&amp;p=3'>下一页</a></div>",
                HttpHelper.getPageContent("one[pages]two[pages]three", 2));
            // The out-of-range page 9 falls back to the first part.
            Assert.StartsWith("one<div class='newspage'>", HttpHelper.getPageContent("one[pages]two", 9));
            // Without a marker the text is returned unchanged and no pager is added.
            Assert.Equal("only", HttpHelper.getPageContent("only", 1));
            Browse("http://localhost/news.aspx?q=it's", "q=it's");
            // The apostrophe in the existing query value appears HTML-encoded as &#39; inside the
            // link.
            Assert.Contains("<a href='/news.aspx?q=it&#39;s&amp;p=2'>2 </a>", HttpHelper.getPageContent("one[pages]two", 1));
        }

        [Fact]
        public void PagerLinksReplaceOrAddThePageParameter()
        {
            Browse("http://localhost/news.aspx?p=2&id=3", "p=2&id=3");
            // An existing p is replaced where it stands, so the other parameters keep their order.
            Assert.Equal("/news.aspx?p=5&id=3", HttpHelper.getUrlandPram("p", "5"));
            Browse("http://localhost/news.aspx", "");
            // Without a query, the parameter starts one.
            Assert.Equal("/news.aspx?p=5", HttpHelper.getUrlandPram("p", "5"));
        }

        [Fact]
        public void ChineseQueryValuesAreReencodedAsUtf8()
        {
            // The non-ASCII query value is percent-encoded as UTF-8 in lower-case hex, and the
            // ASCII parameter stays as it was.
            Assert.Equal("http://localhost/s.aspx?name=%e4%b8%ad%e6%96%87&x=1", HttpHelper.InitChineseUrl("http://localhost/s.aspx?name=中文&x=1"));
            // A string that is not a URL comes back unchanged.
            Assert.Equal("not a url", HttpHelper.InitChineseUrl("not a url"));
        }

        /// <summary>
        /// Lives in the ASP.NET application domain that ApplicationHost makes for a site folder.
        /// </summary>
        public class Site : MarshalByRefObject
        {
            /// <summary>
            /// Runs inside the site's application domain, where a fresh context lets GetPhyPath
            /// resolve against the site folder.
            /// </summary>
            public string PhysicalPath(string webpath)
            {
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", "", TextWriter.Null));
                return HttpHelper.GetPhyPath(webpath);
            }
        }

        [Fact]
        public void SitePathsMapToTheSiteFolder()
        {
            string site = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The new domain loads assemblies from the site's bin folder, so both the test
            // assembly and HttpHelper's assembly are copied there.
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            foreach (Type type in new[] { typeof(Site), typeof(HttpHelper) })
                File.Copy(type.Assembly.Location, Path.Combine(site, "bin", Path.GetFileName(type.Assembly.Location)));

            // The host object lives in the other domain and is reached through a proxy, which is
            // why Site derives from MarshalByRefObject.
            var host = (Site)ApplicationHost.CreateApplicationHost(typeof(Site), "/", site);
            Assert.Equal(Path.Combine(site, "img", "a.png"), host.PhysicalPath("/img/a.png"));
            // A "~/" path maps to the same file as the rooted one.
            Assert.Equal(Path.Combine(site, "img", "a.png"), host.PhysicalPath("~/img/a.png"));
            Directory.Delete(site, true);
        }

        /// <summary>
        /// Serves at 127.0.0.1 on a free port: GET /empty answers nothing, any other GET "page",
        /// and a POST gives back its content type and body.
        /// </summary>
        private static string Serve(HttpListener listener)
        {
            // Binding to port 0 lets the system choose a free port; the probe is stopped again so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                // Closing the listener makes GetContext throw HttpListenerException, which ends
                // the loop, and the background thread does not keep the process alive.
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        // "/empty" gets an empty body, and every other GET gets "page".
                        string answer = context.Request.RawUrl == "/empty" ? "" : "page";
                        if (context.Request.HttpMethod == "POST")
                            answer = context.Request.ContentType + ":" + new StreamReader(context.Request.InputStream).ReadToEnd();
                        byte[] body = Encoding.UTF8.GetBytes(answer);
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        // Closing the response sends it and ends that exchange.
                        context.Response.Close();
                    }
                }
                catch (HttpListenerException)
                {
                }
            }) { IsBackground = true }.Start();
            return prefix;
        }

        [Fact]
        public void HttpCallsReadTheAnswer()
        {
            var listener = new HttpListener();
            string server = Serve(listener);

            Assert.True(HttpHelper.gethttp(server + "page"));
            // An empty body counts as failure.
            Assert.False(HttpHelper.gethttp(server + "empty"));
            // The echo shows the content type was sent and that the Chinese character survives the
            // trip.
            Assert.Equal("application/json:{\"a\":\"中\"}", HttpHelper.SendPostHttpRequest(server + "api", "application/json", "{\"a\":\"中\"}"));

            listener.Close();
            // Once the listener is closed, gethttp returns false, while SendPostHttpRequest throws
            // a WebException.
            Assert.False(HttpHelper.gethttp(server + "page"));
            Assert.Throws<WebException>(() => HttpHelper.SendPostHttpRequest(server + "api", "application/json", "{}"));
        }
    }
}
