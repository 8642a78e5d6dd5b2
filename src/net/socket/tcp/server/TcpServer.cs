/*
 * Multi-threaded TCP listener. listen binds a socket and starts a background accept thread, watch.
 * Each accepted connection becomes a Session, is stored in _sessions, gets a handler from the
 * optional factory, and gets its own background thread running recv. recv polls the session for
 * data, probes the connection about once a second, drops idle sessions and sleeps 1 ms per pass.
 * Every access to _sessions, by accept, receive threads, broadcast, getNum and close, locks the
 * dictionary.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using Valvobex.utils;

namespace Valvobex.net.socket.tcp.server
{
    public class TcpServer
    {
        /// <summary>
        /// Optional. Without it, sessions have no handler, so received bytes go nowhere and
        /// checkIdle lets recv close them after 60 s of silence.
        /// </summary>
        private ITSFactory _factory;

        private int _port = 0;
        private Socket _socket = null;
        private Thread _threadSelect = null;
        /// <summary>
        /// 连接会话表
        /// </summary>
        private Dictionary<int, Session> _sessions = new Dictionary<int, Session>();
       
        /// <summary>
        /// 构造函数
        /// </summary>
        public TcpServer()
        { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="port">监听端口号</param>
        public TcpServer(int port)
        {
            this._port = port;
        }

        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="factory"></param>
        public void setFactory(ITSFactory factory)
        {
            this._factory = factory;
        }

        /// <summary>
        /// 开始监听定类设定的端口号
        /// </summary>
        private void listen()
        {
            listen(this._port);
        }

        /// <summary>
        /// 监听端口号
        /// </summary>
        /// <param name="port">端口号</param>
        /// <returns>true监听成功，false监听失败</returns>
        private bool listen(int port)
        {
            return listen("0.0.0.0", port);
        }


        public bool listen(string ip, int port)
        {
            // Asking again for the current port while a listener exists returns true without
            // rebinding, even if ip differs.
            if (this._port == port && this._socket != null)
                return true;


            if(this._socket != null)
            {
                try
                {
                this._socket.Close();
            }
            catch
            { }
            }
            this._socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            //Bind是控制绑定在哪个IP和哪个端口上。
            try
            {
                // A malformed ip makes IPAddress.Parse throw, which lands in the same catch and
                // returns false like a bind failure.
                this._socket.Bind(new IPEndPoint(IPAddress.Parse(ip), port));
                //指定此连接最多多少个连接请求被排队，一旦由于网络的原因等导致无法立刻处理并发的连接请求时，就可以通过队列帮助平稳的处理连接。
                this._socket.Listen(100);

            }
            catch(Exception)
            {
                Console.WriteLine("bind error: " + this._port.ToString());
                this._socket.Close();
                this._socket = null;
                return false;
            }

            // _port changes only after a successful bind, and a new accept thread starts for every
            // successful listen.
            this._port = port;
            this._threadSelect = new Thread(watch);
            this._threadSelect.IsBackground = true;
            this._threadSelect.Start();

            return true;
        }

        public bool isOpen()
        {
            return this._socket != null;
        }

        /// <summary>
        /// 关闭监听
        /// </summary>
        public void close()
        {
            // Closing the listener makes a blocking Accept throw, and nulling _socket then lets
            // watch see null and exit. Failures of Disconnect on the closed socket and of Abort
            // are swallowed.
            if (this._socket != null)
            {
                try
                {
                    this._socket.Close();
                }
                catch
                {
                }
                try
                {
                    this._socket.Disconnect(false);
                }
                catch
                {
                
                }
                this._socket = null;
            }
            if (this._sessions != null)
            {
                lock (this._sessions)
                {
                    foreach (KeyValuePair<int, Session> item in this._sessions)
                    {
                        // Session.close does not modify _sessions, so the dictionary is unchanged
                        // during this enumeration; receive threads that later call Remove find
                        // nothing.
                        item.Value.close();
                    }
                    this._sessions.Clear();
                }
            }
            if (this._threadSelect != null)
            {
                try
                {
                    this._threadSelect.Abort();
                }
                catch
                {
                }
                this._threadSelect = null;
            }
        }



        private void watch()
        {
            Socket accepted = null;

            while (true)
            {
                //监听socket已关闭，则退出
                if(this._socket == null)
                    return;

                //尝试接受连接 
                try
                {
                    // Accept blocks until a client arrives; on failure the loop sleeps 1 ms and
                    // retries.
                    accepted = this._socket.Accept();
                }
                catch (Exception)
                {
                    accepted = null;
                    
                }

                if (accepted != null)
                {
                    Console.WriteLine("some enter");
                    Session session = new Session(accepted);

                    //添加到集合
                    lock (this._sessions)
                    {
                        // The session is registered before its handler is set and its thread
                        // starts, so broadcast may write to it before any handler exists.
                        this._sessions.Add(session.sessionID, session);
                    }
                    //如果有工厂，则生成recv对象
                    if (_factory != null)
                    {
                        session.recvHandle = _factory.getRecvHandle(session);
                    }
                    //为这个session开启接收处理线程
                    Thread thread = new Thread(recv);
                    // One thread per connection, marked background so it does not keep the process
                    // alive.
                    thread.IsBackground = true;
                    thread.Start(session);
                }
                else
                    Thread.Sleep(1);
            }
        }

        /// <summary>
        /// 获取连接数
        /// </summary>
        /// <returns>当前连接数</returns>
        public int getNum()
        {
            lock (this._sessions)
            {
                return this._sessions.Count;
            }
        }

        /// <summary>
        /// 广播数据
        /// </summary>
        /// <param name="bytes">要广播的数据</param>
        public void broadcast(byte[] bytes)
        {
            // The lock is held across every write, so a slow send delays registration of new
            // connections and removals by other threads. write swallows its own errors, so one
            // failing peer does not stop the loop.
            lock (this._sessions)
            {
                foreach (KeyValuePair<int, Session> item in this._sessions)
                {
                    item.Value.write(bytes);
                }
            }
        }

        /// <summary>
        /// A 1 ms sleep between polls caps each session thread at roughly a thousand passes a
        /// second.
        /// </summary>
        private static TimeSpan _sleep = TimeSpan.FromMilliseconds(1);

        private void recv(object obj)
        {
            long now = 0;
            long lastCheckTime = 0;
            Session session = obj as Session;

            if (session != null)
            {
                while (true)
                {
                    now = DateUtils.getNowTicks();
                    try
                    {
                        session.read(now);
                    }
                    catch (Exception e)
                    {
                        // A read exception ends the session only when the link is down or the
                        // error is a socket error other than WouldBlock. For example, an exception
                        // from the handler's bytesReady on a live link is ignored and the loop
                        // continues.
                        if (!session.isConnected() || ((e is SocketException) && (e as SocketException).SocketErrorCode != SocketError.WouldBlock))
                        {
                    
                        lock (this._sessions)
                        {
                            this._sessions.Remove(session.sessionID);
                        }
                        session.close();
                        return;
                        }
                    }

                    // lastCheckTime starts at 0, so the first pass probes at once. After that,
                    // isConnected runs once per 1000 ticks, which is one second in the millisecond
                    // units implied by Session's 1000*60 idle limit.
                    if (now - lastCheckTime > 1000)
                    {
                        lastCheckTime = now;
                        if (!session.isConnected())
                        {
                            lock (this._sessions)
                            {
                                this._sessions.Remove(session.sessionID);
                            }
                            session.close();
                            return;
                        }
                    }

                    // True only for a session without a handler that has been idle for 60 s; a
                    // handler's idle() keeps the session open here.
                    if (session.checkIdle(now))
                    {
                        lock (this._sessions)
                        {
                            this._sessions.Remove(session.sessionID);
                        }
                        session.close();
                        return;
                    }


                    //必须运行此行，要不然CPU会跑到100%
                    try
                    {
                        Thread.Sleep(_sleep);
                    }
                    catch
                    {
                    }
                }
            }

        }
    }
}
