/*
 * String helpers: a null-or-empty check and a listing of a string's character codes.
 */
using System.Text;

namespace RalneVia.Utils
{
	public static class StringExtensions
	{

		public static bool IsNullOrEmpty(this string x)
		{
			return string.IsNullOrEmpty(x);
		}

		/// <summary>
		/// Writes each UTF-16 code unit as a decimal number separated by spaces. For example, "AB"
		/// gives "65 66", a surrogate pair gives two numbers, and "" gives "".
		/// </summary>
		public static string ToByteString(this string x)
		{
			var builder = new StringBuilder();
			var sep = string.Empty;
			foreach (var current in x)
			{
				builder.Append(sep + ((int)current));
				sep = " ";
			}
		    return builder.ToString();
		}
    }
}
