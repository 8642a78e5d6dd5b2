/*
 * Plain mutable field record with no logic; callers set and read each field directly.
 */
namespace Valvobex.data
{
    class DBDataVO
    {
        public int id;
        public string com;
        public string sn;
        public int sensorType;
        public int subType;
        public string data;
        public string time;
        public bool isOk;
    }
}
