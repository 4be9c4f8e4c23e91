using System;
using System.Reflection;

namespace Assets.Scripts.Utilities.Extensions
{
    public static class FieldInfoExtensions
    {
        public static bool IsNumericType(this FieldInfo field)
        {
            switch (Type.GetTypeCode(field.FieldType))
            {
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32:
                case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64: case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsFloatingPointType(this FieldInfo field)
        {
            return field.FieldType == typeof(float) || field.FieldType == typeof(double) || field.FieldType == typeof(decimal);
        }
    }
}
