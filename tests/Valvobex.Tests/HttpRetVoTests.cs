/*
 * Drives HttpRetVo against a local HttpListener that answers one request for each serve call. Each
 * test calls serve first, starts a load and then blocks on a ManualResetEvent that its callback
 * sets. The listener thread stores the method, query, content type and body before it replies, so
 * those fields are filled by the time the callback runs. The cases cover JSON posts, error codes,
 * HTTP failures, answers with no JSON, multipart uploads and query strings.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Valvobex.net.httpret;
using Valvobex.utils.json;
using Xunit;

namespace Valvobex.Tests
{
    // J15 HTTP JSON calls, against an HttpListener of the test's own on 127.0.0.1
    public class HttpRetVoTests : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly string _url;
        /// <summary>What the server got: method, url with query, content type and body.</summary>
        string _method, _query, _contentType, _body;

        public HttpRetVoTests()
        {
            // Binding to port 0 lets the system pick a free port, which is read back from the
            // endpoint and released before HttpListener takes it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _url = "http://127.0.0.1:" + port + "/api/";
            _listener.Prefixes.Add(_url);
            _listener.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        /// <summary>Answers the next request with the text that answer builds from its body.</summary>
        void serve(Func<string, string> answer, int status = 200)
        {
            // Only one BeginGetContext is issued, so each serve handles exactly one request, and a
            // second load needs a second serve.
            _listener.BeginGetContext(result =>
            {
                HttpListenerContext ctx = _listener.EndGetContext(result);
                _method = ctx.Request.HttpMethod;
                _query = ctx.Request.Url.Query;
                _contentType = ctx.Request.ContentType;
                using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    _body = reader.ReadToEnd();
                // The reply is written only after the request fields are stored, so a callback
                // fired by the response already sees them.
                byte[] bytes = Encoding.UTF8.GetBytes(answer(_body));
                ctx.Response.StatusCode = status;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }, null);
        }

        static void wait(ManualResetEvent done)
        {
            // The ten-second bound makes a callback that never fires fail the test instead of
            // hanging it.
            Assert.True(done.WaitOne(10000));
        }

        [Fact]
        public void loadPostsTheJsonAndHandsTheAnswerToOnOK()
        {
            // The answer echoes the posted body under "v", so reading v back checks that the JSON
            // survived the round trip.
            serve(body => "{\"code\":200,\"v\":" + body + "}");
            Json js = new Json();
            js.put("name", "pump");
            Json got = null;
            object gotData = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // The fourth argument comes back to onOK as its data parameter.
            HttpRetVo.load(_url, js, (json, data) => { got = json; gotData = data; done.Set(); }, "tag");
            wait(done);
            Assert.Equal("POST", _method);
            Assert.StartsWith("application/json", _contentType);
            Assert.Equal("pump", Json.decode(_body).getString("name"));
            Assert.Equal("pump", got.getJson("v").getString("name"));
            Assert.Equal("tag", gotData);
        }

        [Fact]
        public void otherCodesGiveTheServersOrTheRegisteredMessage()
        {
            Json got = null;
            ManualResetEvent done = new ManualResetEvent(false);
            HttpRetVo.CallBack onErr = (json, data) => { got = json; done.Set(); };

            serve(body => "{\"code\":500,\"msg\":\"bad\"}");
            HttpRetVo.load(_url, new Json(), (json, data) => { }, null, onErr);
            wait(done);
            // A code other than 200 goes to onErr along with the server's msg.
            Assert.Equal("bad", got.getString("msg"));

            done.Reset();
            // Once 501 is registered, its text replaces the message the server sends for that
            // code.
            HttpRetVo.init(501, "registered");
            serve(body => "{\"code\":501,\"msg\":\"server text\"}");
            HttpRetVo.load(_url, new Json(), (json, data) => { }, null, onErr);
            wait(done);
            Assert.Equal("registered", got.getString("msg"));
        }

        [Fact]
        public void failedRequestsReachOnErrWithTheirMessage()
        {
            Json got = null;
            ManualResetEvent done = new ManualResetEvent(false);
            HttpRetVo.CallBack onErr = (json, data) => { got = json; done.Set(); };

            serve(body => "<html><body>Not Found</body></html>", 404);
            HttpRetVo.load(_url, new Json(), (json, data) => { }, null, onErr);
            wait(done);
            // A 404 with an HTML body has no JSON msg, so the message carries the status code
            // instead.
            Assert.Contains("404", got.getString("msg"));

            done.Reset();
            serve(body => "{\"msg\":\"server says\"}", 500);
            HttpRetVo.load(_url, new Json(), (json, data) => { }, null, onErr);
            wait(done);
            // With a JSON body, its msg field is used even though the status is 500.
            Assert.Equal("server says", got.getString("msg"));

            done.Reset();
            // got is cleared so that the check below sees only the callback from the failed
            // connection.
            got = null;
            // With the listener stopped the request cannot connect, yet onErr still gets a
            // non-empty message.
            _listener.Stop();
            HttpRetVo.load(_url, new Json(), (json, data) => { }, null, onErr);
            wait(done);
            Assert.NotEmpty(got.getString("msg"));
        }

        [Fact]
        public void anAnswerWithNoJsonIsLoggedAsBadData()
        {
            serve(body => "plain text");
            StringWriter output = new StringWriter();
            TextWriter before = Console.Out;
            // The log line may be written from another thread, so the writer is synchronized and
            // Wait.until polls for the expected text.
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                HttpRetVo.load(_url, new Json(), (json, data) => { }, null, (json, data) => { });
                Assert.True(Wait.until(() => output.ToString().Contains("返回数据有问题")));
            }
            finally
            {
                // Console.Out is restored so that later tests do not write into this writer.
                Console.SetOut(before);
            }
        }

        [Fact]
        public void uploadSendsFieldsAndFilesAsMultipart()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "FILE-BYTES");
            try
            {
                serve(body => "{\"code\":200}");
                Json got = null;
                ManualResetEvent done = new ManualResetEvent(false);
                HttpRetVo vo = new HttpRetVo(true, _url, (json, data) => { got = json; done.Set(); });
                vo.addParam("deviceId", "42");
                vo.addFile("log", file);
                vo.load();
                wait(done);
                Assert.StartsWith("multipart/form-data; boundary=", _contentType);
                // Each field is a form part whose name header is followed by a blank line, then
                // the value and a CRLF.
                Assert.Contains("name=\"deviceId\"\r\n\r\n42\r\n", _body);
                Assert.Contains("name=\"log\"; filename=\"" + Path.GetFileName(file) + "\"", _body);
                Assert.Contains("FILE-BYTES", _body);
                // The empty query shows that the fields travel in the multipart body and not in
                // the URL.
                Assert.Equal("", _query);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void loadParamsPutsTheKeysInTheQuery()
        {
            serve(body => "{\"code\":200}");
            Json js = new Json();
            js.put("a", 1);
            js.put("b", "x y&c=1");
            Json got = null;
            ManualResetEvent done = new ManualResetEvent(false);
            HttpRetVo.loadParams(_url, js, (json, data) => { got = json; done.Set(); });
            wait(done);
            // Keys come in put order; the space becomes "+", and "&" and "=" are percent-encoded
            // so the value cannot split into extra parameters.
            Assert.Equal("?a=1&b=x+y%26c%3D1", _query);
        }
    }
}
