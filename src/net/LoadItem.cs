/*
 * Bundles one request for SingleURLLoader: the target url, its completion, error and progress
 * callbacks, the HTTP method (POST by default), cookie and retry flags, an optional UploadFilesVO
 * and an optional Json payload. The full constructor fills every public field except isError,
 * while the parameterless one keeps the initializer defaults.
 */
using Valvobex.utils.json;
using za.capricorn.net;

namespace Valvobex.net
{
    class LoadItem
    {
        public string url;
        public SingleURLLoader.completeCallBack complete = null;
        public SingleURLLoader.errorCallBack error = null;
        public SingleURLLoader.progressCallBack progress = null;
        public string method = "POST";
        public bool needCookie = true;

        private Json _rawJson = null;
        public UploadFilesVO fileVo = null;
        public bool needRetry = false;
        /// <summary>
        /// Neither constructor sets this; it starts false.
        /// </summary>
        public bool isError = false;
        public LoadItem()
        {
        }

        /// <summary>
        /// Unlike the field initializer, method has no default here, so whatever is passed, null
        /// included, replaces "POST"; the optional parameters match the field defaults.
        /// </summary>
        public LoadItem(string url, SingleURLLoader.completeCallBack funcComplete, SingleURLLoader.errorCallBack funcError,  SingleURLLoader.progressCallBack progress, string method, UploadFilesVO fileVo = null,bool needCookie = true ,  bool needRetry=false){
            this.needCookie = needCookie;
            this.url = url;
            this.complete = funcComplete;
            this.error = funcError;
            this.progress = progress;
            this.method = method;
            this.needRetry = needRetry;
            this.fileVo = fileVo;
        }

        /// <summary>
        /// Stores the request's Json, which SingleURLLoader sends as the application/json body.
        /// </summary>
        public void setRawJson(Json json)
        {
            _rawJson = json;
        }

        public Json getRawJson()
        {
            return _rawJson;
        }
    }
}
