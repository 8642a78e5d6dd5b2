/*
 * Key-value map that keeps insertion order. A Hashtable maps each key to a KeyValueVO node, and
 * the nodes form a doubly linked list behind the sentinel _first, with the newest at the head.
 * Iterators walk that list, so entries come out newest first. Removal unlinks a node but marks it
 * deleted instead of clearing its next link, so an iterator standing on it can continue. This
 * matters to EventDispatcher, whose dispatch loops run listeners that may add or remove listeners
 * mid-walk.
 */
using System;

namespace Valvobex.geom.hash
{
    /// <summary>
    /// js中的关联数组Hash。
    /// 里面用Hashtable做了一个改进，遍历时按添加顺序的倒序取出，后添加的先取出来，先添加的后取出来。
    /// 用了一个双向链表，删除掉hash里面的，那链表也需要移除。
    /// </summary>
    public class Hash
    {
        /// <summary>
        /// Sentinel head with null key and value that is never removed, so every real node has a
        /// non-null prev.
        /// </summary>
        private KeyValueVO<object, object> _first;
        private System.Collections.Hashtable _dict;

        /// <summary>
        /// 生成Hash
        /// </summary>
        public Hash()
        {
            this.init();
        }

        private void init()
        {
            _first = new KeyValueVO<object, object>(null, null);
            _dict = new System.Collections.Hashtable();
        }


        public int Count
        {
            get { return _dict.Count; }
        }


        /// <summary>
        /// 清除
        /// </summary>
        public void Clear()
        {
            // Detaching the list at the sentinel hides every node from new iterators; Count
            // becomes 0.
            _dict.Clear();
            _first.next = null;
        }

        /// <summary>
        /// 添加一个数据
        /// <code lang="cs">
        /// System.Windows.Forms.Form fm = new System.Windows.Forms.Form();
        /// Hash hash = new Hash();
        /// hash.Add("dialog", fm);
        /// hash.Add("fairy", "%");
        /// </code>
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        public void Add(object key, object value)
        {
            // For an existing key, the value is replaced in place and its position is kept; a new
            // key's node goes right after _first. For example, Add(a), Add(b), Add(a,x) iterates
            // b, then a with value x. Hashtable rejects a null key with ArgumentNullException.
            KeyValueVO<object, object> vo = this._dict[key] as KeyValueVO<object, object>;

            if (vo == null)
            {
                vo = new KeyValueVO<object, object>(key, value);
                this._dict.Add(key, vo);
                if (this._first.next == null)
                {
                    this._first.next = vo;
                }
                else
                {
                    this._first.next.prev = vo;
                    vo.next = this._first.next;
                    this._first.next = vo;
                }
                vo.prev = this._first;
            }
            else
                vo.value = value;
        }

        /// <summary>
        /// 移除特定Key的数据
        /// </summary>
        /// <param name="key">Key</param>
        public void Remove(object key)
        {
            KeyValueVO<object, object> vo = this._dict[key] as KeyValueVO<object, object>;
            if (vo != null)
            {
                this._dict.Remove(key);
                
                // The node keeps its next link so an iterator currently on it still reaches later
                // nodes, and isDelete makes iterators skip it. Key and value are cleared so the
                // node no longer references them.
                vo.key = null;
                vo.value = null;
                vo.isDelete = true;

                vo.prev.next = vo.next;
                if (vo.next != null)
                {
                    vo.next.prev = vo.prev;
                }
            }
        }

        /// <summary>
        /// 获取迭代器。
        /// 
        /// <para>.Net中不能用Hashtable中的IEnumerator，因为那是只读的，用那个会有可能无法修改值。</para>
        /// <code lang="cs">
        /// IIterator ite = hash.Iterator;
        /// 
        /// while (ite.MoveNext())
        /// {
        ///     Console.WriteLine("key=" + ite.Key + ", value=" + ite.Value);
        /// }
        /// </code>
        /// </summary>
        public IIterator Iterator
        {
            get
            {
                // Each call gives a fresh iterator starting at the sentinel, so the first MoveNext
                // yields the newest entry.
                return new HashIterator(this._first);
            }
        }

        /// <summary>
        /// 是否包含特定Key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns></returns>
        public bool Contains(object key)
        {
            // Contains and ContainsKey give the same answer.
            return _dict.Contains(key);
        }

        /// <summary>
        /// 是否包含特定Key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns></returns>
        public bool ContainsKey(object key)
        {
            return _dict.ContainsKey(key);
        }

        /// <summary>
        /// 设置或获取与指定的键相关联的值
        /// </summary>
        public object this[object key]
        {
            get
            {
                KeyValueVO<object, object> vo = this._dict[key] as KeyValueVO<object, object>;
                // Returns null both for a missing key and for a stored null value; setting goes
                // through Add, so the same order rules apply.
                return vo != null ? vo.value : null;
            }
            set
            {
                this.Add(key, value);
            }
        }

        private class HashIterator : IIterator
        {
            private KeyValueVO<object, object> _node;

            /// <summary>
            /// 生成
            /// </summary>
            /// <param name="node"></param>
            public HashIterator(KeyValueVO<object, object> node)
            {
                this._node = node;
            }

            /// <summary>
            /// 移动，是否还存在下一个元素
            /// </summary>
            /// <returns></returns>
            public override bool MoveNext()
            {
                // Skips deleted nodes and returns false, with Key and Value null, at the end of
                // the list. A node added after the first MoveNext is inserted ahead of the walk
                // and is not visited.
                while (_node.next != null)
                {
                    _node = _node.next;
                    if (!_node.isDelete)
                    {
                        Key = _node.key;
                        Value = _node.value;
                        return true;
                    }
                }
                Key = null;
                Value = null;
                return false;
            }
        }
    }
    /// <summary>
    /// 迭代器
    /// </summary>
    public abstract class IIterator
    {
        /// <summary>
        /// 遍历到的Key
        /// </summary>
        public object Key;

        /// <summary>
        /// 遍历到的Value
        /// </summary>
        public object Value;

        /// <summary>
        /// 移动一步，是否还有下一个元素
        /// </summary>
        /// <returns></returns>
        public abstract bool MoveNext();
    }
}
