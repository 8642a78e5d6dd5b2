/*
 * Starts a TcpServer on a free loopback port whose sessions write every received chunk back. It
 * then connects a ClientSocket whose handler prints the incoming bytes and sets the shared
 * ManualResetEvent, sends one CRC16-framed request and waits on that event. Exit code 0 means an
 * echo came back within five seconds; 1 means listen failed or the wait timed out.
 */
using System;
using System.Net;
using System.Threading;
using Valvobex.geom.utils;
using Valvobex.net.socket;
using Valvobex.net.socket.server.utils;
using Valvobex.net.socket.tcp.server;
using Valvobex.utils;

// Echo a CRC16 frame through Valvobex's own TcpServer and ClientSocket on 127.0.0.1.
class Program
{
    static readonly ManualResetEvent echoed = new ManualResetEvent(false);

    // Server side: each session writes every frame it receives back to the client.
    class EchoHandle : ISocketHandle
    {
        Session _session;
        public void setSession(Session session) { _session = session; }
        public void bytesReady(ByteArray bytes) { _session.write(bytes.toArray()); }
        public void idle() { }
        public void close() { }
    }

    class EchoFactory : ITSFactory
    {
        public ISocketHandle getRecvHandle(Session session) { return new EchoHandle(); }
    }

    // Client side: print what arrives.
    class Printer : IClientMsgHandle
    {
        public void packData(byte[] bytes, int len, IPEndPoint point)
        {
            Console.WriteLine("echo: " + StringUtils.toHexStr(bytes, len));
            echoed.Set();
        }
    }

    static int Main()
    {
        int port = PortUtils.getValidPort();
        TcpServer server = new TcpServer();
        server.setFactory(new EchoFactory());
        if (!server.listen("127.0.0.1", port)) return 1;

        ClientSocket client = new ClientSocket(new Printer());
        client.connect("127.0.0.1", port);
        // Polls at most 50 times at 100 ms each, about 5 s; the frame is sent whether or not the
        // connection came up.
        for (int i = 0; i < 50 && !client.isConnected(); i++) Thread.Sleep(100);

        // Returns the six bytes followed by their CRC-16/MODBUS, low byte first, so eight bytes go
        // out.
        byte[] frame = CryptUtils.crc16(new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x01 }, 0, 6);
        Console.WriteLine("sent: " + StringUtils.toHexStr(frame, frame.Length));
        client.send(frame);
        bool ok = echoed.WaitOne(5000);

        client.destroy();
        server.close();
        return ok ? 0 : 1;
    }
}
