using System.Reflection;

namespace Assets.Scripts.Utilities.Extensions
{
    /// <summary>
    /// Only int and float count; double, long and other numeric types return false.
    /// </summary>
    public static class FieldInfoExtensions
    {
        /// <summary>
        /// Whether the field holds a number (an int or a float)
        /// </summary>
        public static bool IsNumericType(this FieldInfo field)
        {
            return field.FieldType == typeof(int) || field.IsFloatingPointType();
        }

        /// <summary>
        /// Whether the field holds a float
        /// </summary>
        public static bool IsFloatingPointType(this FieldInfo field)
        {
            return field.FieldType == typeof(float);
        }
    }
}
