using System.Collections;
using Valvobex.geom.hash;

namespace Valvobex.events
{
    /// <summary>
    /// 事件分发器，模拟类似flash as3中的事件体系
    /// 
    /// <para>代码模块化</para>
    /// <para>MVC模式</para>
    /// <para>和别的模块或者类通讯的一个最好的方法</para>
    /// </summary>
    public class EventDispatcher
    {
        /// <summary>
        /// 添加一个监听器
        /// <example>
        /// <code lang="cs">
        /// 用法如下：
        /// EventDispatcher ed = new EventDispatcher();
        /// EventDispatcher.Callback cb = delegate() { Console.WriteLine("hi"); };
        /// ed.addEventListener("event_one", cb);
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <param name="listener">监听器</param>
        public virtual void addEventListener(string type, Callback listener)
        {
            // Each type owns one Hash keyed by the listener delegate. Delegates with the same
            // target and method are equal, so adding the same listener twice keeps one entry. All
            // Callback arities registered for a type share this Hash.
            Hash hash;
            if (this._dict.Contains(type))
            {
                hash = this._dict[type] as Hash;
            }
            else
            {
                hash = new Hash();
                this._dict.Add(type, hash);
            }
            // Hash puts new keys in front, so listeners are called newest first.
            hash.Add(listener, listener);
        }
        /// <summary>
        /// 添加一个监听器
        /// <example>
        /// <code lang="cs">
        /// 用法如下：
        /// EventDispatcher ed = new EventDispatcher();
        /// EventDispatcher.Callback&lt;int&gt; cb = delegate(int arg) { Console.WriteLine(arg); };
        /// ed.addEventListener("event_one", cb);
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <param name="listener">监听器</param>
        public virtual void addEventListener<T>(string type, Callback<T> listener)
        {
            Hash hash;
            if (this._dict.Contains(type))
            {
                hash = this._dict[type] as Hash;
            }
            else
            {
                hash = new Hash();
                this._dict.Add(type, hash);
            }
            // Same storage as the no-argument form. A type must only be dispatched with the
            // delegate type its listeners were added as.
            hash.Add(listener, listener);
        }
        /// <summary>
        /// 添加一个监听器
        /// <example>
        /// <code lang="cs">
        /// 用法如下：
        /// EventDispatcher ed = new EventDispatcher();
        /// EventDispatcher.Callback&lt;int, int&gt; cb = delegate(int arg1, int arg2) { Console.WriteLine(arg1); };
        /// ed.addEventListener("event_one", cb);
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <param name="listener">监听器</param>
        public virtual void addEventListener<T1, T2>(string type, Callback<T1, T2> listener)
        {
            Hash hash;
            if (this._dict.Contains(type))
            {
                hash = this._dict[type] as Hash;
            }
            else
            {
                hash = new Hash();
                this._dict.Add(type, hash);
            }
            hash.Add(listener, listener);
        }
        /// <summary>
        /// 添加一个监听器
        /// <example>
        /// <code lang="cs">
        /// 用法如下：
        /// EventDispatcher ed = new EventDispatcher();
        /// EventDispatcher.Callback&lt;int, int, int&gt; cb = delegate(int arg1, int arg2, int arg3) { Console.WriteLine(arg1); };
        /// ed.addEventListener("event_one", cb);
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <param name="listener">监听器</param>
        public virtual void addEventListener<T1, T2, T3>(string type, Callback<T1, T2, T3> listener)
        {
            Hash hash;
            if (this._dict.Contains(type))
            {
                hash = this._dict[type] as Hash;
            }
            else
            {
                hash = new Hash();
                this._dict.Add(type, hash);
            }
            hash.Add(listener, listener);
        }

        /// <summary>
        /// 派发一个事件
        /// <example>
        /// <code lang="cs">
        /// 用法如下：
        /// EventDispatcher ed = new EventDispatcher();
        /// ed.dispatchEvent("event_one");
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="type">事件类型</param>
        public virtual void dispatchEvent(string type)
        {
            Hash hash = null;
            // currentTarget is one static slot. Saving and restoring it lets a listener dispatch
            // on another dispatcher and still see this one as target once that call returns.
            EventDispatcher outer = UEvent.currentTarget;
            UEvent.currentTarget = this;
            // Hashtable returns null for an unknown type, so dispatching a type with no listeners
            // does nothing. A null type throws.
            if ((hash = this._dict[type] as Hash) != null)
            {
                // A listener may remove itself or others during the call and iteration goes on.
                // Listeners added during the call are put in front and are not reached in this
                // pass.
                IIterator it = hash.Iterator;
                while (it.MoveNext())
                {
                    (it.Value as Callback).Invoke();
                }
            }
            UEvent.currentTarget = outer;
        }
        /// <summary>
        /// 派发一个事件
        /// <example>
        /// <code lang="cs">
        /// 用法如下：
        /// EventDispatcher ed = new EventDispatcher();
        /// ed.dispatchEvent&lt;int&gt;("event_one", 123);
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="type">事件类型</param>
        public virtual void dispatchEvent<T>(string type, T arg)
        {
            Hash hash = null;
            EventDispatcher outer = UEvent.currentTarget;
            UEvent.currentTarget = this;
            // A listener stored with another Callback signature casts to null here, and its Invoke
            // then throws NullReferenceException.
            if ((hash = this._dict[type] as Hash) != null)
            {
                IIterator it = hash.Iterator;
                while (it.MoveNext())
                {
                    (it.Value as Callback<T>).Invoke(arg);
                }
            }
            UEvent.currentTarget = outer;
        }
        /// <summary>
        /// 派发一个事件
        /// <example>
        /// <code lang="cs">
        /// 用法如下：
        /// EventDispatcher ed = new EventDispatcher();
        /// ed.dispatchEvent&lt;int, int&gt;("event_one", 123, 123);
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="type">事件类型</param>
        public virtual void dispatchEvent<T1, T2>(string type, T1 arg1, T2 arg2)
        {
            Hash hash = null;
            EventDispatcher outer = UEvent.currentTarget;
            UEvent.currentTarget = this;
            if ((hash = this._dict[type] as Hash) != null)
            {
                IIterator it = hash.Iterator;
                while (it.MoveNext())
                {
                    (it.Value as Callback<T1, T2>).Invoke(arg1, arg2);
                }
            }
            UEvent.currentTarget = outer;
        }
        /// <summary>
        /// 派发一个事件
        /// <example>
        /// <code lang="cs">
        /// 用法如下：
        /// EventDispatcher ed = new EventDispatcher();
        /// ed.dispatchEvent&lt;int, int, int&gt;("event_one", 123, 123, 123);
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="type">事件类型</param>
        public virtual void dispatchEvent<T1, T2, T3>(string type, T1 arg1, T2 arg2, T3 arg3)
        {
            Hash hash = null;
            EventDispatcher outer = UEvent.currentTarget;
            UEvent.currentTarget = this;
            if ((hash = this._dict[type] as Hash) != null)
            {
                IIterator it = hash.Iterator;
                while (it.MoveNext())
                {
                    (it.Value as Callback<T1, T2, T3>).Invoke(arg1, arg2, arg3);
                }
            }
            UEvent.currentTarget = outer;
        }

        /// <summary>
        /// 检查是否已经有这个type对应的监听器了
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <returns>有这个监听器就返回true，反之返回false</returns>
        public virtual bool hasEventListener(string type)
        {
            // Checks the count because removing the last listener leaves an empty Hash behind for
            // the type.
            Hash hash = this._dict[type] as Hash;
            return hash != null && hash.Count > 0;
        }

        /// <summary>
        /// 检查是否已经有这个type对应的监听器了
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <returns>有这个监听器就返回true，反之返回false</returns>
        public virtual bool hasEventListener(string type, Callback listener)
        {
            Hash hash;
            if ((hash = this._dict[type] as Hash) != null)
            {
                // Matches by delegate equality, so a new delegate over the same method and target
                // is found.
                return hash.Contains(listener);
            }
            return false;
        }
        /// <summary>
        /// 检查是否已经有这个type对应的监听器了
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <returns>有这个监听器就返回true，反之返回false</returns>
        public virtual bool hasEventListener<T>(string type, Callback<T> listener)
        {
            Hash hash;
            if ((hash = this._dict[type] as Hash) != null)
            {
                return hash.Contains(listener);
            }
            return false;
        }
        /// <summary>
        /// 检查是否已经有这个type对应的监听器了
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <returns>有这个监听器就返回true，反之返回false</returns>
        public virtual bool hasEventListener<T1, T2>(string type, Callback<T1, T2> listener)
        {
            Hash hash;
            if ((hash = this._dict[type] as Hash) != null)
            {
                return hash.Contains(listener);
            }
            return false;
        }
        /// <summary>
        /// 检查是否已经有这个type对应的监听器了
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <returns>有这个监听器就返回true，反之返回false</returns>
        public virtual bool hasEventListener<T1, T2, T3>(string type, Callback<T1, T2, T3> listener)
        {
            Hash hash;
            if ((hash = this._dict[type] as Hash) != null)
            {
                return hash.Contains(listener);
            }
            return false;
        }

        /// <summary>
        /// 移除一个监听器
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <param name="listener">监听器</param>
        public virtual void removeEventListener(string type, Callback listener)
        {
            Hash hash;
            if ((hash = this._dict[type] as Hash) != null)
            {
                // Removing an unknown listener, or from an unknown type, does nothing. The emptied
                // Hash stays in _dict.
                hash.Remove(listener);
            }
        }
        /// <summary>
        /// 移除一个监听器
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <param name="listener">监听器</param>
        public virtual void removeEventListener<T>(string type, Callback<T> listener)
        {
            Hash hash;
            if ((hash = this._dict[type] as Hash) != null)
            {
                hash.Remove(listener);
            }
        }
        /// <summary>
        /// 移除一个监听器
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <param name="listener">监听器</param>
        public virtual void removeEventListener<T1, T2>(string type, Callback<T1, T2> listener)
        {
            Hash hash;
            if ((hash = this._dict[type] as Hash) != null)
            {
                hash.Remove(listener);
            }
        }
        /// <summary>
        /// 移除一个监听器
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <param name="listener">监听器</param>
        public virtual void removeEventListener<T1, T2, T3>(string type, Callback<T1, T2, T3> listener)
        {
            Hash hash;
            if ((hash = this._dict[type] as Hash) != null)
            {
                hash.Remove(listener);
            }
        }

        /// <summary>
        /// 移除所有的监听器
        /// <example>
        /// <code lang="cs">
        /// 用法如下：
        /// EventDispatcher ed = new EventDispatcher();
        /// ed.removeAllEventListener();
        /// </code>
        /// </example>
        /// </summary>
        public virtual void removeAllEventListener()
        {
            // Empties each per-type Hash before dropping the table. A dispatch already in progress
            // still calls the listeners after its current one, because the cleared nodes keep
            // their links.
            Hash hash;
            foreach (DictionaryEntry de in this._dict)
            {
                hash = de.Value as Hash;
                if (hash != null)
                {
                    hash.Clear();
                }
            }
            this._dict.Clear();
        }

        /// <summary>
        /// Maps each event type string to its Hash of listeners. Hashtable gives null for a missing
        /// key, and every lookup here relies on that.
        /// </summary>
        private Hashtable _dict = new Hashtable();

        /// <summary>
        /// 监听器
        /// </summary>
        public delegate void Callback();
        /// <summary>
        /// 监听器
        /// </summary>
        /// <param name="arg"></param>
        public delegate void Callback<T>(T arg);
        /// <summary>
        /// 监听器
        /// </summary>
        /// <param name="arg"></param>
        public delegate void Callback<T1, T2>(T1 arg1, T2 arg2);
        /// <summary>
        /// 监听器
        /// </summary>
        /// <param name="arg"></param>
        public delegate void Callback<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);
    }
}
