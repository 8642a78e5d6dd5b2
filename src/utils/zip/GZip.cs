/*
 * Follows the same scheme as the Deflate wrapper, but in the GZip format, which adds a header and
 * a CRC trailer around the compressed data. Text from one of the two therefore cannot be read by
 * the other. Strings go through UTF-8, then GZip, then Base64, and come back the same way, and
 * GetDatasetByString loads the result as XML.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Xml;

namespace Valvobex.utils.zip
{
    /// <summary>
    /// 封装Microsoft .Net提供的Gzip压缩算法
    /// </summary>
    class GZip
    {
        /// <summary>
        /// 压缩字符串
        /// </summary>
        /// <param name="rawString"></param>
        /// <returns></returns>
        public static string CompressString(string rawString)
        {
            // Null or empty text gives "", and DecompressString maps "" back to "" without
            // decompressing.
            if (string.IsNullOrEmpty(rawString) || rawString.Length == 0)
            {
                return "";
            }
            else
            {
                byte[] rawData = System.Text.Encoding.UTF8.GetBytes(rawString);
                byte[] zippedData = Compress(rawData);
                return Convert.ToBase64String(zippedData);
            }
        }
        /// <summary>
        /// 压缩数据
        /// </summary>
        /// <param name="rawData"></param>
        /// <returns></returns>
        public static byte[] Compress(byte[] rawData)
        {
            MemoryStream ms = new MemoryStream();
            // leaveOpen keeps ms usable after Close, which writes the final block and the GZip
            // trailer, so ToArray has to come after it.
            GZipStream compressedzipStream = new GZipStream(ms, CompressionMode.Compress, true);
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
            // As in the Deflate wrapper, DOCTYPE declarations are refused and no external
            // resources are resolved.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (XmlReader xr = XmlReader.Create(Sr, settings))
            {
                Ds.ReadXml(xr);
            }
            return Ds;
        }

        /// <summary>
        /// 解压字符串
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
                // Invalid Base64 throws here, and data without a GZip header throws once the
                // stream is read.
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
            GZipStream compressedzipStream = new GZipStream(ms, CompressionMode.Decompress);
            MemoryStream outBuffer = new MemoryStream();
            // Reads 1024 bytes at a time until Read returns 0, collecting all output in outBuffer.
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
