/*
 * Round-trips Json through encode and decode, covering key order, escaping, nested objects and
 * arrays, nulls, culture-independent decimals, refusal of broken text and pretty printing.
 */
using System.Collections;
using System.Globalization;
using System.Threading;
using Valvobex.utils.json;
using Xunit;

namespace Valvobex.Tests
{
    // J6 JSON
    public class JsonTests
    {
        [Fact]
        public void encodesAndDecodesInKeyOrder()
        {
            Json js = new Json();
            js.put("name", "a\"b\\c\n");
            js.put("n", 5);
            js.put("ok", true);
            js.put("arr", new ArrayList { 1, "x", null });
            Json child = new Json();
            child.put("k", 2L);
            js.put("child", child);
            js.putNull("none");

            string text = Json.encode(js);
            // Keys stay in put order; the quote, backslash and newline are escaped, and the long
            // 2L prints as a plain 2.
            Assert.Equal("{\"name\":\"a\\\"b\\\\c\\n\",\"n\":5,\"ok\":true,\"arr\":[1,\"x\",null],\"child\":{\"k\":2},\"none\":null}", text);
            // With escaping turned off the value is written raw, as the first 16 characters show.
            Assert.Equal("{\"name\":\"a\"b\\c\n\"", Json.encode(js, false).Substring(0, 16));

            Json back = Json.decode(text);
            Assert.Equal("a\"b\\c\n", back.getString("name"));
            Assert.Equal(5, back.getInt("n"));
            Assert.True(back.getBoolean("ok"));
            Assert.Equal(3, back.getArray("arr").Count);
            Assert.Equal(2, back.getJson("child").getLong("k"));
            Assert.True(back.has("none"));
            // has is true for a key added with putNull, whose value then reads as null.
            Assert.Null(back.get("none"));
            Assert.Equal(new ArrayList { "name", "n", "ok", "arr", "child", "none" }, back.getAllKeys());
        }

        [Fact]
        public void aBackslashBeforeAnEscapedCharacterSurvivesBothWays()
        {
            Json js = new Json();
            js.put("q", "a\\\"b");
            js.put("n", "c\\\n");
            string text = Json.encode(js);
            // The backslash is doubled first and the quote or newline is escaped after it, which
            // gives three backslashes before each.
            Assert.Equal("{\"q\":\"a\\\\\\\"b\",\"n\":\"c\\\\\\n\"}", text);
            Json back = Json.decode(text);
            Assert.Equal("a\\\"b", back.getString("q"));
            Assert.Equal("c\\\n", back.getString("n"));
        }

        [Fact]
        public void decimalsKeepTheirPointInACommaCulture()
        {
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            // de-DE would write 1.5 as "1,5", so this checks that encode and decode use a point in
            // any culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Json js = new Json();
                js.put("v", 1.5);
                js.put("arr", new ArrayList { 0.25 });
                Assert.Equal("{\"v\":1.5,\"arr\":[0.25]}", Json.encode(js));
                Assert.Equal(1.5, Json.decode("{\"v\":1.5}").getDouble("v"));
            }
            finally
            {
                // Restoring the culture keeps it from leaking into later tests on this thread.
                Thread.CurrentThread.CurrentCulture = before;
            }
        }

        [Fact]
        public void decodesSpacedTextAndArraysAndRefusesBrokenText()
        {
            Json spaced = Json.decode("{ \"a\" : [ 1 , { \"b\" : \"x y\" } ] }", true);
            Assert.Equal("x y", (spaced.getArray("a")[1] as Json).getString("b"));
            Json top = Json.decode("[1,2,3]");
            Assert.True(top.isArray);
            Assert.Equal(3, top.getArrLen());
            // A missing value, a missing colon and an unterminated string each give null rather
            // than an exception.
            Assert.Null(Json.decode("{\"a\":"));
            Assert.Null(Json.decode("{\"a\" 1}"));
            Assert.Null(Json.decode("{\"a\":\"open}", true));
        }

        [Fact]
        public void refusesASpaceBeforeAClosingBracketWithoutHanging()
        {
            // The slots start out non-null, so the all-null result shows that each decode returned
            // null.
            Json[] got = { new Json(), new Json(), new Json() };
            // Wait.ends must report that the block finished, so a decode that loops makes the
            // assertion fail.
            Assert.True(Wait.ends(() =>
            {
                got[0] = Json.decode("{\"a\":\"x\" }");
                got[1] = Json.decode("{\"a\":{\"b\":1} }");
                got[2] = Json.decode("[\"a\" ]");
            }));
            Assert.Equal(new Json[3], got);
        }

        [Fact]
        public void encodesBooleansInArraysInLowerCase()
        {
            Json js = new Json();
            js.put("arr", new ArrayList { 1, "two", false });
            // false is written as "false", not as the "False" that bool.ToString gives.
            Assert.Equal("{\"arr\":[1,\"two\",false]}", Json.encode(js));
        }

        [Fact]
        public void beautifiesAsTextOrHtml()
        {
            Json js = Json.decode("{\"a\":1,\"b\":[2]}");
            // Each level indents by four spaces, and arrays open on the line of their key.
            Assert.Equal("{\n    \"a\":1,\n    \"b\":[\n        2\n    ]\n}", js.beautify().ToString());
            // The HTML form puts each line in p tags and indents with &nbsp;.
            Assert.Contains("<p>&nbsp;&nbsp;&nbsp;&nbsp;\"a\"", js.beautify(true).ToString());
        }
    }
}
