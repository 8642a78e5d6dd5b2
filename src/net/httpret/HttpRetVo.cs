/*
 * Wraps one HTTP request for the loader: init installs onOk and onError as the base complete and
 * error callbacks, and load hands the object to SingleURLLoader. A reply is trimmed to its
 * outermost braces and decoded as Json. It succeeds when retJsonAnyway is set or code is 200, and
 * the caller's callback then runs through UIThread.call with the stored data. Other codes go to
 * onCodeError, which picks a message from the static code table, the reply's msg, or the error
 * tip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valvobex.utils.json;
using Valvobex.components.log;
using Valvobex.components.ui;

namespace Valvobex.net.httpret
{
    class HttpRetVo : LoadItem
    {
        public delegate void CallBack(Json js, object data);

        private CallBack _onOK = null;
        private CallBack _onErr = null;
        private string _okTips = "";
        private string _errTips = "";
        public object data = null;
        public bool needErrorText = true;
        /// <summary>
        /// True until the first query parameter, so the first one gets ? and later ones get &amp;.
        /// </summary>
        private bool _isFirst = true;
        /// <summary>
        /// 是否需要前面切割无用的字符串
        /// </summary>
        public bool needCheckRetStr = true;
        public bool retJsonAnyway = false;

        /// <summary>
        /// Filled by the static init(code, msg); Dictionary.Add throws on a repeated code, so each
        /// code can be registered only once.
        /// </summary>
        private static Dictionary<int, string> _dict = new Dictionary<int, string>();

        public HttpRetVo(bool isUpload, string url, CallBack onOk, CallBack onErr = null, string errTips = "", string okTips = "")
        {
            // An upload request gets an UploadFilesVO at once, so addParam sends every parameter
            // with it instead of in the URL.
            if(isUpload)
                    fileVo = new za.capricorn.net.UploadFilesVO();
            init(url, onOk, onErr, errTips, okTips);
        }

        public HttpRetVo(string url, CallBack onOk, CallBack onErr = null, string errTips = "", string okTips = "")
        {
            init(url, onOk, onErr, errTips, okTips);
        }

        private void init(string url, CallBack onOk, CallBack onErr = null, string errTips = "", string okTips = "")
        {
            this.url = url;
            base.complete = new za.capricorn.net.SingleURLLoader.completeCallBack(this.onOk);
            base.error = new za.capricorn.net.SingleURLLoader.errorCallBack(onError);
            _onOK = onOk;
            _onErr = onErr;
            _okTips = okTips;
            _errTips = errTips;
        }

        public static void init(int code, string msg)
        {
            _dict.Add(code, msg);
        }

        public static void load(string path, Json js, CallBack onOK, object data = null, CallBack onErr = null)
        {
            HttpRetVo vo = new HttpRetVo(path, onOK, onErr);
            vo.data = data;
            vo.setRawJson(js);
            vo.load();
        }

        public static void loadParams(string path, Json js, CallBack onOK, object data = null, CallBack onErr = null)
        {
            HttpRetVo vo = new HttpRetVo(path, onOK, onErr);
            vo.data = data;

            // Each key's value is read with getString and sent as a URL or form parameter.
            ArrayList list = js.getAllKeys();
            foreach (string name in list)
            {
                vo.addParam(name, js.getString(name));
            }
            vo.load();
        }

        public void load()
        {
            za.capricorn.net.SingleURLLoader.load(this);
        }

        public void addParam(string key, string value)
        {
            if (this.fileVo != null)
            {
                fileVo.addParam(key, value);
            }
            else
            {
                if (_isFirst)
                    this.url += "?";
                else
                    this.url += "&";
                _isFirst = false;

                // Only the value is URL-encoded, so addParam("x","1 2") then addParam("y","z")
                // turn url a/b into a/b?x=1+2&y=z.
                this.url += key + "=" + System.Net.WebUtility.UrlEncode(value);
            }
        }

        public void addFile(string key, string file)
        {
            // Created on first use; after that, addParam writes into fileVo, while parameters
            // added before the first addFile stay in the URL.
            if (this.fileVo == null)
                    this.fileVo = new za.capricorn.net.UploadFilesVO();


            this.fileVo.addFile(key, file);
        }


        private void onOk(string s)
        {
            //如果上层指出不需要切，就直接解析json
            if (needCheckRetStr)
            {
                // For example, xx{"code":200}yy becomes {"code":200}. Without a { the start is
                // kept; without a } the string becomes empty.
                s = s.Substring(Math.Max(0, s.IndexOf('{')));
                s = s.Substring(0, s.LastIndexOf('}') + 1);
            }
            Json json = Json.decode(s, false, true);

            if (json != null)
            {
                if (retJsonAnyway || (json.has("code") && json.getInt("code") == 200))
                {
                    if (_onOK != null)
                    {
                        UIThread.call(callOnOK, json);
                    }
                    else
                    {
                        Log.log(_okTips, true);
                    }
                }
                else
                    this.onCodeError(json.getInt("code"), json.getString("msg"));
            }
            else
            {
                Log.log("返回数据有问题", true);
            }
        }

        private void callOnOK(object o)
        {
            _onOK(o as Json, this.data);
            // data is cleared after the callback, so it reaches only one callback per request.
            this.data = null;
        }

        private void callOnErr(object o)
        {
            _onErr(o as Json, this.data);
            this.data = null;
        }


        private void onError(string s)
        {
            Console.WriteLine(s);
            if (_onErr != null)
            {
                // The error text itself is decoded; when decoding gives null, onErr is not called
                // and nothing is logged.
                Json json = Json.decode(s, false, true);
                if (json != null)
                {
                    UIThread.call(callOnErr, json);
                }
            }
            else
                Log.log(_errTips, true);
        }

        private void onCodeError(int code, string msg)
        {
            string outS = "";
            if (_dict.ContainsKey(code))
            {
                Log.log(outS = _dict[code], true);
            }
            else
            {
                Log.log(outS = (msg != null && msg != "") ? msg : _errTips, true);
            }

            // onErr gets a new Json holding only msg, and only when needErrorText is set, a
            // message exists and onErr was given; otherwise the server msg is printed.
            if (needErrorText && outS != "" && _onErr != null)
            {
                Json rootJson = new Json();
                rootJson.put("msg", outS);
                UIThread.call(callOnErr, rootJson);
            }
            else
                Console.WriteLine(msg);
        }

    }

}
