/*
 * Round-trips an XML string with Chinese text through Deflate and GZip, as strings and as bytes,
 * and checks the gzip magic bytes and empty or null input. It also loads compressed XML into a
 * DataSet, where each <row> becomes a row of table "row".
 */
using System.Data;
using System.Text;
using Valvobex.utils.zip;
using Xunit;

namespace Valvobex.Tests
{
    // J7 compression
    public class CompressionTests
    {
        const string XML = "<root><row><id>1</id><name>泵</name></row><row><id>2</id><name>阀</name></row></root>";

        [Fact]
        public void deflateAndGzipBothWays()
        {
            Assert.Equal(XML, Deflate.DecompressString(Deflate.CompressString(XML)));
            Assert.Equal(XML, GZip.DecompressString(GZip.CompressString(XML)));
            byte[] raw = Encoding.UTF8.GetBytes(XML);
            // CompressByte returns Base64 text, so it is decoded before Decompress.
            Assert.Equal(raw, Deflate.Decompress(System.Convert.FromBase64String(Deflate.CompressByte(raw))));
            byte[] gz = GZip.Compress(raw);
            Assert.Equal(new byte[] { 0x1F, 0x8B }, new[] { gz[0], gz[1] });
            Assert.Equal(raw, GZip.Decompress(gz));
            Assert.Equal("", Deflate.CompressString(""));
            Assert.Equal("", GZip.DecompressString(null));
        }

        [Fact]
        public void dataSetFromCompressedXml()
        {
            DataSet ds = Deflate.GetDatasetByString(Deflate.CompressString(XML));
            Assert.Equal(2, ds.Tables["row"].Rows.Count);
            Assert.Equal("阀", ds.Tables["row"].Rows[1]["name"]);
            // DataSet columns read from this XML are strings, so id is "1".
            Assert.Equal("1", GZip.GetDatasetByString(GZip.CompressString(XML)).Tables["row"].Rows[0]["id"]);
        }
    }
}
