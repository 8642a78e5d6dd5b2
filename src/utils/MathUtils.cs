/*
 * Returns a uniformly distributed double from from up to, but not including, to, using one shared
 * Random.
 */
using System;

namespace Valvobex.utils
{
    class MathUtils
    {
        private static Random _r=new Random();

        public static double getRandom(double from, double to) {

            return _r.NextDouble() * (to - from) + from;

        }
    }
}
