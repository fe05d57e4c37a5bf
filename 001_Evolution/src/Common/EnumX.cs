/*
 * Generic enum helpers: strict parsing, and a flag test done on 64-bit integer values.
 */
using System;

namespace Evolution.Common
{
    public static class EnumX
    {
        public static bool TryParse<TEnum>(string value, bool ignoreCase, out TEnum result) where TEnum : struct
        {
            // Enum.TryParse accepts numeric strings, so IsDefined rejects ones like "42" that name
            // no member.
            return Enum.TryParse(value, ignoreCase, out result) && Enum.IsDefined(typeof(TEnum), result);
        }

        public static TEnum Parse<TEnum>(string value, bool ignoreCase) where TEnum : struct
        {
            return (TEnum) Enum.Parse(typeof(TEnum), value, ignoreCase);
        }

        public static bool HasFlag<TEnum>(TEnum value, TEnum flag) where TEnum : struct
        {
            var f = Convert.ToInt64(flag);
            // A zero flag always yields true.
            return (Convert.ToInt64(value) & f) == f;
        }
    }
}
