/*
 * Checks that each CryptUtils method returns the frame with its checksum appended, computed over
 * indexes from start up to end. The CRC check values use "123456789", with CRC-16/MODBUS and
 * CRC-32 appended low byte first and CCITT high byte first.
 */
using System.Text;
using Valvobex.geom.utils;
using Valvobex.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J3 frame checksums
    public class CryptUtilsTests
    {
        [Fact]
        public void appendsEveryChecksumToAFrame()
        {
            byte[] frame = { 0x01, 0x02, 0x03, 0xFF };
            // Worked: 1+2+3+0xFF = 0x105, so add8 appends 0x05, add08 its negation 0x100-0x05 =
            // 0xFB, and add16 the full 0x0105 high byte first; 1^2^3^0xFF = 0xFF.
            Assert.Equal(new byte[] { 1, 2, 3, 0xFF, 0x05 }, CryptUtils.add8(frame, 0, 4));
            Assert.Equal(new byte[] { 1, 2, 3, 0xFF, 0xFB }, CryptUtils.add08(frame, 0, 4));
            Assert.Equal(new byte[] { 1, 2, 3, 0xFF, 0xFF }, CryptUtils.xor8(frame, 0, 4));
            Assert.Equal(new byte[] { 1, 2, 3, 0xFF, 0x01, 0x05 }, CryptUtils.add16(frame, 0, 4));

            byte[] check = Encoding.ASCII.GetBytes("123456789");
            byte[] modbus = CryptUtils.crc16(check, 0, 9);
            Assert.Equal(0x4B37, modbus[9] | modbus[10] << 8);
            byte[] ccitt = CryptUtils.crc16CCITT(check, 0, 9);
            Assert.Equal(0x29B1, ccitt[9] << 8 | ccitt[10]);
            // CRC-32 (IEEE) of "123456789" is 0xCBF43926, appended low byte first
            byte[] crc32 = CryptUtils.crc32(check, 0, 9);
            Assert.Equal(new byte[] { 0x26, 0x39, 0xF4, 0xCB }, new[] { crc32[9], crc32[10], crc32[11], crc32[12] });

            // NovAtel's CRC32 starts at 0 with no final inversion
            Assert.Equal(0x2DFD2D88UL, CRC32.CalculateBlockCRC32(9, check));
            Assert.Equal(new byte[] { 1, 6, 2, 0xF7 }, GlsbUtils.getCmd("1"));
            Assert.Null(GlsbUtils.getCmd("256"));
        }

        [Fact]
        public void startSkipsAHeaderThatStaysInTheFrame()
        {
            // Start 1 leaves 0xAA out of the sum, 1+2+3 = 6, yet keeps it in the output.
            Assert.Equal(new byte[] { 0xAA, 1, 2, 3, 6 }, CryptUtils.add8(new byte[] { 0xAA, 1, 2, 3 }, 1, 4));
            byte[] frame = Encoding.ASCII.GetBytes("#123456789");
            byte[] crc32 = CryptUtils.crc32(frame, 1, 10);
            // Ten frame bytes plus four CRC bytes; '#' is skipped, so the CRC matches the nine
            // digits' CRC.
            Assert.Equal(14, crc32.Length);
            Assert.Equal((byte)'#', crc32[0]);
            Assert.Equal(new byte[] { 0x26, 0x39, 0xF4, 0xCB }, new[] { crc32[10], crc32[11], crc32[12], crc32[13] });
            byte[] modbus = CryptUtils.crc16(frame, 1, 10);
            Assert.Equal(0x4B37, modbus[10] | modbus[11] << 8);
        }
    }
}
