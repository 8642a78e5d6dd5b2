/*
 * Returns a random integer between 1000000 and Int32.MaxValue as lowercase hex; 1000000 itself
 * gives "f4240".
 */
using System;

namespace Valvobex.utils
{
    class RandomUtils
    {
        private static Random _random = new Random((int)(DateUtils.getNowTicks() / 1000));

        public static string getRandomStr()
        {

            return  _random.Next(1000000,Int32.MaxValue).ToString("x");
        }

        
    }
}
