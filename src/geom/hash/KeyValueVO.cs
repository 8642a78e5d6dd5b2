/*
 * Linked-list node used by Hash; isDelete marks a removed node while its prev and next stay usable
 * by iterators.
 */
namespace Valvobex.geom.hash
{
    /// <summary>
    /// 双向链表节点，保存一对Key和Value
    /// </summary>
    public class KeyValueVO<T1, T2>
    {
        public T1 key;
        public T2 value;
        public bool isDelete = false;
        public KeyValueVO<T1, T2> prev = null;
        public KeyValueVO<T1, T2> next = null;

        public KeyValueVO(T1 key, T2 value)
        {
            this.key = key;
            this.value = value;
        }
    }
}
