/*
 * Maintains one TCP client connection with an outgoing byte queue, a polling receiver and an
 * optional watchdog that reconnects after drops. connect starts an asynchronous connect on a
 * freshly created socket, and a successful connectCallback raises SOCKET_CONNECT and starts the
 * send, receive and check threads if they do not exist yet; those threads survive reconnects
 * because they read the _socket field on each pass. Outgoing buffers come from send through
 * _arrSendQueue, or from an IDataTransmitter when the queue is empty, and go out one at a time
 * with BeginSend. Incoming bytes go straight to the IClientMsgHandle, and the flags _isConnecting,
 * _isClose, _isPaused and _isDestroy decide which loop acts.
 */
using Valvobex.utils;
using Valvobex.events;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.Collections;
using System;

namespace Valvobex.net.socket
{
    /// <summary>
    /// Dispatches SocketEvent.SOCKET_CONNECT when a connect attempt succeeds, and SOCKET_CLOSE when
    /// one fails or when checkSelf finds the link down.
    /// </summary>
    public class ClientSocket : EventDispatcher
    {
        /// <summary>
        /// Receives readable status and error text from each stage; the idle hook set by
        /// setSendIdleCallback is called with an empty string.
        /// </summary>
        public delegate void SocketCallBack(string info);
        Socket _socket;
        string _ip = "";
        int _port = 0;
        bool _isDestroy = false;
        bool _isClose = false;
        bool _isConnecting = false;
        /// <summary>
        /// Fallback source for sendLoop when _arrSendQueue is empty: getNextVO supplies the next
        /// buffer and dataOK is called once that buffer's send completes.
        /// </summary>
        IDataTransmitter _dataTransmitter;
        bool _checkOpen = true;
        /// <summary>
        /// Delay added to the current DateUtils.getNowTicks() value when checkSelf schedules the
        /// next reconnect.
        /// </summary>
        long _reconnectTime = 10000;
        /// <summary>
        /// Milliseconds checkSelf sleeps between passes, since the value goes to Thread.Sleep(int).
        /// </summary>
        public int reconnectCheckInterval
        {
            set
            {
                _reconnectCheckInterval = value;
            }
            get
            {
                return _reconnectCheckInterval;
            }
        }
        int _reconnectCheckInterval = 10000;

        /// <summary>
        /// 下次检测是否可以连接的时间
        /// </summary>
        long _reconnectCheckTime = long.MaxValue;
        /// <summary>
        /// Runs checkSelf; it is started by checkOpen(true, ...) or by a successful connect when
        /// _checkOpen is set, and only when this field is null.
        /// </summary>
        private Thread _checkThread = null;

        protected bool _isPaused = false;
        /// <summary>
        /// True from BeginSend until onSendBack runs, or until sendLoop abandons a send that took
        /// too long; sendLoop starts no new send while it is set.
        /// </summary>
        bool  _isSending = false;

        /// <summary>
        /// Pending outgoing buffers, sent from index 0; the list object is also the lock shared by
        /// send, sendLoop and onSendBack.
        /// </summary>
        ArrayList _arrSendQueue = new ArrayList();
        ArrayList _arrSendHeartQueue = new ArrayList();
        private Thread _sendThread = null;
        private Thread _receiveThread = null;
        SocketCallBack _callback = null;
        SocketCallBack _sendIdleLoop = null;
        /// <summary>
        /// Taken by closeManually and checkSelf so a close cannot interleave with checkSelf
        /// deciding to reconnect.
        /// </summary>
        object _lockCloseManually = new object();
        EventDispatcher _dispatcher = new EventDispatcher();
        /// <summary>
        /// When false, onSendBack releases _currentSend whether or not the send completed; when
        /// true only a completed result releases it.
        /// </summary>
        bool _cache = true;
        /// <summary>
        /// Records whether the buffer in flight came from _dataTransmitter, so onSendBack calls
        /// dataOK only for those buffers.
        /// </summary>
        bool _isFromDataTransmitter = false;
        bool _isLocalConnect = false;
        IClientMsgHandle _msgHandle = null;
        /// <summary>
        /// The socket created by init here is not the one used for traffic: connect closes it and
        /// creates a fresh one before connecting.
        /// </summary>
        public ClientSocket(IClientMsgHandle msgHandle)
        {
            this._msgHandle = msgHandle;
            _cache = true;
            init();
        }

        public ClientSocket(bool cache, IClientMsgHandle msgHandle)
        {
            this._msgHandle = msgHandle;
            this._cache = cache;
            init();
        }

        /// <summary>
        /// Each call replaces _socket with a new IPv4 TCP socket; a closed socket cannot connect
        /// again, so connect calls this on every attempt.
        /// </summary>
        void init()
        {
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }

        /// <summary>
        /// Turns on TCP keep-alive for the current _socket with the fixed option bytes; it has to
        /// follow init because the setting belongs to that socket instance, and a failure is only
        /// logged.
        /// </summary>
        void setHeartbeat()
        {
            byte[] InValue = new byte[] { 1, 0, 0, 0, 32, 78, 0, 0, 32, 78, 0, 0 };

            try
            {
                _socket.IOControl(IOControlCode.KeepAliveValues, InValue, null);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("heart error" + e.ToString());
            }
        }

        public void setInfoCallback(SocketCallBack func)
        {
            _callback = func;
        }
        public void setSendIdleCallback(SocketCallBack func)
        {
            _sendIdleLoop = func;
        }

        public void setDataTransmitter(IDataTransmitter idt)
        {
            _dataTransmitter = idt;
        }
        /// <summary>
        /// 检查是否可连接，若不能连接，则自动循环连接
        /// </summary>
        public void checkOpen(bool isOpen, int reconnectTime)
        {
            _checkOpen = isOpen;
            // Example: reconnectTime 5 stores 5000, the amount checkSelf adds to
            // DateUtils.getNowTicks() when it schedules a reconnect.
            _reconnectTime = reconnectTime * 1000;
            if (!_checkOpen)
            {
                if (_checkThread != null)
                {
                    try
                    {
                        // Any exception from Abort is ignored and the field is cleared regardless.
                        _checkThread.Abort();
                    }
                    catch
                    {
                    }
                    _checkThread = null;
                }
            }
            else
            {
                if (_checkThread == null)
                {
                    _checkThread = new Thread(checkSelf);
                    _checkThread.Start();
                }
            }
        }

        /// <summary>
        /// 手动断开时不自动重连
        /// </summary>
        public virtual void closeManually()
        {
            // Holding this lock keeps checkSelf from running its state check between the close and
            // the flag update.
            lock (_lockCloseManually)
            {
                close();
                _isClose = true;
            }
        }
        /// <summary>
        /// Clears the queues, which stay as the send locks, and aborts every worker thread. The
        /// object cannot be reused afterwards.
        /// </summary>
        public void destroy()
        {
            closeManually();
            _isDestroy = true;
            _arrSendQueue.Clear();
            _arrSendHeartQueue.Clear();
            // With _socket null, isConnected returns false and connectCallback ignores any attempt
            // still pending, since its state no longer matches.
            _socket = null;
            if (_sendThread != null)
            {
                try
                {
                    // If Abort throws, the empty catch hides it; sendLoop and receiveLoop still
                    // end at their next _isDestroy check, and checkSelf after its current sleep.
                    _sendThread.Abort();
                }
                catch
                {
                }
            }
            if (_receiveThread != null)
            {
                try
                {
                    _receiveThread.Abort();
                }
                catch
                {
                }
            }
            if (_checkThread != null)
            {
                try
                {
                    _checkThread.Abort();
                }
                catch
                {
                }
            }
        }

        public void close()
        {
            // Clearing this lets a later connect start even if an attempt was pending; that
            // attempt's callback then returns early because _isClose is set or _socket was
            // replaced.
            _isConnecting = false;
            if (_socket != null)
            {
                try
                {
                    // Shutdown throws when the socket was never connected; that case is logged and
                    // reported to the info callback as a manual close.
                    _socket.Shutdown(SocketShutdown.Both);
                }
                catch (System.Exception e)
                {
                    System.Console.WriteLine("close: " + e.ToString());
					_callback?.Invoke("close socket manually");
                }
                try
                {
                    _socket.Close();
                }
                catch
                {
                }
            }
            _isClose = true;
        }

        private void reconnect()
        {
            // Throttles attempts made from sendLoop: one is made only when autoReconnect is on and
            // more than 10000 DateUtils.getNowTicks() units have passed since the previous connect
            // call.
            if (_autoReconnect && (DateUtils.getNowTicks() - _lastTryConnect) > 10000)
            {
                connect(_ip, _port);
            }
        }

        bool _autoReconnect = true;
        public bool autoReconnect
        {
            set
            {
                _autoReconnect = value;
            }
            get
            {
                return _autoReconnect;
            }
        }
        /// <summary>
        /// Set by connect just before each attempt and compared in reconnect.
        /// </summary>
        long _lastTryConnect = 0;


        /// <summary>
        /// 连接服务器
        /// </summary>
        public bool connect(string ip, int port)
        {
            // Clearing _isClose and _isPaused re-enables checkSelf and sendLoop for this
            // connection, even after closeManually.
            _isClose = false;
            _isPaused = false;
            // Only one attempt runs at a time; a call while one is pending is rejected with false.
            if (_isConnecting)
            {
                _callback?.Invoke("socket is connecting");
                System.Console.WriteLine("socket is connecting");
                return false;
            }
            _ip = ip;
            _port = port;
            _isLocalConnect = (ip == "127.0.0.1" || ip == "localhost");
            // Cancels any reconnect that checkSelf had scheduled.
            _reconnectCheckTime = long.MaxValue;
            if (_socket.Connected)
            {
                try
                {
                    _socket.Shutdown(SocketShutdown.Both);
                }
                catch (System.Exception tte)
                {
                    _callback?.Invoke("shut down socket error: " + tte.Message);
                    System.Console.WriteLine("shut error: " + tte.Message);
                }
            }
            _lastTryConnect = DateUtils.getNowTicks();
            // The old socket is closed and replaced every time, so the new attempt never reuses a
            // socket that was shut down.
            _socket.Close();
            init();
            setHeartbeat();
            // Set before BeginConnect so sendLoop and checkSelf stay idle until connectCallback
            // clears it.
            _isConnecting = true;
            try
            {
                // IPAddress.Parse needs a literal address, so a host name throws here and the
                // catch returns false; the socket is passed as the state so connectCallback can
                // tell this attempt from later ones.
                _socket.BeginConnect(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(this._ip), this._port), new AsyncCallback(connectCallback), _socket);
            }
            catch (System.Exception e)
            {
                _callback?.Invoke("connect error: " + e.Message);
                System.Console.WriteLine("connect error: " + e.ToString());
                _isConnecting = false;
                return false;
            }
            // true only means the attempt started; the outcome arrives as SOCKET_CONNECT or
            // SOCKET_CLOSE.
            return true;
        }

        public void send(byte[] msg)
        {
            // Messages offered while not connected are dropped, not queued; isConnected may probe
            // the network to decide.
            if (!isConnected()) 
                return;
            lock (_arrSendQueue)
            {
                _arrSendQueue.Add(msg);
            }
        }

        /// <summary>
        /// Only checkSelf reads _isPaused, so pausing stops drop detection and reconnects but not
        /// sending or receiving.
        /// </summary>
        public void pause()
        {
            _isPaused = true;
        }

        public void resume()
        {
            _isPaused = false;
        }

        bool send(string s)
        {
            // Encoding.ASCII turns each non-ASCII character into '?', and a trailing \n is
            // appended.
            byte[] bytes = Encoding.ASCII.GetBytes(s + "\n");
            return sendBytes(bytes);
        }

        /// <summary>
        /// Synchronous write that bypasses the queue; returns false when not connected or when Send
        /// throws.
        /// </summary>
        bool sendBytes(byte[] bytes)
        {
            if (isConnected())
            {
                try
                {
                    _socket.Send(bytes);
                }
                catch (System.Exception e)
                {
                    _callback?.Invoke("send error: " + e.Message);
                    System.Console.WriteLine("send error" + e.ToString());
                    return false;
                }
                return true;
            }
            return false;
        }

        bool sendAsync(string s)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(s + "\n");
            return sendAsyncBytes(bytes);
        }

        bool sendAsyncBytes(byte[] bytes)
        {
            if (isConnected())
            {
                try
                {
                    // Set before BeginSend so sendLoop waits for onSendBack; if BeginSend throws,
                    // the flag is cleared and false is returned.
                    _isSending = true;
                    _socket.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, new AsyncCallback(onSendBack), _socket);
                    System.Console.WriteLine("send bytes: " + bytes.Length);
                }
                catch (System.Exception e)
                {
                    _isSending = false;
                    _callback?.Invoke("send async error: " + e.Message);
                    System.Console.WriteLine("send async error" + e.ToString());
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs on an I/O thread and takes the queue lock, so it never overlaps a sendLoop pass.
        /// </summary>
        void onSendBack(System.IAsyncResult result)
        {
            lock (_arrSendQueue)
            {
                _isSending = false;
                try
                {
                    _socket.EndSend(result);
                }
                catch (System.Exception e)
                {
                    _callback?.Invoke("send back error: " + e.Message);
                    System.Console.WriteLine("send back error: " + e.ToString());
                }
                // With caching on, _currentSend is only released when the result reports
                // completion, and dataOK then tells the transmitter its buffer went out.
                if (!_cache || result.IsCompleted)
                {
                    _currentSend = null;
                    if (result.IsCompleted)
                    {
                        if(_dataTransmitter!=null && _isFromDataTransmitter)
                            _dataTransmitter.dataOK();
                    }
                }
            }
        }

        void connectCallback(IAsyncResult result)
        {
            // This runs on an I/O thread. It is ignored if the socket was closed, destroyed or
            // replaced by a newer attempt while the connect was pending.
            if (result.AsyncState != _socket)
                return;
            // Reached only for the current attempt; clearing the flag before the checks below
            // keeps a closed or destroyed client from staying marked as connecting.
            _isConnecting = false;
            if (_socket == null)
                return;
            if (_isClose)
                return;
            if (_isDestroy)
                return;
            try
            {
                // EndConnect throws when the attempt failed; the error is only logged and
                // _socket.Connected below decides the outcome.
                _socket.EndConnect(result);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("connect call back error: " + e.ToString());
            }
            if (_socket.Connected)
            {
                dispatchEvent(SocketEvent.SOCKET_CONNECT);
                if (_checkOpen)
                {
                    // Threads are created once and outlive reconnects, because each loop reads the
                    // current _socket field rather than the one it started with.
                    if (_checkThread == null)
                    {
                        _checkThread = new Thread(checkSelf);
                        _checkThread.Start();
                    }
                }
                if (_sendThread == null)
                {
                    _sendThread = new Thread(sendLoop);
                    _sendThread.Start();
                }
                if (_receiveThread == null)
                {
                    _receiveThread = new Thread(receiveLoop);
                    _receiveThread.Start();
                }
            }
            else
            {
                dispatchEvent(SocketEvent.SOCKET_CLOSE);
            }
        }

        /// <summary>
        /// _lastSendTime is when the last buffer was taken, used by the idle hook and the in-flight
        /// timeout; _currentSend keeps the buffer being sent so it can go back to the queue head if
        /// the link drops or the send times out.
        /// </summary>
        long _lastSendTime = 0;
        byte[] _currentSend = null;
        /// <summary>
        /// One tick (100 ns), below the millisecond resolution of Thread.Sleep, so sendLoop barely
        /// pauses between passes.
        /// </summary>
        System.TimeSpan _sleep = new System.TimeSpan(1);
        /// <summary>
        /// Each pass holds the queue lock and takes at most one step: requeue and reconnect when
        /// the link is down, start the next send when idle, or abandon a send that is taking too
        /// long; nothing happens while connecting or after a close.
        /// </summary>
        private void sendLoop()
        {
            long t = 0;
            do
            {
                if (_isDestroy)
                    return;
                lock (_arrSendQueue)
                {
                    try
                    {
                        if (!_isConnecting && !_isClose)
                        {
                            if (!isConnected())
                            {
                                // The interrupted buffer goes back to the front, so the original
                                // order is kept for the next connection.
                                if (_currentSend != null)
                                    _arrSendQueue.Insert(0, _currentSend);
                                _currentSend = null;
                                _isSending = false;
                                reconnect();
                            }
                            else
                            {
                                if (!_isSending)
                                {
                                    byte[] bytes = null;
                                    if (_currentSend == null)
                                    {

                                        // Queued messages take priority; the data transmitter is
                                        // only asked when the queue is empty.
                                        if (_arrSendQueue.Count > 0)
                                        {
                                            bytes = _arrSendQueue[0] as byte[];
                                            _arrSendQueue.RemoveAt(0);
                                            _isFromDataTransmitter = false;
                                        }
                                        else if (_dataTransmitter != null)
                                        {
                                            bytes = _dataTransmitter.getNextVO();
                                            _isFromDataTransmitter = (bytes != null);
                                        }
                                    }

                                    if (bytes == null)
                                    {
                                        // The idle hook fires on every pass once more than 10000
                                        // DateUtils.getNowTicks() units have passed since the last
                                        // buffer, because _lastSendTime is not updated here.
                                        t = DateUtils.getNowTicks();
                                        if (t - _lastSendTime > 10000)
                                        {
                                            _sendIdleLoop?.Invoke("");
                                        }
                                    }
                                    else if (bytes != null)
                                    {
                                        _lastSendTime = DateUtils.getNowTicks();
                                        _currentSend = bytes;
                                        // Checked again because the connection can drop between
                                        // the two calls; the buffer is then requeued instead of
                                        // lost.
                                        if (!isConnected())
                                        {
                                            _arrSendQueue.Insert(0, _currentSend);
                                            _currentSend = null;
                                            _isSending = false;
                                            reconnect();
                                        }
                                        else
                                            sendAsyncBytes(bytes);
                                    }

                                }
                                else
                                {
                                    // A send still pending more than 10000 units after it started
                                    // is abandoned and its buffer put back at the front, so a
                                    // later pass sends it again.
                                    if (_currentSend != null && (t = DateUtils.getNowTicks()) - _lastSendTime > 10000)
                                    {
                                        _arrSendQueue.Insert(0, _currentSend);
                                        _isSending = false;
                                        _currentSend = null;
                                    }
                                    else
                                    {
                                        _arrSendHeartQueue.Clear();
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
                try
                {
                    Thread.Sleep(_sleep);
                }
                catch
                {
                }
            } while (true);
        }
        long _lastRecvTime = 0;
        byte[] _bytes = new byte[1024];
        /// <summary>
        /// Polls every millisecond and reads only what Available reports, at most 1024 bytes per
        /// call, so a larger burst reaches packData in several calls.
        /// </summary>
        private void receiveLoop()
        {
            int len = 0;
            do
            {
                if (_isDestroy)
                    return;
                try
                {
                    if (_socket != null && _socket.Connected && _socket.Available > 0)
                    {
                        // _bytes is reused for every read, so packData must finish with its
                        // contents before returning; the third argument is null here, where Udp
                        // passes the sender.
                        len = _socket.Receive(_bytes, System.Math.Min(_socket.Available, _bytes.Length), SocketFlags.None);
                        if (_msgHandle != null && len > 0)
                            _msgHandle.packData(_bytes, len, null);
                        if (len > 0)
                        {
                            // Lets isConnected skip its network probe for 1000 units after data
                            // arrives.
                            _lastRecvTime = DateUtils.getNowTicks();
                        }
                    }
                }
                catch (System.Exception e)
                {
                    System.Console.WriteLine(e.Message);
                }
                Thread.Sleep(1);
            }
            while (true);
        }

        /// <summary>
        /// Copies len bytes from pos into a new ByteArray and rewinds it to position 0 for reading.
        /// </summary>
        ByteArray getSlice(ByteArray bytes, int pos, int len)
        {
            ByteArray childArray = new ByteArray();
            childArray.writeBytes(bytes, pos, len);
            childArray.position = 0;
            return childArray;
        }
        /// <summary>
        /// Works in two states: with no reconnect scheduled (_reconnectCheckTime at long.MaxValue)
        /// it looks for a drop, and once it sees one it schedules an attempt and waits for that
        /// time. Example: a drop found at 1000 with _reconnectTime 10000 sets 11000, and the first
        /// pass at or after 11000 calls connect, which clears the schedule again.
        /// </summary>
        private void checkSelf()
        {
            do
            {
                if (_isDestroy)
                    return;
                try
                {
                    lock (_lockCloseManually)
                    {
                        if (!_isConnecting && !_isPaused && !_isClose)
                        {
                            long tt = DateUtils.getNowTicks();
                            if (_reconnectCheckTime != long.MaxValue)
                            {
                                if (_reconnectCheckTime <= tt)
                                {
                                    // With autoReconnect off, the schedule stays in place and
                                    // nothing is retried until connect is called.
                                    if (_autoReconnect)
                                    {
                                        _callback?.Invoke("try to reconnect");
                                        connect(_ip, _port);
                                    }
                                }
                            }
                            else
                            {
                                if (!isConnected())
                                {
                                    // SOCKET_CLOSE is raised once per drop, because on later
                                    // passes the schedule is no longer long.MaxValue.
                                    _reconnectCheckTime = tt + _reconnectTime;
                                    _callback?.Invoke("connect close");
                                    dispatchEvent(SocketEvent.SOCKET_CLOSE);
                                }
                            }
                        }
                    }
                    // Sleeps outside the lock; an exception anywhere in the pass is swallowed and
                    // the loop continues.
                    Thread.Sleep(_reconnectCheckInterval);
                }
                catch
                {
                }
            }
            while (true);
        }

        public bool isConnecting()
        {
            return _isConnecting;
        }
        /// <summary>
        /// 判断是否连接
        /// </summary>
        public bool isConnected()
        {
            // Cheap checks come first: a null socket, a close, a pending connect or a false
            // Connected property all mean not connected.
            if (_socket == null) return false;
            lock(this){
                if (_isClose)
                    return false;
                if (_isConnecting)
                    return false;
                if (!_socket.Connected)
                    return false;
                // Data received within the last 1000 units counts as proof of life and skips the
                // probe.
                if (DateUtils.getNowTicks() - _lastRecvTime < 1000)
                    return true;
                bool ret = true;
                bool blocking = _socket.Blocking;
                try
                {
                    // Poll with 1 microsecond reports readable when data is waiting or the peer
                    // has closed; readable with nothing available means the peer closed.
                    if (_socket.Poll(1, SelectMode.SelectRead) && _socket.Available == 0)
                        return false;
                    byte[] tb = new byte[1];
                    // A zero-byte send in non-blocking mode tests the connection without sending
                    // data; the caller's blocking mode is restored in finally.
                    _socket.Blocking = false;
                    _socket.Send(tb, 0, SocketFlags.None);
                    ret = true;
                }
                catch (SocketException e)
                {
                    // WouldBlock means the socket is still connected.
                    if (e.SocketErrorCode == SocketError.WouldBlock)
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                    }
                }
                catch (System.ObjectDisposedException)
                {
                    ret = false;
                }
                finally
                {
                    try
                    {
                        _socket.Blocking = blocking;
                    }
                    catch
                    {
                    }
                }
                return ret;
            }
        }
    }
    /// <summary>
    /// Event names ClientSocket passes to dispatchEvent.
    /// </summary>
    class SocketEvent
    {
        public const string SOCKET_CONNECT = "socket_connect";
        public const string SOCKET_CLOSE = "socket_close";
    }
}
