/*
 * Covers ByteArray: big-endian by default and little-endian with isLittleEndian, and writeUTF as a
 * two-byte length in the current order followed by the bytes. It also covers growth past the
 * starting capacity, reads that stop at the end of the data, cut, byte truncation in writeByte,
 * and a growth step of zero.
 */
using Valvobex.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J1 byte buffer
    public class ByteArrayTests
    {
        [Fact]
        public void writesAndReadsInEitherByteOrder()
        {
            ByteArray big = new ByteArray();
            big.writeInt(0x01020304);
            big.writeShort(-2);
            big.writeFloat(1.5f);
            big.writeDouble(-2.25);
            big.writeLong(0x0102030405060708L);
            big.writeUTF("帧");
            // The first six bytes are 0x01020304 high byte first, then -2 as the short FF FE.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0xFF, 0xFE }, big.clone().readBytes(6).toArray());
            big.position = 0;
            Assert.Equal(0x01020304, big.readInt());
            Assert.Equal(-2, big.readShort());
            Assert.Equal(1.5f, big.readFloat());
            Assert.Equal(-2.25, big.readDouble());
            Assert.Equal(0x0102030405060708L, big.readLong());
            Assert.Equal("帧", big.readUTF());
            Assert.Equal(0, big.bytesAvailable);

            ByteArray little = new ByteArray();
            little.isLittleEndian = true;
            little.writeInt(0x01020304);
            little.writeUTF("ok");
            // The little-endian int gives 4 3 2 1, and "ok" is preceded by its length 2 as the
            // bytes 2 0.
            Assert.Equal(new byte[] { 4, 3, 2, 1, 2, 0, (byte)'o', (byte)'k' }, little.toArray());
            little.position = 0;
            Assert.Equal(0x01020304, little.readInt());
            Assert.Equal("ok", little.readUTF());

            // cut(4) leaves the bytes from index 4 on, dropping the int; writeByte(0x1FF) below
            // keeps only the low byte 0xFF.
            little.cut(4);
            Assert.Equal(new byte[] { 2, 0, (byte)'o', (byte)'k' }, little.toArray());
            little.writeByte(0x1FF);
            Assert.Equal(new byte[] { 2, 0, (byte)'o', (byte)'k', 0xFF }, little.toArray());
        }

        [Fact]
        public void growsPastItsCapacityAndStopsReadsAtTheData()
        {
            ByteArray bytes = new ByteArray(2);
            bytes.writeBytes(new byte[] { 1, 2, 3 });
            Assert.Equal(new byte[] { 1, 2, 3 }, bytes.toArray());

            ByteArray one = new ByteArray();
            one.writeByte(1);
            one.position = 0;
            // readBytes(10) with one byte left returns one byte; from position 5, past the end, it
            // returns an empty result rather than throwing.
            Assert.Equal(1, one.readBytes(10).length);
            one.position = 5;
            Assert.Equal(0, one.readBytes(2).length);
        }

        [Fact]
        public void copiesIntoSmallTargetsAndFromAnOffset()
        {
            ByteArray source = new ByteArray(new byte[] { 1, 2, 3, 4 });
            ByteArray target = new ByteArray(2);
            // The two-byte target grows to hold all four source bytes.
            source.readBytes(target);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, target.toArray());

            ByteArray tail = new ByteArray();
            tail.writeBytes(source, 1);
            Assert.Equal(new byte[] { 2, 3, 4 }, tail.toArray());
        }

        [Fact]
        public void expandStepZeroDoesNotGrow()
        {
            ByteArray bytes = new ByteArray(2);
            bytes.expandStep = 0;
            System.Exception thrown = null;
            // A four-byte write cannot fit capacity 2 with step 0; the test expects
            // ArgumentException and wraps the write in Wait.ends, which must return true.
            Assert.True(Wait.ends(() =>
            {
                try { bytes.writeInt(1); }
                catch (System.Exception e) { thrown = e; }
            }));
            Assert.IsType<System.ArgumentException>(thrown);
        }
    }
}
