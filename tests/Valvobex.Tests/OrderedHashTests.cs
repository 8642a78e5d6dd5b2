/*
 * Checks that iteration runs newest key first and that a key removed during iteration is skipped.
 */
using System.Collections.Generic;
using Valvobex.geom.hash;
using Xunit;

namespace Valvobex.Tests
{
    // J10 ordered hash
    public class OrderedHashTests
    {
        [Fact]
        public void iteratesNewestFirstAndSkipsRemovedKeys()
        {
            Hash hash = new Hash();
            hash.Add("a", 1);
            hash.Add("b", 2);
            hash.Add("c", 3);
            hash.Add("b", 20);
            hash["d"] = 4;
            hash.Remove("c");
            hash.Remove("missing");

            List<string> seen = new List<string>();
            IIterator it = hash.Iterator;
            while (it.MoveNext())
            {
                seen.Add(it.Key + "=" + it.Value);
                hash.Remove("a");
            }
            // Trace: c is already gone, the first step yields d and removes a, the second yields b
            // with its replaced value 20, and a is never reached.
            Assert.Equal(new[] { "d=4", "b=20" }, seen);
            Assert.Equal(2, hash.Count);
            Assert.True(hash.Contains("b"));
            Assert.False(hash.ContainsKey("c"));
            // An absent key reads as null through the indexer.
            Assert.Null(hash["c"]);

            hash.Clear();
            Assert.False(hash.Iterator.MoveNext());
        }
    }
}
