/*
 * Converts strings and ints to enum values, falling back to a given default instead of throwing,
 * and finds an enum's largest member.
 */
using System.Linq;
using System;
using System.Linq;

namespace Assets.Quantum.Utils
{
    public class EnumUtil
    {
        public static TEnum fromString<TEnum>(string _value, TEnum _defaultIfNotFound) where TEnum : struct
        {
            // TryParse also accepts numeric strings, so "7" yields value 7 even if no member has
            // that value.
            if(Enum.TryParse<TEnum>(_value, out TEnum _result) == true)
            {
                return _result;
            }
            else
            {
                return _defaultIfNotFound;
            }
        }

        public static TEnum fromInt<TEnum>(int _value, TEnum _defaultIfNotFound) where TEnum : struct
        {
            // Flag combinations are not members, so they fall back; an underlying type other than
            // int makes IsDefined throw.
            if (Enum.IsDefined(typeof(TEnum), _value) == true)
            {
                return (TEnum)((object)_value);
            }
            else
            {
                return _defaultIfNotFound;
            }
        }

        public static T getHighestEnumValue<T>() where T : Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>().Max();
        }
    }
}
