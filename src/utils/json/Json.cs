/*
 * Holds a JSON object as an insertion-ordered map: _keys records key order and _hash holds the
 * values, and every put, delete and clear updates both so that output follows insertion order. An
 * array-shaped document keeps an ArrayList under ARRAY_KEY with isArray set, which getArray,
 * getArrLen and _Beautify rely on. Encoding and decoding go to static _Encoder and _Decoder
 * instances, one pair built with true and one with false, chosen by the escaping flag. beautify
 * hands the object to _Beautify for indented text.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

namespace Valvobex.utils.json
{
    public class Json
    {
        /// <summary>
        /// This key carries meaning only when isArray is true; getArray() and getArrLen() ignore it
        /// otherwise.
        /// </summary>
        public const string ARRAY_KEY = "___ARRAY___";//作为key的是指数组

        /// <summary>
        /// These four instances are static, so every Json object shares them; the true pair is the
        /// default for ToString, decode and encode.
        /// </summary>
        private static _Encoder _encoder = new _Encoder(true);
        private static _Decoder _decoder = new _Decoder(true);

        private static _Encoder _encoderNo = new _Encoder(false);
        private static _Decoder _decoderNo = new _Decoder(false);

        private bool _isArray = false;
        private ArrayList _keys;
        private Dictionary<object, object> _hash;

        public object usTmp = null;//使用过程中的临时变量

        public Json()
        {
            _keys = new ArrayList();
            _hash = new Dictionary<object, object>();
        }

        public String ToString(bool zhuanyi = true)
        {
            if (zhuanyi)
                return _encoder.parse(this);
            else return _encoderNo.parse(this);
        }

        /// <summary>
        /// 是否是包含数组，如果是包含的，那么就要使用Json.ARRAY_KEY作为key
        /// </summary>
        public bool isArray
        {
            get
            {
                return this._isArray;
            }
            set
            {
                this._isArray = value;
            }
        }
        /// <summary>
        /// Checks presence only: a key stored with putNull still counts, whereas get returns null
        /// both for that key and for a missing one.
        /// </summary>
        public bool has(String key)
        {
            return _hash.ContainsKey(key);
        }

        /// <summary>
        /// 获取数组的长度，如果该json存储了数组并且确实是数组就返回，否则返回0
        /// </summary>
        /// <returns></returns>
        public int getArrLen()
        {
            // Returns 0 both for a non-array and for an array-shaped object whose ARRAY_KEY entry
            // is missing, so 0 does not tell these apart from an empty array.
            if (_isArray)
            {
                ArrayList list = this.getArray(Json.ARRAY_KEY);
                if (list != null) return list.Count;
            }
            return 0;
        }
        /// <summary>
        /// 以{"___ARRAY___":[]}的格式获取数据，如果当前类是数组类型，那么这里将返回此数组
        /// </summary>
        /// <returns></returns>
        public ArrayList getArray()
        {
            if (_isArray)
            {
                return getArray(Json.ARRAY_KEY);
            }
            return null;
        }

        /********************************put存入数据begin***************************/
        public void putNull(String key)
        {
            // Every setter follows this pattern. An existing key keeps its place in _keys and only
            // its value changes, and a new key is appended to both collections, so the order is
            // that of first insertion.
            if (_hash.ContainsKey(key))
                _hash[key] = null;
            else
            {
                this._keys.Add(key);
                this._hash.Add(key, null);
            }
        }

        public Object get(String key)
        {
            if (this._hash.ContainsKey(key)) return this._hash[key];
            else return null;
        }
        public Json getJson(String key)
        {
            Object o = this.get(key);
            if (o != null && o is Json)
            {
                return (Json)o;
            }
            else return null;
        }

        public String getString(String key)
        {
            // Concatenation turns any value into text: a stored null and a missing key both give
            // "", and a nested Json or ArrayList gives its type name rather than JSON text.
            if (this._hash.ContainsKey(key)) return this._hash[key] + "";
            else return "";
        }

        public Boolean getBoolean(String key)
        {
            // The value is cast directly, so it must have been stored as a Boolean; a missing key
            // gives false.
            if (this._hash.ContainsKey(key)) return (Boolean)this._hash[key];
            else return false;
        }

        public long getLong(String key)
        {
            if (!this._hash.ContainsKey(key)) return 0;
            object d = this._hash[key];
            // A long is returned as is; any other value goes through its text. A stored int 42
            // gives "42" and then 42, and text that does not parse, such as "4.5" or a null value,
            // gives 0.
            if (d is long) return (long)d;
            long l = 0;
            if (long.TryParse(d + "", out l))
                return l;
            return 0;
        }
        public int getInt(String key)
        {
            if (!this._hash.ContainsKey(key)) return 0;
            object d = this._hash[key];
            // Same approach as getLong: a long beyond int range fails TryParse and gives 0, and a
            // double 3.0 formats as "3" and parses to 3.
            if (d is int) return (int)d;
            int l = 0;
            if (int.TryParse(d + "", out l))
                return l;
            return 0;
        }
        public Double getDouble(String key)
        {
            if (!this._hash.ContainsKey(key)) return 0;
            object d = this._hash[key];
            // A stored int or long is not a double, so it goes through its text: 5 becomes "5" and
            // then 5.0. Parsing follows the current culture.
            if (d is double) return (double)d;
            Double l = 0;
            if (Double.TryParse(d + "", out l))
                return l;
            return 0;
        }
        public ArrayList getArray(String key)
        {
            if (!this._hash.ContainsKey(key)) return null;
            object o = this._hash[key];
            // A missing key or a stored null gives null; any other value must be an ArrayList for
            // the cast to succeed.
            return (ArrayList)o;
        }

        public void put(String key, int value)
        {
            if (_hash.ContainsKey(key))
                _hash[key] = value;
            else
            {
                this._keys.Add(key);
                this._hash.Add(key, value);
            }
        }
        public void put(String key, long value)
        {
            if (_hash.ContainsKey(key))
                _hash[key] = value;
            else
            {
                this._keys.Add(key);
                this._hash.Add(key, value);
            }
        }
        public void put(String key, float value)
        {
            if (_hash.ContainsKey(key))
                _hash[key] = value;
            else
            {
                this._keys.Add(key);
                this._hash.Add(key, value);
            }
        }
        public void put(String key, Double value)
        {
            if (_hash.ContainsKey(key))
                _hash[key] = value;
            else
            {
                this._keys.Add(key);
                this._hash.Add(key, value);
            }
        }
        public void put(String key, Boolean value)
        {
            if (_hash.ContainsKey(key))
                _hash[key] = value;
            else
            {
                this._keys.Add(key);
                this._hash.Add(key, value);
            }
        }
        public void put(String key, String value)
        {
            if (_hash.ContainsKey(key))
                _hash[key] = value;
            else
            {
                this._keys.Add(key);
                this._hash.Add(key, value);
            }
        }
        public void put(String key, char value)
        {
            // A char is stored as a one-character string, so getString returns it and the encoders
            // treat it as a string.
            if (_hash.ContainsKey(key))
                _hash[key] = value + "";
            else
            {
                this._keys.Add(key);
                this._hash.Add(key, value + "");
            }
        }
        public void put(String key, ArrayList value)
        {
            if (_hash.ContainsKey(key))
                _hash[key] = value;
            else
            {
                this._keys.Add(key);
                this._hash.Add(key, value);
            }
        }
        public void put(String key, Json value)
        {
            if (_hash.ContainsKey(key))
                _hash[key] = value;
            else
            {
                this._keys.Add(key);
                this._hash.Add(key, value);
            }
        }
        /********************************put存入数据end  ***********************************/
        /// <summary>
        /// 解析json字符串，该方法默认不删除字符串中的格式字符以及不能显示的字符，因为其中含有大量的字符串用数组表示需要保留原格式
        /// 并且其中也可能大量存储字符串，可能会删除字符串中的有效字符，如果需要删除可以设置参数为true
        /// </summary>
        /// <param name="str"></param>
        /// <param name="removeInvalidChar">解析前将字符串中的格式字符删除</param>
        /// <returns></returns>
        public static Json decode(string str, bool removeInvalidChar = false, bool needZhuanyi = true)
        {
            // Any parse exception is written to the console and becomes a null result, so callers
            // must check for null.
            try
            {
                if (needZhuanyi) return Json._decoder.parse(str, removeInvalidChar);
                else return Json._decoderNo.parse(str, removeInvalidChar);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return null;
        }

        /// <summary>
        /// 通过json对象生成一个String
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static string encode(Json json, bool needZhuanyi = true)
        {
            if (needZhuanyi) return Json._encoder.parse(json);
            return Json._encoderNo.parse(json);
        }


        /***********************delete删除数据 begin*******************************/
        public void delete(String key)
        {
            // Removes the key from both collections; a key that is not present leaves both
            // unchanged.
            this._keys.Remove(key);
            this._hash.Remove(key);
        }

        public void clear()
        {
            this._keys.Clear();
            this._hash.Clear();
        }
        /***********************delete删除数据 end*******************************/


        /// <summary>
        /// 获取一个数组，里面含有这一个对象中所有的key，并且按存入的先后顺序排列
        /// </summary>
        /// <returns></returns>
        public System.Collections.ArrayList getAllKeys()
        {
            // Returns the internal list itself, not a copy, so changes made through it alter this
            // object's key order.
            return this._keys;
        }

        public StringBuilder beautify(bool isHtml = false)
        {
            return _Beautify.beautify(this,isHtml);
        }
    }
}
