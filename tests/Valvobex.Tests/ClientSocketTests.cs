using System.Net;
using System.Net.Sockets;
using Valvobex.net.socket;
using Valvobex.net.socket.server.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J12 TCP client
    public class ClientSocketTests
    {
        class MsgHandle : IClientMsgHandle
        {
            public byte[] last;
            public void packData(byte[] bytes, int len, IPEndPoint point)
            {
                byte[] copy = new byte[len];
                System.Array.Copy(bytes, copy, len);
                last = copy;
            }
        }

        class Transmitter : IDataTransmitter
        {
            public byte[] next = { 0xB1, 0xB2 };
            public int oks;
            public byte[] getNextVO() { byte[] b = next; next = null; return b; }
            public void dataOK() { oks++; }
        }

        [Fact]
        public void sendsQueuedAndTransmittedFramesAndHandsOnAnswers()
        {
            int port = PortUtils.getValidPort();
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            MsgHandle handle = new MsgHandle();
            ClientSocket client = new ClientSocket(handle);
            bool connected = false;
            client.addEventListener("socket_connect", () => connected = true);
            client.connect("127.0.0.1", port);
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                Assert.True(Wait.until(() => connected && client.isConnected()));
                NetworkStream stream = peer.GetStream();
                stream.ReadTimeout = 5000;

                client.send(new byte[] { 0xA1, 0xA2, 0xA3 });
                Assert.Equal(new byte[] { 0xA1, 0xA2, 0xA3 }, Wait.read(stream, 3));
                Transmitter transmitter = new Transmitter();
                client.setDataTransmitter(transmitter);
                Assert.Equal(new byte[] { 0xB1, 0xB2 }, Wait.read(stream, 2));
                Assert.True(Wait.until(() => transmitter.oks == 1));

                stream.Write(new byte[] { 0xC1, 0xC2 }, 0, 2);
                Assert.True(Wait.until(() => handle.last != null));
                Assert.Equal(new byte[] { 0xC1, 0xC2 }, handle.last);

                client.destroy();
                Assert.False(client.isConnected());
                Assert.Equal(0, stream.Read(new byte[1], 0, 1));
            }
            listener.Stop();
        }
    }
}
