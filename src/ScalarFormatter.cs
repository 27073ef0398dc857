using System;
using System.Globalization;

namespace Web.Enhancements.Rest
{
    /// <summary>
    /// Converts request text into the scalar types that parameters and form properties may have.
    /// </summary>
    static class ScalarFormatter
    {
        /// <summary>
        /// Supported: string, bool, char, the integer and floating-point types, decimal, DateTime
        /// and enums.
        /// </summary>
        public static bool IsTypeSupported(Type type)
        {
            if (type.IsEnum)
                return true;

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.String:
                case TypeCode.Boolean:
                case TypeCode.Char:
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                case TypeCode.DateTime:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Enums are parsed by name; everything else converts with the invariant culture, so "1.5"
        /// is one and a half whatever the server's culture.
        /// </summary>
        public static object FromString(string value, Type type)
        {
            if (type.IsEnum)
                return Enum.Parse(type, value);

            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
