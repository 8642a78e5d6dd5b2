/*
 * Queues HTTP requests and sends them one at a time, in the order load received them, on a single
 * background thread started by the first load. Each outcome goes to the item's complete or error
 * callback on that thread. The queue object is both the data and the monitor: load pulses it and
 * loop waits on it. A request gets a multipart body from fileVo, else a UTF-8 JSON body from
 * getRawJson, else none; needCookie requests share one static cookie container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Valvobex.net;
using Valvobex.utils.json;

namespace za.capricorn.net
{
    /// <summary>
    /// HTTP 请求队列：load 把 LoadItem 放入队列，一个后台线程按顺序逐个发送
    /// </summary>
    class SingleURLLoader
    {
        public delegate void completeCallBack(string data);
        public delegate void errorCallBack(string msg);
        public delegate void progressCallBack(long loaded, long total);

        private static Queue<LoadItem> _queue = new Queue<LoadItem>();
        private static Thread _thread = null;
        /// <summary>
        /// needCookie 的请求共用这一个 cookie 容器
        /// </summary>
        private static CookieContainer _cookies = new CookieContainer();

        public static void load(LoadItem item)
        {
            lock (_queue)
            {
                _queue.Enqueue(item);
                // Created under the queue lock, so concurrent first calls start only one thread;
                // it is never reset, so that thread serves every later load.
                if (_thread == null)
                {
                    _thread = new Thread(loop);
                    _thread.IsBackground = true;
                    _thread.Start();
                }
                Monitor.Pulse(_queue);
            }
        }

        private static void loop()
        {
            while (true)
            {
                LoadItem item;
                lock (_queue)
                {
                    while (_queue.Count == 0)
                        Monitor.Wait(_queue);
                    item = _queue.Dequeue();
                }
                // Runs outside the lock so load never blocks on a request, but a slow request
                // delays every item queued behind it.
                send(item);
            }
        }

        private static void send(LoadItem item)
        {
            string text = null;
            string msg = null;
            // 失败且 needRetry 时再发一次
            for (int tries = item.needRetry ? 2 : 1; tries > 0; tries--)
            {
                try
                {
                    text = request(item);
                    item.isError = false;
                    break;
                }
                catch (WebException e)
                {
                    item.isError = true;
                    // 服务器回的是 JSON 就原样交出，否则交出失败信息
                    string answer = e.Response != null ? read(e.Response, null) : null;
                    // A JSON error body that Json.decode accepts, such as a 500 answering
                    // {"msg":"busy"}, is passed on as it is; any other body becomes
                    // errorJson(e.Message).
                    msg = answer != null && Json.decode(answer) != null ? answer : errorJson(e.Message);
                }
                catch (Exception e)
                {
                    item.isError = true;
                    msg = errorJson(e.Message);
                }
            }
            try
            {
                // Callback exceptions are caught and printed so the loader thread keeps serving
                // the queue.
                if (item.isError)
                    item.error?.Invoke(msg);
                else
                    item.complete?.Invoke(text);
            }
            catch (Exception e)
            {
                Console.WriteLine("load callback error: " + e.ToString());
            }
        }

        /// <summary>
        /// 把失败信息包成 {"msg":...}：error 收到的文本按 JSON 解析
        /// </summary>
        private static string errorJson(string message)
        {
            // Example: message "timeout" becomes an object whose msg key is "timeout", the shape
            // error gets whenever no JSON body was passed through.
            Json js = new Json();
            js.put("msg", message);
            return Json.encode(js);
        }

        private static string request(LoadItem item)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(item.url);
            req.Method = item.method;
            if (item.needCookie)
                req.CookieContainer = _cookies;

            byte[] body = null;
            if (item.fileVo != null)
            {
                string boundary = "----" + DateTime.Now.Ticks.ToString("x");
                req.ContentType = "multipart/form-data; boundary=" + boundary;
                body = item.fileVo.toBytes(boundary);
            }
            else if (item.getRawJson() != null)
            {
                req.ContentType = "application/json";
                body = Encoding.UTF8.GetBytes(Json.encode(item.getRawJson()));
            }

            // With no body, methods other than GET and HEAD still send Content-Length: 0.
            if (body != null)
            {
                req.ContentLength = body.Length;
                using (Stream stream = req.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            else if (req.Method != "GET" && req.Method != "HEAD")
                req.ContentLength = 0;

            // GetResponse throws WebException for HTTP error statuses, which send catches in order
            // to read the error body.
            using (WebResponse res = req.GetResponse())
            {
                return read(res, item.progress);
            }
        }

        /// <summary>
        /// 以 UTF-8 读出整个回应，每读到一块就报告进度
        /// </summary>
        private static string read(WebResponse res, progressCallBack progress)
        {
            MemoryStream ms = new MemoryStream();
            using (Stream stream = res.GetResponseStream())
            {
                // Progress is reported after each read with the bytes so far and
                // res.ContentLength, which is -1 when the server sends no length; a 10000-byte
                // body read in full 4096-byte chunks reports 4096, 8192 and 10000.
                byte[] buf = new byte[4096];
                int len;
                while ((len = stream.Read(buf, 0, buf.Length)) > 0)
                {
                    ms.Write(buf, 0, len);
                    progress?.Invoke(ms.Length, res.ContentLength);
                }
            }
            // Decoding once at the end keeps multi-byte UTF-8 characters that straddle two reads
            // intact.
            return Encoding.UTF8.GetString(ms.ToArray());
        }
    }
}
