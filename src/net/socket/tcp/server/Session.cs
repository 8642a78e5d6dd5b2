/*
 * One accepted TCP connection with a unique id, a fixed receive buffer and an optional
 * ISocketHandle. TcpServer's per-connection thread calls read repeatedly, which hands freshly
 * received bytes to the handler. The same thread polls isConnected and checkIdle to decide when to
 * drop the connection. write and read both refresh _lastMsgTime, which drives the idle check, and
 * close shuts the socket and handler once.
 */
using System;
using System.Net.Sockets;
using Valvobex.utils;

namespace Valvobex.net.socket.tcp.server
{
    /// <summary>
    /// Tcp会话
    /// </summary>
    public class Session
    {
        /// <summary>
        /// 102400 bytes; read when each Session is built, so changing it affects only later
        /// sessions.
        /// </summary>
        public static int defaultCacheSize = 1024*100;
        /// <summary>
        /// Exposes the inherited backing array and lets the length be set directly, so
        /// Socket.Receive can fill the buffer in place.
        /// </summary>
        private class Bytes : ByteArray
        {
            public Bytes(int len) : base(len)
            { }
            public byte[] bytes
            {
                get
                { return this._byte; }
            }
            public void setLen(int len)
            {
                this._length = len;
            }
        }

        private static object _lock = new Object();
        /// <summary>
        /// Incremented under the static _lock, so concurrent connections get distinct ids starting
        /// at 1.
        /// </summary>
        private static int _sid = 1;

        private Socket _sock;
        private int _id = 0;
        private Bytes _bytes = new Bytes(defaultCacheSize);
        private ISocketHandle _recv = null;
        private bool _broken = false;

        
        /// <summary>
        /// 用socket new一个session
        /// </summary>
        /// <param name="sock">socket</param>
        public Session(Socket sock)
        {
            this._sock = sock;
            this.init();
        }

        private void init()
        {
            lock (_lock)
            {
                this._id = _sid++;
            }

            this._lastMsgTime = DateUtils.getNowTicks();
        }

        /// <summary>
        /// 获取连接的会话ID
        /// </summary>
        public int sessionID
        {
            get { return this._id; }
        }

        /// <summary>
        /// 获取远程端地址
        /// </summary>
        public string remoteInfo
        {
            get { return _sock.RemoteEndPoint.ToString(); }
        }

        /// <summary>
        /// 设置读取处理器
        /// </summary>
        public ISocketHandle recvHandle
        {
            set 
            {
                this._recv = value;
                // The handler is given this session back; assigning null only detaches the old
                // handler without closing it.
                if (this._recv != null)
                {
                    this._recv.setSession(this);
                }
            }
        }
        
        /// <summary>
        /// 关闭连接
        /// </summary>
        public void close()
        {
            if (this._sock != null && !_broken)
            {
                _broken = true;
                // Socket and handler failures are swallowed separately so one cannot stop the
                // other; _recv is nulled so read no longer calls it.
                try
                {
                    this._sock.Close();
                }
                catch
                {
                
                }
                

                if (this._recv != null)
                {
                    try
                    {
                        this._recv.close();
                    }
                    catch
                    {
                    }
                    this._recv = null;
                }
            }
        }

        /// <summary>
        /// 发送byte片断
        /// </summary>
        /// <param name="bytes">byte片</param>
        public void write(byte[] bytes)
        {
            write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// 检查状态
        /// </summary>
        /// <returns>true已连接，false连接中断</returns>
        public bool isConnected()
        {
            if (this._sock == null) return false;
            lock (this)
            {
                if (this._broken) return false;
                if (this._sock.Connected == false) return false;

                bool b = true;
                bool oldBlockState = _sock.Blocking;
                try
                {
                    // Readable with nothing available means the peer closed. Otherwise a zero-byte
                    // non-blocking send probes the link: WouldBlock still counts as connected, and
                    // any other socket error as broken. Blocking mode is restored in finally.
                    if (_sock.Poll(1, SelectMode.SelectRead) && _sock.Available == 0)
                        return false;

                    byte[] tmp = new byte[1];
                    _sock.Blocking = false;
                    _sock.Send(tmp, 0, SocketFlags.None);

                    b = true;
                }
                catch (SocketException e)
                {
                    if (e.SocketErrorCode == SocketError.WouldBlock)
                        b = true;
                    else
                        b = false;
                }
                catch (ObjectDisposedException)
                {
                    return false;
                }
                finally
                {
                    try
                    {
                        _sock.Blocking = oldBlockState;
                    }
                    catch
                    {
                    }
                }
                
                return b;
            }
        }




        private long _lastMsgTime = 0;

        internal bool checkIdle(long time)
        {
            //超过60s
            bool b = (time - _lastMsgTime) >= 1000*60;
            if (b)
            {
                //如果有处理器，则经过处理器的建议关闭。如果没有处理器，则按handler看，让它直接关
                if (_recv != null)
                {
                    // With a handler, passing 60 s calls idle() and leaves closing to it.
                    // _lastMsgTime is unchanged, so idle() repeats on every check until traffic
                    // resumes. Without a handler, true tells TcpServer to close.
                    _recv.idle();
                    return false;
                }
            }
            return b;
        }

        /// <summary>
        /// 发送byte片断
        /// </summary>
        /// <param name="bytes">byte片</param>
        /// <param name="offset">起始偏移位置</param>
        /// <param name="len">发送长度</param>
        public void write(byte[] bytes, int offset, int len)
        {
            // Locking the socket keeps concurrent writes, such as broadcast and handler replies,
            // from interleaving. The idle clock is refreshed before sending and send errors are
            // swallowed, so a dead peer shows up only through read or isConnected.
            lock (_sock)
            {
                _lastMsgTime = DateUtils.getNowTicks();
                try
                {
                    this._sock.Send(bytes, offset, len, SocketFlags.None);
                }
                catch
                {
                }
            }
        }

        internal void read(long time)
        {
            int ret = 0;
            while (_sock != null && _sock.Available > 0)
            {
                ret = 0;
                // Each receive appends at the current length and is capped at the free room, so a
                // backlog larger than the buffer arrives over several passes.
                _bytes.position = _bytes.length;
                if (_bytes.capacity > _bytes.position)
                {
                    ret = _sock.Receive(_bytes.bytes, _bytes.position, Math.Min(_sock.Available, _bytes.capacity - _bytes.position), SocketFlags.None);
                    _bytes.setLen(_bytes.position + ret);
                }

                if (ret > 0)
                {
                    //如果有接收来数据了，则通知SocketHandle，让它读出来数据。
                    if (this._recv != null)
                    {
                        this._recv.bytesReady(this._bytes);
                    }
                }
                else
                    Console.WriteLine("recv len 0");

                // clear runs after bytesReady returns, so a handler must take or copy the bytes
                // during that call; with no handler they are not delivered anywhere.
                _bytes.clear();
            }

            // Only the last pass decides, and a call that read nothing leaves the idle clock
            // alone.
            if(ret > 0)
                _lastMsgTime = time;
        }
    }
}
