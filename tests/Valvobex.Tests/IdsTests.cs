/*
 * Checks ids and random values by their form: hex patterns, a numeric range and a counter that
 * starts at 1.
 */
using System.Text.RegularExpressions;
using Valvobex.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J5 ids and randoms
    public class IdsTests
    {
        [Fact]
        public void idsAndRandomsHaveTheirForms()
        {
            string uuid = UUID.get();
            Assert.Matches("^[0-9a-f]{32}$", uuid);
            Assert.NotEqual(uuid, UUID.get());

            UniqueID ids = new UniqueID();
            // Each read of id returns the next number, so the two reads give 1 and then 2.
            Assert.Equal(1, ids.id);
            Assert.Equal(2, ids.id);

            Assert.Matches("^[0-9a-f]{5,8}$", RandomUtils.getRandomStr());
            double r = MathUtils.getRandom(2, 3);
            Assert.True(r >= 2 && r < 3);
            Assert.Matches("^00(:[0-9A-F]{2}){5}$", NetUtils.getRandomMAC());
        }
    }
}
