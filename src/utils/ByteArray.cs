using System;
using System.Text;

namespace Valvobex.utils
{
    /// <summary>
    /// 字节数组操作类
    /// </summary>
    public class ByteArray
    {        
        /// <summary>
        /// 内部字节数组
        /// </summary>
        protected byte[] _byte;

        /// <summary>
        /// 读写指针
        /// </summary>
        protected int _position = 0;

        /// <summary>
        /// 数据长度
        /// </summary>
        protected int _length = 0;

        /// <summary>
        /// 内部数组容量
        /// </summary>
        protected int _capacity = 0;

        /// <summary>
        /// 自动扩充容量的尺寸设置   
        /// 为0时是不扩充（这种情况下写入超过范围会出错）
        /// </summary>
        protected int _expandStep = 1024;

        /// <summary>
        /// 数据是否自动扩充容量
        /// </summary>
        protected bool _autoExpand = true;

        /// <summary>
        /// 字节顺序
        /// </summary>
        protected bool _isLittleEndian = false;

        /// <summary>
        /// 无参构造
        /// </summary>
        public ByteArray()
        {
            // Default buffer of 256 bytes; writes past it grow it in steps of _expandStep.
            _byte = new byte[256];
            _capacity = 256;
        }

        /// <summary>
        /// 构造字节数组
        /// </summary>
        /// <param name="capacity">指定初始大小</param>
        public ByteArray(int capacity)
        {
            this._byte = new byte[capacity];
            this._capacity = capacity;
        }

        /// <summary>
        /// 构造字节数组
        /// </summary>
        /// <param name="bytes">初始数据</param>
        public ByteArray(byte[] bytes)
        {
            _position = 0;
            this._byte = bytes;
            _length = bytes.Length;
            // The given array is used directly rather than copied, so later writes through this
            // object can change the caller's array.
            _capacity = _byte.Length;
            _autoExpand = true;
        }

        /// <summary>
        /// 清空数据
        /// </summary>
        public void clear()
        {
            _position = 0;
            _length = 0;
        }

        /// <summary>
        /// 转换为字节数组
        /// </summary>
        public byte[] toArray()
        {
            byte[] newBytes = new byte[_length];
            // Only the first _length bytes are returned; unused capacity is left out.
            Array.Copy(_byte, newBytes, _length);
            return newBytes;
        }

        /// <summary>
        /// 数据是否自动扩充容量
        /// </summary>
        public bool autoExpand
        {
            get { return _autoExpand; }
            set { _autoExpand = value; }
        }

        /// <summary>
        /// 自动扩充容量的尺寸设置,
        /// 为0时是不扩充
        /// </summary>
        public int expandStep
        {
            get { return _expandStep; }
            set { _expandStep = value; }
        }

        /// <summary>
        /// 设置字节流的写顺序为小字节在前
        /// </summary>
        public bool isLittleEndian
        {
            get { return _isLittleEndian; }
            set
            {
                _isLittleEndian = value;
            }
        }

        /// <summary>
        /// 反转数组字节顺序，传入期待的字节顺序
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private byte[] flip(byte[] bytes)
        {
            // The bytes are reversed only when the machine's byte order differs from the order
            // asked for, so BitConverter results match _isLittleEndian.
            if (BitConverter.IsLittleEndian != _isLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        /// <summary>
        /// 可读取的剩余数据长度
        /// </summary>
        public int bytesAvailable
        {
            get { return this._length - this._position; }
        }

        /// <summary>
        /// 可进行读写操作的位置
        /// </summary>
        public int position
        {
            get { return this._position; }
            set { this._position = value; }
        }

        /// <summary>
        /// 数据长度
        /// </summary>
        public int length
        {
            get { return _length; }
        }

        /// <summary>
        /// 内部字节数组的总容量
        /// </summary>
        public int capacity
        {
            get { return _capacity; }
            set { value = _capacity; }
        }


        /// <summary>
        /// 指定长度剪切字节数组，实现方式是从在首位开始删减，之后的数据往前移。
        /// </summary>
        /// <param name="len">剪切长度</param>
        public void cut(int len)
        {
            if (len >= _length)
            {
                clear();
            }
            else if (len > 0)
            {
                // Moves the remaining bytes to the front: with _length 10 and len 3, bytes 3..9
                // become 0..6.
                for (int i = 0, j = len, l = _length - len; i < l; i++, j++)
                {
                    this._byte[i] = this._byte[j];
                }
                // Afterwards the position is at the new end of the data, so the next write
                // appends.
                this._position = _length - len;
                this._length = _length - len;
            }
        }

        /// <summary>
        /// 读取一个布尔值
        /// </summary>
        /// <returns></returns>
        public bool readBoolean()
        {
            return BitConverter.ToBoolean(this._byte, this._position++);
        }

        /// <summary>
        /// 从字节流中读取一个字节
        /// 返回值的范围是从 0 到 255。
        /// </summary>
        /// <returns></returns>
        public int readByte()
        {
            return this._byte[this._position++] & 0xFF;
        }

        /// <summary>
        /// 从字节流中读取一个字节数组
        /// 从当前的 position 开始读取一定长度返回，如果中途超出了范围，返回结果长度会小于设定值。
        /// </summary>
        /// <param name="len">要读取的长度</param>
        /// <returns></returns>
        public ByteArray readBytes(int len)
        {
            // A new buffer of exactly len bytes; reading can return fewer if the source runs out.
            ByteArray bytes = new ByteArray(len);
            readBytes(bytes, 0, len);
            bytes.position = 0;
            return bytes;
        }

        /// <summary>
        /// 从指定的 position 开始一次性读取字节流中的所有数据，写到ByteArray 对象中，ByteArray 对象的写位置和读取偏移量都从 0 开始。
        /// </summary>
        /// <param name="bytes"></param>
        public void readBytes(ByteArray bytes)
        {
            if (this._length > this._position) readBytes(bytes, 0, this._length - this._position);
        }

        /// <summary>
        /// 从指定的 position 开始读取字节流中的 length 个数据，写到ByteArray 对象的指定偏移量处。
        /// 一般用于将ByteArray当字节池循环使用，缓存方式使用。
        /// </summary>
        /// <param name="bytes">目标ByteArray</param>
        /// <param name="offset">目标偏移量</param>
        public void readBytes(ByteArray bytes, int offset)
        {
            if (this._length > this._position) readBytes(bytes, offset, this._length - this._position);
        }

        /// <summary>
        /// 从指定的 position 开始读取字节流中的 length 个数据，写到ByteArray 对象的指定偏移量处。
        /// 一般用于将ByteArray当字节池循环使用，缓存方式使用。
        /// </summary>
        /// <param name="bytes">目标ByteArray</param>
        /// <param name="offset">目标偏移量</param>
        /// <param name="len">期望读取的长度</param>
        public void readBytes(ByteArray bytes, int offset, int len)
        {
            if (this._length - this._position < len) len = Math.Max(0, this._length - this._position);
            // checkExpand counts from the target's position; the copy ends at offset + len.
            bytes.checkExpand(offset + len - bytes._position);
            Array.Copy(this._byte, this._position, bytes._byte, offset, len);
            // The target's length only grows, so writing into the middle of a buffer keeps its
            // tail.
            bytes._length = Math.Max(bytes._length, offset + len);
            this._position += len;
        }

        /// <summary>
        /// 从字节流中读取一个 IEEE 754 双精度（64 位）浮点数    
        /// </summary>
        /// <returns></returns>
        public double readDouble()
        {
            // Reads 8 bytes at the current position, then puts them into machine order before
            // converting.
            byte[] bytes = readBytes(8)._byte;
            flip(bytes);
            double v = BitConverter.ToDouble(bytes, 0);

            return v;
        }

        /// <summary>
        /// 从字节流中读取一个 IEEE 754 长整数
        /// </summary>
        /// <returns></returns>
        public long readLong()
        {
            byte[] bytes = readBytes(8)._byte;
            flip(bytes);
            long v = BitConverter.ToInt64(bytes, 0);

            return v;
        }

        /// <summary>
        /// 从字节流中读取一个 IEEE 754 单精度（32 位）浮点数
        /// </summary>
        /// <returns></returns>
        public float readFloat()
        {
            byte[] bytes = readBytes(4)._byte;
            flip(bytes);
            float v = BitConverter.ToSingle(bytes, 0);

            return v;
        }

        /// <summary>
        /// 从字节流中读取一个带符号的 32 位整数
        /// </summary>
        /// <returns></returns>
        public int readInt()
        {
            byte[] bytes = readBytes(4)._byte;
            flip(bytes);
            int v = BitConverter.ToInt32(bytes, 0);

            return v;

        }

        /// <summary>
        /// 从字节流中读取带符号的 16 位整数
        /// 返回值的范围是从 -32768 到 32767
        /// </summary>
        /// <returns></returns>
        public short readShort()
        {
            byte[] bytes = readBytes(2)._byte;
            flip(bytes);
            short v = BitConverter.ToInt16(bytes, 0);

            return v;
        }

        /// <summary>
        /// 从字节流中读取无符号的字节
        /// 返回值的范围是从 0 到 255
        /// </summary>
        /// <returns></returns>
        public uint readUByte()
        {
            return this._byte[this._position++] & 0xFFu;
        }

        /// <summary>
        /// 从字节流中读取无符号的 16 位整数
        /// 返回值的范围是从 0 到 65535。
        /// </summary>
        /// <returns></returns>
        public ushort readUShort()
        {
            byte[] bytes = readBytes(2)._byte;
            flip(bytes);
            ushort v = BitConverter.ToUInt16(bytes, 0);

            return v;
        }

        /// <summary>
        /// 从字节流中读取无符号的 32 位整数
        /// 返回值的范围是从 0 到 4294967295
        /// </summary>
        /// <returns></returns>
        public uint readUInt()
        {
            byte[] bytes = readBytes(4)._byte;
            flip(bytes);
            uint v = BitConverter.ToUInt32(bytes, 0);

            return v;
        }

        /// <summary>
        /// 从字节流中读取一个 UTF-8 字符串。假定字符串的前缀是无符号的 16 位整数（以字节表示）。
        /// UTF 采用大端字节顺序
        /// </summary>
        /// <returns></returns>
        public string readUTF()
        {
            // A 2-byte length prefix in the current byte order, then that many UTF-8 bytes.
            int len = readUShort();
            string s = readstr(readBytes(len)._byte);
            return s;
        }

        /// <summary>
        /// 从字节流中读取一个由指定长度的字节构成的字符串（作为参数传入）。
        /// UTF 采用大端字节顺序
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public string readUTFBytes(int length)
        {
            return readstr(readBytes(length)._byte);
        }

        /// <summary>
        /// 读一定长度的数组后转换成UTF8的字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        string readstr(byte[] bytes)
        {
            int len = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                // Decoding stops at the first zero byte, so zero-padded fixed-width fields give
                // the text without the padding.
                if (bytes[i] != 0x0)
                    len++;
                else
                    break;
            }
            return Encoding.UTF8.GetString(bytes, 0, len);
        }

        /// <summary>
        /// 考虑到写入影响了长度因此需要在前面变更长度
        /// </summary>
        private void changeLength()
        {
            // Length only grows when a write goes past the old end; overwriting earlier data
            // leaves it unchanged.
            if (this._position > this._length)
            {
                this._length = this._position;
            }
        }

        /// <summary>
        /// 在字节流中写入一个布尔值
        /// </summary>
        /// <param name="b"></param>
        public void writeBoolean(bool b)
        {
            checkExpand(1);
            byte[] bytes = BitConverter.GetBytes(b);
            Array.Copy(bytes, 0, this._byte, this._position, 1);
            this._position += 1;
            changeLength();
        }

        /// <summary>
        /// 写一个字节到buff中，。把写入的一个有符号的整数，根据字节要求截断
        /// </summary>
        /// <param name="b"></param>
        public void writeByte(int b)
        {
            // Keeps the low 8 bits: 0x1FF is written as 0xFF, and -1 as 0xFF.
            writeByte((byte)(0xFF & b));
        }

        /// <summary>
        /// 写一个字节到buff中。
        /// </summary>
        /// <param name="b"></param>
        public void writeByte(byte b)
        {
            checkExpand(1);
            this._byte[this._position++] = b;
            changeLength();
        }

        /// <summary>
        /// 写一个字节流到buff中。
        /// </summary>
        /// <param name="bytes"></param>
        public void writeBytes(byte[] bytes)
        {
            writeBytes(new ByteArray(bytes));
        }

        /// <summary>
        /// 从ByteArray 对象中写入长度为 length 的字节序列，写入字节流的起始位置由 offset 指定。
        /// 不写入任何长度前缀。
        /// </summary>
        /// <param name="bytes"></param>
        public void writeBytes(ByteArray bytes)
        {
            writeBytes(bytes, 0, bytes.length);
        }
        
        /// <summary>
        /// 从字节流中的指定偏移量开始，写入一个ByteArray 对象的所有数据。
        /// </summary>
        /// <param name="bytes">目标ByteArray</param>
        /// <param name="offset">目标偏移量</param>
        public void writeBytes(ByteArray bytes, int offset)
        {
            writeBytes(bytes, offset, bytes.length - offset);
        }

        /// <summary>
        /// 从字节流中的指定偏移量开始，写入一个ByteArray 长度为 length 的字节序列。
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="offset"></param>
        /// <param name="len"></param>
        public void writeBytes(ByteArray bytes, int offset, int len)
        {
            if (len < 1) return;
            checkExpand(len);
            Array.Copy(bytes._byte, offset, this._byte, this._position, len);
            this._position += len;
            changeLength();
        }

        /// <summary>
        /// 从字节流中的指定偏移量开始，写入一个字节数组长度为 length 的字节序列。
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="offset"></param>
        /// <param name="len"></param>
        public void writeBytes(byte[] bytes, int offset, int len)
        {
            if (len < 1) return;
            checkExpand(len);
            Array.Copy(bytes, offset, this._byte, this._position, len);
            this._position += len;
            changeLength();
        }

        /// <summary>
        /// 在字节流中写入一个 IEEE 754 双精度（64 位）浮点数
        /// </summary>
        /// <param name="d"></param>
        public void writeDouble(double d)
        {
            // Bytes are put in the chosen order before they are copied in, so the buffer holds the
            // configured byte order.
            byte[] bytes = BitConverter.GetBytes(d);
            flip(bytes);
            checkExpand(8);
            Array.Copy(bytes, 0, this._byte, this._position, 8);
            this._position += 8;
            changeLength();
        }

        /// <summary>
        /// 在字节流中写入一个 IEEE 754 长整数
        /// </summary>
        /// <param name="d"></param>
        public void writeLong(long d)
        {
            byte[] bytes = BitConverter.GetBytes(d);
            flip(bytes);
            checkExpand(8);
            Array.Copy(bytes, 0, this._byte, this._position, 8);
            this._position += 8;
            changeLength();
        }

        /// <summary>
        /// 在字节流中写入一个 IEEE 754 单精度（32 位）浮点数
        /// </summary>
        /// <param name="f"></param>
        public void writeFloat(float f)
        {
            byte[] bytes = BitConverter.GetBytes(f);
            flip(bytes);
            checkExpand(4);
            Array.Copy(bytes, 0, this._byte, this._position, 4);
            this._position += 4;
            changeLength();
        }

        /// <summary>
        /// 在字节流中写入一个带符号的 32 位整数
        /// </summary>
        /// <param name="i"></param>
        public void writeInt(int i)
        {
            byte[] bytes = BitConverter.GetBytes(i);
            flip(bytes);
            checkExpand(4);
            Array.Copy(bytes, 0, this._byte, this._position, 4);
            this._position += 4;
            changeLength();
        }

        /// <summary>
        /// 转换素大端顺序有符号数字短整数并写入
        /// </summary>
        /// <param name="s"></param>
        public void writeShort(int s)
        {
            writeShort((short)s);
        }

        /// <summary>
        /// 在字节流中写入一个带符号的 16 位整数
        /// </summary>
        /// <param name="s"></param>
        public void writeShort(short s)
        {
            byte[] bytes = BitConverter.GetBytes(s);
            flip(bytes);
            checkExpand(2);
            Array.Copy(bytes, 0, this._byte, this._position, 2);
            this._position += 2;
            changeLength();
        }

        /// <summary>
        /// 在字节流中写入一个无符号的 32 位整数
        /// </summary>
        /// <param name="u"></param>
        public void writeUInt(uint u)
        {
            byte[] bytes = BitConverter.GetBytes(u);
            flip(bytes);
            checkExpand(4);
            Array.Copy(bytes, 0, this._byte, this._position, 4);
            this._position += 4;
            changeLength();
        }

        /// <summary>
        /// 在字节流中写入一个 UTF-8 字符串。先写入以字节表示的 UTF-8 字符串长度（作为 16 位整数），然后写入表示字符串字符的字节。
        /// UTF 采用大端字节顺序
        /// </summary>
        /// <param name="s"></param>
        public void writeUTF(string s)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            // Grows the buffer once for the prefix plus the text before either is written.
            checkExpand(bytes.Length + 2);
            // The prefix is a 16-bit value, so a string longer than 65535 UTF-8 bytes cannot be
            // stored correctly.
            writeShort((short)bytes.Length);
            Array.Copy(bytes, 0, this._byte, this._position, bytes.Length);
            this._position += bytes.Length;
            changeLength();
        }

        /// <summary>
        /// 在字节流中写入一个由 UTF-8 字节表示的字符串。
        /// UTF 采用大端字节顺序
        /// </summary>
        /// <param name="s"></param>
        public void writeUTFBytes(string s)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            checkExpand(bytes.Length);
            Array.Copy(bytes, 0, this._byte, this._position, bytes.Length);
            this._position += bytes.Length;
            changeLength();
        }

        /// <summary>
        /// 提供按索引直接访问字节数组的方法
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public int this[int index]
        {
            get
            {
                return this._byte[index];
            }
            set
            {
                this._byte[index] = (byte)value;
            }
        }

        /// <summary>
        /// 检查容量，开启自动扩充时按扩充尺寸扩大内部数组。
        /// 大部分写入方法都要调用这个方法。
        /// </summary>
        /// <param name="needLen">需要的长度</param>
        protected virtual void checkExpand(int needLen)
        {
            if (_autoExpand && _expandStep > 0)
            {              

                // needLen now holds the shortfall past the current capacity; zero or less means no
                // growth is needed.
                needLen = needLen + _position - _capacity;
                if (needLen > 0)
                {
                    int newLen = _expandStep;
                    // Grows in whole steps: with a step of 1024 and a shortfall of 1500, capacity
                    // rises by 2048.
                    while (needLen > newLen)
                    {
                        newLen += _expandStep;
                    }
                    _capacity += newLen;
                    byte[] newByte = new byte[this._capacity];

                    // Only the data up to _length is copied; bytes between length and capacity are
                    // dropped.
                    Array.Copy(_byte, newByte, _length);
                    _byte = newByte;
                }
            }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public ByteArray clone()
        {
            ByteArray newba = new ByteArray(_length);
            Array.Copy(_byte, newba._byte, _length);
            newba._length = _length;
            newba._isLittleEndian = _isLittleEndian;
            newba._autoExpand = _autoExpand;
            newba._expandStep = _expandStep;
            return newba;
        }
    }
}
