/*
 * Compresses strings and byte arrays with raw Deflate and carries the result as Base64 text, and
 * reverses the process. DecompressString Base64-decodes, inflates and reads UTF-8, and
 * GetDatasetByString loads that text into a DataSet as XML. Compress and Decompress do the stream
 * work on in-memory buffers. The string methods map null or empty input to an empty string in both
 * directions.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

namespace Valvobex.utils.zip
{
    /// <summary>
    /// 封装Microsoft.NET提供的Deflate压缩算法，主要用来解决普通字符串的压缩
    /// </summary>
    class Deflate
    {
        /// <summary>
        /// 压缩字符串
        /// </summary>
        /// <param name="rawString"></param>
        /// <returns></returns>
        public static string CompressString(string rawString)
        {
            // Null or empty text gives "", which DecompressString maps back to "" without running
            // any stream code.
            if (string.IsNullOrEmpty(rawString) || rawString.Length == 0)
            {
                return "";
            }
            else
            {
                byte[] rawData = System.Text.Encoding.UTF8.GetBytes(rawString);
                byte[] zippedData = Deflate.Compress(rawData);
                return Convert.ToBase64String(zippedData);
            }
        }
        /// <summary>
        /// 根据二进制流压缩
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string CompressByte(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return "";
            byte[] zippedData = Deflate.Compress(bytes);
            return Convert.ToBase64String(zippedData);
        }
        /// <summary>
        /// 压缩数据
        /// </summary>
        /// <param name="rawData"></param>
        /// <returns></returns>
        private static byte[] Compress(byte[] rawData)
        {
            MemoryStream ms = new MemoryStream();
            // leaveOpen is true because closing the Deflate stream writes its final block. ms has
            // to stay readable after that for ToArray; reading it before Close would miss the last
            // compressed bytes.
            DeflateStream compressedzipStream = new DeflateStream(ms, CompressionMode.Compress, true);
            compressedzipStream.Write(rawData, 0, rawData.Length);
            compressedzipStream.Close();
            return ms.ToArray();
        }

        /// <summary>
        /// 把字符串解压成数据集
        /// </summary>
        /// <param name="Value">经过压缩的数据集字符串</param>
        /// <returns>返回的数据集对象</returns>
        public static DataSet GetDatasetByString(string Value)
        {
            DataSet Ds = new DataSet();
            string st = DecompressString(Value);

            StringReader Sr = new StringReader(st);
            XmlReaderSettings settings = new XmlReaderSettings();
            // With DTDs prohibited, the reader throws on any DOCTYPE declaration, and a null
            // XmlResolver stops it from loading external resources.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (XmlReader xr = XmlReader.Create(Sr, settings))
            {
                // ReadXml uses an inline schema if the text contains one and otherwise infers
                // tables and columns from the elements.
                Ds.ReadXml(xr);
            }
            return Ds;
        }

        /// <summary>
        /// 解压数据集的字符串
        /// </summary>
        /// <param name="zippedString"></param>
        /// <returns></returns>
        public static string DecompressString(string zippedString)
        {
            if (string.IsNullOrEmpty(zippedString) || zippedString.Length == 0)
            {
                return "";
            }
            else
            {
                // FromBase64String throws on text that is not valid Base64, and that exception
                // passes to the caller.
                byte[] zippedData = Convert.FromBase64String(zippedString);
                return System.Text.Encoding.UTF8.GetString(Decompress(zippedData));
            }
        }
        /// <summary>
        /// 解压数据
        /// </summary>
        /// <param name="zippedData"></param>
        /// <returns></returns>
        public static byte[] Decompress(byte[] zippedData)
        {
            MemoryStream ms = new MemoryStream(zippedData);
            DeflateStream compressedzipStream = new DeflateStream(ms, CompressionMode.Decompress);
            MemoryStream outBuffer = new MemoryStream();
            // Inflates in 1024-byte blocks until Read returns 0, so the output size need not be
            // known in advance.
            byte[] block = new byte[1024];
            while (true)
            {
                int bytesRead = compressedzipStream.Read(block, 0, block.Length);
                if (bytesRead <= 0)
                    break;
                else
                    outBuffer.Write(block, 0, bytesRead);
            }
            compressedzipStream.Close();
            return outBuffer.ToArray();
        }
    }
}
