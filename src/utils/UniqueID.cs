/*
 * Hands out increasing integer IDs per instance, starting at 1; each read of id returns the next
 * value under a lock.
 */
namespace Valvobex.utils
{
    public class UniqueID
    {
        private int _id = 1;
        public object _lock = new object();

        public int id
        {
            get
            {
                lock (_lock)
                {
                    return _id++;
                }
            }
        }
    }
}
