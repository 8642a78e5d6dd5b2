/*
 * Starts echo through RunUtils, reads its output and then checks the administrator test.
 */
using System.Diagnostics;
using Valvobex.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J20 processes
    public class ProcessesTests
    {
        [Fact]
        public void runsAProgramAndReadsItsOutput()
        {
            using (Process p = RunUtils.run("/bin/echo", "frame ok", true))
            {
                // Reading the output to the end before WaitForExit keeps a full pipe from stalling
                // the child process.
                Assert.Equal("frame ok\n", p.StandardOutput.ReadToEnd());
                p.WaitForExit();
            }
            // Mono counts root as the administrator
            Assert.Equal(System.Environment.UserName == "root", RunUtils.isManager());
        }
    }
}
