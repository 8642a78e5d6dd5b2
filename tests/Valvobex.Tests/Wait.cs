using System;
using System.Net.Sockets;
using System.Threading;

// The library keeps global state (PortUtils' counter, UEvent.currentTarget, SDispatcher): run the
// test classes one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Valvobex.Tests
{
    static class Wait
    {
        /// <summary>Polls cond every 10 ms for up to ms milliseconds.</summary>
        public static bool until(Func<bool> cond, int ms = 10000)
        {
            for (int waited = 0; waited < ms; waited += 10)
            {
                if (cond()) return true;
                Thread.Sleep(10);
            }
            return cond();
        }

        /// <summary>Runs action on a background thread; false when it has not returned within ms.</summary>
        public static bool ends(Action action, int ms = 5000)
        {
            Thread thread = new Thread(() => action()) { IsBackground = true };
            thread.Start();
            return thread.Join(ms);
        }

        /// <summary>Reads exactly len bytes from the stream.</summary>
        public static byte[] read(NetworkStream stream, int len)
        {
            byte[] buf = new byte[len];
            for (int got = 0; got < len;) got += stream.Read(buf, got, len - got);
            return buf;
        }
    }
}
