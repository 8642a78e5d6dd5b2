/*
 * Runs a TcpServer on a free local port with a factory that creates one Handle per session and
 * keeps the last one. A TcpClient then drives it: bytes in, direct writes and broadcasts out, idle
 * checks and close.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using Valvobex.net.socket.server.utils;
using Valvobex.net.socket.tcp.server;
using Valvobex.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J11 TCP server
    public class TcpServerTests
    {
        class Handle : ISocketHandle
        {
            public Session session;
            public List<byte> received = new List<byte>();
            public bool closed, idled;
            public void setSession(Session session) { this.session = session; }
            /// <summary>
            /// The list is locked because the server calls bytesReady while the test polls it.
            /// </summary>
            public void bytesReady(ByteArray bytes) { lock (received) received.AddRange(bytes.toArray()); }
            public void idle() { idled = true; }
            public void close() { closed = true; }
        }

        class Factory : ITSFactory
        {
            public Handle handle;
            public ISocketHandle getRecvHandle(Session session) { return handle = new Handle(); }
        }

        [Fact]
        public void servesASessionPerClient()
        {
            int port = PortUtils.getValidPort();
            Factory factory = new Factory();
            TcpServer server = new TcpServer();
            server.setFactory(factory);
            Assert.True(server.listen("127.0.0.1", port));
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 5000;
                stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
                // Bytes arrive asynchronously, so the test polls until the factory has made a
                // Handle and all three bytes are in.
                Assert.True(Wait.until(() => factory.handle != null && factory.handle.received.Count == 3));
                Assert.Equal(new byte[] { 1, 2, 3 }, factory.handle.received.ToArray());
                Assert.Equal(1, server.getNum());

                factory.handle.session.write(new byte[] { 9, 8 });
                Assert.Equal(new byte[] { 9, 8 }, Wait.read(stream, 2));
                server.broadcast(new byte[] { 7 });
                Assert.Equal(new byte[] { 7 }, Wait.read(stream, 1));

                long later = DateUtils.getNowTicks() + 61 * 1000;
                // 61 × 1000 past now lies beyond the idle limit; a session with a handle passes
                // the idle event on to it and returns false.
                Assert.False(factory.handle.session.checkIdle(later));
                Assert.True(factory.handle.idled);
                Session bare = new Session(client.Client);
                Assert.False(bare.checkIdle(DateUtils.getNowTicks()));
                // A session with no handle returns true once it is past the limit, and false at
                // the current time.
                Assert.True(bare.checkIdle(later));

                server.close();
                // close reaches the session's handle and brings the count to zero.
                Assert.True(factory.handle.closed);
                Assert.Equal(0, server.getNum());
            }
        }
    }
}
