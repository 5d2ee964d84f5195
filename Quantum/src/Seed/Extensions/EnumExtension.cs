/*
 * Converts an enum value to int via Convert.ToInt32; values outside int range throw.
 */
using System;

namespace Quantum.Seed.Extensions
{
    public static class EnumExtension
    {
        public static int toInt32(this Enum _enum)
        {
            return Convert.ToInt32(_enum);
        }
    }
}
