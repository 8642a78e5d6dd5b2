/*
 * Returns a new random GUID as 32 lowercase hex digits with no hyphens.
 */
using System;


namespace Valvobex.utils
{
    public class UUID
    {
        public static String get()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
