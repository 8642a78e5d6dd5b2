/*
 * Formats one fixed DateTime in each pattern and converts second counts and Unix timestamps. It
 * also checks that getMilliscond counts from 1970-01-01 08:00, and sets and reads the server
 * clock.
 */
using System;
using Valvobex.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J16 dates and server clock
    public class DateUtilsTests
    {
        [Fact]
        public void formatsAndConvertsTimes()
        {
            DateTime d = new DateTime(2026, 3, 4, 5, 6, 7, 8);
            Assert.Equal("2026-03-04 05:06:07", DateUtils.getTimeStr(d));
            Assert.Equal("03-04 05:06:07", DateUtils.getTimeStrNoYear(d));
            Assert.Equal("05:06:07.008", DateUtils.getTimeStrMs(d));
            Assert.Equal("2026-03-04 05:06:07.008", DateUtils.getTimeStrMs1(d));
            Assert.Equal("20260304 050607", DateUtils.getTimeStr2(d));
            Assert.Equal("20260304", DateUtils.getTimeStr2_1(d));
            Assert.Equal("20260304_050607", DateUtils.getTimeStr2_2(d));
            // 90001 s = 25 h 0 min 1 s; hours do not wrap at 24.
            Assert.Equal("25:00:01", DateUtils.getTime(90001));

            // The 8 ms are removed first because the timestamp holds whole seconds; getTimeStr
            // takes milliseconds, hence ts * 1000.
            long ts = DateUtils.DateTimeToUnixTimestamp(d.AddMilliseconds(-8));
            Assert.Equal(d.AddMilliseconds(-8), DateUtils.UnixTimestampToDateTime(ts));
            Assert.Equal("2026-03-04 05:06:07", DateUtils.getTimeStr(ts * 1000));
        }

        [Fact]
        public void millisecondsCountFrom1970At8()
        {
            Assert.Equal(0, DateUtils.getMilliscond(new DateTime(1970, 1, 1, 8, 0, 0)));
            Assert.Equal(1000, DateUtils.getMilliscond("1970-1-1 8:0:1"));
        }

        [Fact]
        public void serverClockKeepsTheSeconds()
        {
            DateUtils.setServerTime("2026-12-13 15:04:37");
            // Only the tens of seconds are compared, leaving room for the clock to advance during
            // the test.
            Assert.StartsWith("2026-12-13 15:04:3", DateUtils.getServerTime());
            // Both separators parse, and a time without seconds reads as :00, giving a 37 s
            // difference.
            Assert.Equal(37, DateUtils.getUTSFromTimeStr("2026/12/13 15:04:37") - DateUtils.getUTSFromTimeStr("2026-12-13 15:04"));
        }
    }
}
