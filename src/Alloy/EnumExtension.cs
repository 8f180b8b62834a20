/*
 * Checks that every bit of a flag is set in an enum value, comparing both as 32-bit integers.
 */
using System;

namespace Alloy
{
    public static class EnumExtension
    {
        public static bool HasFlag(this Enum keys, Enum flag)
        {
            var key = Convert.ToInt32(keys);
            var f = Convert.ToInt32(flag);
            return (key & f) == f;
        }
    }
}
