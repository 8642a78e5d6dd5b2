/*
 * Runs ClientSocket against a plain TcpListener on a free loopback port. The cases cover sending
 * queued frames and a frame pulled from an IDataTransmitter, passing received bytes to its
 * handler, and closing on destroy. They also cover the reconnect watcher under pause, resume and
 * closeManually, destroy while megabytes are still queued, and a valid connect after an address
 * that fails to parse. The client works on its own threads, so results are polled with Wait.until.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Valvobex.net.socket;
using Valvobex.net.socket.server.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J12 TCP client
    public class ClientSocketTests
    {
        /// <summary>
        /// Hands out its frame on the first getNextVO call and null afterwards, counting each
        /// dataOK.
        /// </summary>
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
                // Accepting on the listener side does not mean the client has noticed yet, so both
                // the event and isConnected are awaited.
                Assert.True(Wait.until(() => connected && client.isConnected()));
                NetworkStream stream = peer.GetStream();
                // Reads below fail after 5 s instead of hanging when the bytes never come.
                stream.ReadTimeout = 5000;

                client.send(new byte[] { 0xA1, 0xA2, 0xA3 });
                Assert.Equal(new byte[] { 0xA1, 0xA2, 0xA3 }, Wait.read(stream, 3));
                Transmitter transmitter = new Transmitter();
                // With nothing queued, setting the transmitter makes the client pull B1 B2 and
                // call dataOK once once it is sent.
                client.setDataTransmitter(transmitter);
                Assert.Equal(new byte[] { 0xB1, 0xB2 }, Wait.read(stream, 2));
                Assert.True(Wait.until(() => transmitter.oks == 1));

                stream.Write(new byte[] { 0xC1, 0xC2 }, 0, 2);
                Assert.True(Wait.until(() => handle.last != null));
                Assert.Equal(new byte[] { 0xC1, 0xC2 }, handle.last);

                client.destroy();
                Assert.False(client.isConnected());
                // Read returning 0 shows the peer saw destroy close the connection.
                Assert.Equal(0, stream.Read(new byte[1], 0, 1));
            }
            listener.Stop();
        }

        [Fact]
        public void reconnectsAfterADropUnlessPausedOrClosedManually()
        {
            int port = PortUtils.getValidPort();
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            ClientSocket client = new ClientSocket(new MsgHandle());
            int connects = 0, closes = 0;
            client.addEventListener("socket_connect", () => connects++);
            client.addEventListener("socket_close", () => closes++);
            client.reconnectCheckInterval = 20;
            // the watcher is started once connected, so that only one runs
            client.checkOpen(false, 0);
            client.connect("127.0.0.1", port);
            TcpClient first = listener.AcceptTcpClient();
            Assert.True(Wait.until(() => connects == 1));
            client.pause();
            // The watcher is switched on only now, while paused, after the first connection is up.
            client.checkOpen(true, 0);
            first.Close();
            Thread.Sleep(300);
            // While paused, no new connection is pending 300 ms after the peer drops.
            Assert.False(listener.Pending());

            client.resume();
            Assert.True(Wait.until(() => listener.Pending()));
            TcpClient second = listener.AcceptTcpClient();
            Assert.True(Wait.until(() => connects == 2 && client.isConnected()));
            // One close event for the one drop; the reconnect raised the second connect event.
            Assert.Equal(1, closes);

            client.closeManually();
            Thread.Sleep(300);
            // After closeManually nothing is pending and connects is still 2.
            Assert.False(listener.Pending());
            Assert.Equal(2, connects);
            client.destroy();
            second.Close();
            listener.Stop();
        }

        [Fact]
        public void destroyWhileASendIsInFlightLeavesTheProgramRunning()
        {
            // the test host lives on past an exception on a pool thread, where a program ends: so
            // this test assembly runs the case as a program of its own (Program.Main)
            Process run = Process.Start(new ProcessStartInfo("mono", "\"" + new Uri(typeof(ClientSocketTests).Assembly.CodeBase).LocalPath + "\"") { UseShellExecute = false });
            // The run must end within 30 s with exit code 0.
            Assert.True(run.WaitForExit(30000));
            Assert.Equal(0, run.ExitCode);
        }

        /// <summary>destroy() while 20 frames of 1 MB are queued for a peer that never reads.</summary>
        internal static void destroyWhileSending()
        {
            int port = PortUtils.getValidPort();
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            ClientSocket client = new ClientSocket(new MsgHandle());
            client.connect("127.0.0.1", port);
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                Wait.until(() => client.isConnected());
                // Twenty 1 MB frames to a peer that never reads fill the socket buffers, so sends
                // are still in flight when destroy is called.
                for (int i = 0; i < 20; i++) client.send(new byte[1024 * 1024]);
                Thread.Sleep(100);
                client.destroy();
                // Gives work on other threads time to fail before the method returns.
                Thread.Sleep(500);
            }
            listener.Stop();
        }

        [Fact]
        public void connectsAgainAfterAnAddressThatDoesNotParse()
        {
            int port = PortUtils.getValidPort();
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            ClientSocket client = new ClientSocket(new MsgHandle());
            bool connected = false;
            client.addEventListener("socket_connect", () => connected = true);
            // 300 is out of range for an IPv4 part, so connect returns false, and the next connect
            // must still work.
            Assert.False(client.connect("300.1.2.3", port));
            Assert.True(client.connect("127.0.0.1", port));
            using (TcpClient peer = listener.AcceptTcpClient())
                Assert.True(Wait.until(() => connected));
            client.destroy();
            listener.Stop();
        }
    }
}
