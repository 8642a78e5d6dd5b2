/*
 * Checks the hash and Base64 helpers against known digests and encodings; hex from MD5Utils comes
 * in lower case and hex from ShaUtils.encrypt in upper case.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Valvobex.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J4 hashes and Base64
    public class HashesTests
    {
        [Fact]
        public void digestsAndBase64()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Utils.MD5Encrypt("abc"));
            // HMAC-SHA256 test vector of RFC 4231, case 2
            Assert.Equal("5BDCC146BF60754E6A042426089575C75A003F089D2739839DEC58B964EC3843", ShaUtils.encrypt("Jefe", "what do ya want for nothing?"));
            // Eight characters with no padding means six input bytes, which is the UTF-8 length of
            // the two characters.
            Assert.Equal("5Lit5paH", Base64Utils.encode("中文"));
            Assert.Equal("中文", Base64Utils.decode("5Lit5paH"));
            Assert.Equal("AP8=", Base64Utils.encode(new byte[] { 0, 0xFF }));
            Assert.Equal("中文", Base64Utils.decode(Encoding.ASCII.GetBytes("5Lit5paH")));
            // Input that is not Base64 gives null rather than an exception.
            Assert.Null(Base64Utils.decode("not base64!"));
        }

        [Fact]
        public void oneNetKeysWithTheDecodedBytes()
        {
            string key = Convert.ToBase64String(new byte[] { 0xFF, 0xFE, 0x01 });
            // The key bytes include 0xFF and 0xFE, which are not valid UTF-8, so this digest
            // checks that the raw Base64-decoded bytes serve as the HMAC key.
            Assert.Equal("E3H9zfnET2bb64KadX/gwHk6J+Jy/BkND6ufXLR3LKA=", Convert.ToBase64String(ShaUtils.encryptOneNet(key, "m")));
        }
    }
}
