/*
 * Wraps one UDP socket bound to a local endpoint, with a default remote endpoint for send and a
 * background thread that receives datagrams. The first datagram from each sender records it once,
 * keyed by its "address:port" text, so broadcast can reach all senders and getNum can count them;
 * locking _dict guards both _dict and _arrAll. Each datagram goes with its sender to the
 * IClientMsgHandle given to setRecv, and close tears down the socket, the peer list and the thread
 * so connect can start over.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Valvobex.net.socket.server.udp
{
    public class Udp
    {
        bool _isOpen = false;

        Socket _sock = null;
        IPEndPoint _ip = null;

        Thread _thread = null;

        IClientMsgHandle _msgHandle = null;
        int _localPort = 0;
        int _port = 0;

        /// <summary>
        /// Peers in arrival order; _dict holds their "address:port" keys so each one is added only
        /// once.
        /// </summary>
        List<IPEndPoint> _arrAll = new List<IPEndPoint>();
        Hashtable _dict = new Hashtable();
        public Udp()
        {
            init();
        }
        void init()
        {
            if (_sock == null)
                _sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        }
        /// <summary>
        /// Returns false if either address fails to parse or the bind fails; the receive thread is
        /// started only after a successful bind.
        /// </summary>
        public bool connect(string localIp,string ip, int localPort, int port)
        {
            _localPort = localPort;
            _port = port;
            try
            {
                _ip = new IPEndPoint(IPAddress.Parse(ip), port);
                init();
                _sock.Bind(new IPEndPoint(IPAddress.Parse(localIp), localPort));
                _isOpen = true;
            }
            catch (System.Exception)
            {
                _isOpen = false;
            }
            if (_isOpen)
            {
                if (_thread == null)
                    _thread = new Thread(recv);
                try
                {
                    // If the thread was already started by an earlier connect, Start throws and
                    // the catch ignores it.
                    _thread.Start();
                }
                catch
                {
                }
            }
            return _isOpen;
        }

        public void close()
        {
            try
            {
                _sock.Shutdown(SocketShutdown.Both);
            }
            catch
            {
            }
            try
            {
                _sock.Close();
            }
            catch
            {
            }
            try
            {
                _sock.Dispose();
            }
            catch
            {
            }
            // With _sock null, recv returns on its next pass; a ReceiveFrom blocked on the closed
            // socket throws first and is caught there.
            _sock = null;

            _isOpen = false;

            lock (_dict)
            {
                _arrAll.Clear();
                _dict.Clear();
            }

            if (_thread != null)
            {
                _thread.Abort();
                _thread = null;
            }
        }

        public void setRecv(IClientMsgHandle msgHandle)
        {
            _msgHandle = msgHandle;
        }

        public bool isOpen()
        {
            return _isOpen;
        }

        public int localPort
        {
            get
            {
                return _localPort;
            }
        }

        public int port
        {
            get
            {
                return _port;
            }
        }
        public int getNum()
        {
            lock (_dict)
            {
                return _arrAll.Count;
            }
        }

        /// <summary>
        /// Sends to the endpoint set by connect; every send overload swallows its exceptions, so a
        /// send before connect or after close does nothing.
        /// </summary>
        public void send(byte[] bytes)
        {
            try
            {
                _sock.SendTo(bytes, _ip);
            }
            catch
            {

            }
        }

        public void broadcast(byte[] bytes)
        {
            int count = 0;
            // The lock is held for the whole loop, so recv cannot add a peer during a broadcast.
            lock (_dict)
            {
                count = _arrAll.Count;
                for (int i = 0; i < count; i++)
                {
                    send(_arrAll[i], bytes);
                }
            }
        }

        public void send(string ip, int port, byte[] bytes)
        {
            try
            {
                _sock.SendTo(bytes, new IPEndPoint(IPAddress.Parse(ip), port));
            }
            catch
            {

            }
        }

        public void send(IPEndPoint point, byte[] bytes)
        {
            try
            {
                _sock.SendTo(bytes, point);
            }
            catch
            {

            }
        }


        private void recv()
        {
            int result;
            string key;
            // One 65536-byte buffer is reused for every datagram, so packData must use the data
            // before the next receive.
            byte[] bytes = new byte[65536];
            EndPoint anyPoint = new IPEndPoint(IPAddress.Any, 0);
            do
            {
                if (_sock == null)
                    return;
                if (_isOpen)
                {
                    try
                    {
                        // Reset before each receive so the out parameter carries only the current
                        // sender.
                        anyPoint = new IPEndPoint(IPAddress.Any, 0);
                        result = _sock.ReceiveFrom(bytes, ref anyPoint);
                        key = (anyPoint as IPEndPoint).Address.ToString() + ":" + (anyPoint as IPEndPoint).Port.ToString();
                        lock (_dict)
                        {
                            if (!_dict.Contains(key))
                            {
                                _dict.Add(key, true);
                                _arrAll.Add(anyPoint as IPEndPoint);
                            }
                        }
                        // Raised after every received datagram, not only when a new peer is added.
                        events.SDispatcher.dispatchEvent("sock_tips_change");
                    }
                    catch
                    {
                        // A failed receive, including one caused by close, counts as zero bytes
                        // and is skipped.
                        result = 0;
                    }
                    if (result > 0)
                    {
                        if (_msgHandle != null)
                            _msgHandle.packData(bytes, result, anyPoint as IPEndPoint);
                    }
                }
                Thread.Sleep(1);
            }
            while (true);

        }
    }
}
