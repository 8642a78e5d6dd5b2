/*
 * Checks text conversions: upper-case hex dumps joined by spaces, ByteUtils.getBytes low byte
 * first, and binary strings padded to the type's width. It also checks hex parsing that tolerates
 * spaces and returns null on bad or blank input, splitting that keeps or drops empty pieces, and
 * the number and name checks.
 */
using System.Text.RegularExpressions;
using Valvobex.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J2 bytes as text
    public class BytesAsTextTests
    {
        [Fact]
        public void turnsBytesIntoTextAndBack()
        {
            Assert.Equal("0A FF", ByteUtils.trace(new byte[] { 0x0A, 0xFF }));
            Assert.Equal("01 02", ByteUtils.trace(new ByteArray(new byte[] { 1, 2 })));
            // Low byte first: 0x1234 gives 34 12, the reverse of ByteArray's default order.
            Assert.Equal(new byte[] { 0x34, 0x12 }, ByteUtils.getBytes((short)0x1234));
            Assert.Equal(new byte[] { 4, 3, 2, 1 }, ByteUtils.getBytes(0x01020304));
            Assert.Equal(new byte[] { 8, 7, 6, 5, 4, 3, 2, 1 }, ByteUtils.getBytes(0x0102030405060708L));
            Assert.Equal(0x1234, ByteUtils.getShort(ByteUtils.getBytes((short)0x1234)));

            Assert.Equal("00000101", StringUtils.toBinaryStr((byte)5));
            Assert.Equal("1000000000000001", StringUtils.toBinaryStr((ushort)0x8001));
            Assert.Equal("E4 B8 AD", StringUtils.toHexStr("中"));
            // Only the first two bytes are written, without separators.
            Assert.Equal("0102", StringUtils.toHexStr2(new byte[] { 1, 2, 3 }, 2));
            Assert.Equal("中", StringUtils.uncode("\\u4E2D"));
            // Whitespace between tags goes, including the space before </a>, but the space inside
            // the quoted attribute stays.
            Assert.Equal("<a x='1 2'><b/></a>", StringUtils.clearEmpty("<a x='1 2'>\r\n\t<b/> </a>"));
            // 4 equals the UTF-8 length: three bytes for 中 plus one for a.
            Assert.Equal(4, StringUtils.getStrLen("中a"));
            Assert.True(StringUtils.getStrSize("abc", "Arial", 12).Width > 0);
        }

        [Fact]
        public void hexTextWithOrWithoutSpaces()
        {
            Assert.Equal(new byte[] { 0x0A, 0x1B }, StringUtils.toBytes("0A1B"));
            Assert.Equal(new byte[] { 0x0A, 0x1B }, StringUtils.toBytes(" 0A 1B "));
            Assert.Null(StringUtils.toBytes("0A ZZ"));
            Assert.Null(StringUtils.toBytes(" "));
        }

        [Fact]
        public void splitsKeepOrDropEmptyPieces()
        {
            // The empty piece between the two "->" separators is kept.
            Assert.Equal(new[] { "a", "", "b" }, StringUtils.splits("a->->b", "->"));
            // Leading, doubled and trailing commas leave no empty entries.
            Assert.Equal(new[] { "a", "b" }, StringUtils.split(",a,,b,", new Regex(",")));
        }

        [Fact]
        public void numbersAndLegalNames()
        {
            Assert.True(StringUtils.isNum("-1.5"));
            Assert.False(StringUtils.isNum("1a"));
            Assert.False(StringUtils.isNum(""));
            Assert.True(StringUtils.isLegal("dev_01-a"));
            Assert.False(StringUtils.isLegal("dev 01"));
            Assert.False(StringUtils.isLegal(""));
        }
    }
}
