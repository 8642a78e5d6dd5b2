/*
 * Collects form fields and file paths in call order, duplicates included, and toBytes turns them
 * into a multipart/form-data body. All fields come first, then all files; each part opens with
 * --boundary and the body closes with --boundary--. The boundary given must match the one in the
 * request's Content-Type.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace za.capricorn.net
{
    /// <summary>
    /// 上传的表单字段和文件，SingleURLLoader 把它们写成 multipart/form-data 请求体
    /// </summary>
    class UploadFilesVO
    {
        private List<KeyValuePair<string, string>> _params = new List<KeyValuePair<string, string>>();
        private List<KeyValuePair<string, string>> _files = new List<KeyValuePair<string, string>>();

        public UploadFilesVO()
        {
        }

        public void addParam(string key, string value)
        {
            _params.Add(new KeyValuePair<string, string>(key, value));
        }

        public void addFile(string key, string file)
        {
            _files.Add(new KeyValuePair<string, string>(key, file));
        }

        /// <summary>
        /// 按 boundary 生成请求体：先字段，后文件
        /// </summary>
        public byte[] toBytes(string boundary)
        {
            MemoryStream ms = new MemoryStream();
            foreach (KeyValuePair<string, string> item in _params)
            {
                // Example: field id=7 with boundary B writes --B, CRLF, a Content-Disposition line
                // naming "id", a blank line, then 7 and CRLF, all in UTF-8.
                write(ms, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + item.Key + "\"\r\n\r\n" + item.Value + "\r\n");
            }
            foreach (KeyValuePair<string, string> item in _files)
            {
                write(ms, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + item.Key + "\"; filename=\"" + Path.GetFileName(item.Value) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                // Files are read whole only at this point; a missing path throws here, and
                // SingleURLLoader reports that through error.
                byte[] bytes = File.ReadAllBytes(item.Value);
                ms.Write(bytes, 0, bytes.Length);
                write(ms, "\r\n");
            }
            write(ms, "--" + boundary + "--\r\n");
            return ms.ToArray();
        }

        private static void write(MemoryStream ms, string s)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            ms.Write(bytes, 0, bytes.Length);
        }
    }
}
