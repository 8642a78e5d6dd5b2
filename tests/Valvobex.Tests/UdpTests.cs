/*
 * Connects two Udp endpoints on free local ports and passes datagrams both ways, counting the
 * "sock_tips_change" events that reach the dispatcher.
 */
using System.Net;
using Valvobex.events;
using Valvobex.net.socket;
using Valvobex.net.socket.server.udp;
using Valvobex.net.socket.server.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J13 UDP endpoint
    public class UdpTests
    {
        [Fact]
        public void exchangesDatagramsAndBroadcastsToSendersSeen()
        {
            int portA = PortUtils.getValidPort(), portB = PortUtils.getValidPort();
            Udp a = new Udp(), b = new Udp();
            MsgHandle inA = new MsgHandle(), inB = new MsgHandle();
            a.setRecv(inA);
            b.setRecv(inB);
            int tips = 0;
            EventDispatcher.Callback onTips = () => tips++;
            SDispatcher.addEventListener("sock_tips_change", onTips);
            try
            {
                // a binds portA and sends to portB; b's remote port 1 is not used in this test,
                // since b answers by broadcast or to an explicit target.
                Assert.True(a.connect("127.0.0.1", "127.0.0.1", portA, portB));
                Assert.True(b.connect("127.0.0.1", "127.0.0.1", portB, 1));

                a.send(new byte[] { 1, 2 });
                Assert.True(Wait.until(() => inB.last != null));
                Assert.Equal(new byte[] { 1, 2 }, inB.last);
                Assert.Equal(portA, inB.from.Port);
                // Receiving from a makes b count one sender, and that set is where b's broadcast
                // goes.
                Assert.Equal(1, b.getNum());
                Assert.True(tips >= 1);

                b.broadcast(new byte[] { 3 });
                Assert.True(Wait.until(() => inA.last != null));
                Assert.Equal(new byte[] { 3 }, inA.last);

                // last is cleared so the wait sees only the next datagram.
                inA.last = null;
                b.send("127.0.0.1", portA, new byte[] { 4 });
                Assert.True(Wait.until(() => inA.last != null));
                Assert.Equal(new byte[] { 4 }, inA.last);

                // a datagram past 1024 bytes comes through whole
                inA.last = null;
                b.send("127.0.0.1", portA, new byte[2000]);
                Assert.True(Wait.until(() => inA.last != null));
                Assert.Equal(2000, inA.last.Length);
            }
            finally
            {
                // Removing the listener in finally keeps later dispatches from touching this
                // test's counter.
                SDispatcher.removeEventListener("sock_tips_change", onTips);
                a.close();
                b.close();
            }
            // close empties b's list of senders.
            Assert.Equal(0, b.getNum());
        }
    }
}
