/*
 * Helpers for reading text with a moving index: the GetUntilChar and EatUntilChar methods advance
 * a ref cursor, and SplitNonEscaped splits on a separator with backslash escapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalneVia.DJLogging;

namespace Assets.Scripts.Utilities
{
	public static class StringExtensions
	{
		/// <summary>
		/// Strings of one character or none are upper-cased whole; longer ones change only the
		/// first character.
		/// </summary>
		public static string InitCap(this string str)
		{
			if (str.Length > 1)
			{
				return char.ToUpper(str[0]) + str.Substring(1);
			}
			return str.ToUpper();
		}

		public static bool IsLetter(this char c)
		{
			return (c >= 'A' && c <= 'Z') ||
				   (c >= 'a' && c <= 'z');
		}

		/// <summary>
		/// Reads from idx up to any end char and leaves idx on it; if text runs out, it throws when
		/// mustFind is set, else returns what was read with cHit a space.
		/// </summary>
		public static string GetUntilChar(this string text, ref int idx, bool mustFind, out char cHit, params char[] endChars)
		{
			cHit = ' ';
			int start = idx;
			StringBuilder sb = new StringBuilder();
			var endC = false;

			while (!(endC = endChars.Contains(text[idx])))
			{
				sb.Append(text[idx]);
				idx++;
				if (idx >= text.Length)
				{
					if (mustFind)
					{
						var charList = new StringBuilder();
						var sep = string.Empty;
						foreach (var c in endChars)
						{
							charList.Append(sep);
							charList.Append(c);
							sep = ", ";
						}
						throw new Exception(LogFormatter.Format("Starting at '%', I couldn't find any char of '%' in text '%'.", start, "[ " + charList + " ]", text));
					}
					break;
				}
			}
			if (endC)
			{
				cHit = text[idx];
			}
			return sb.ToString();
		}

		public static string GetUntilChar(this string text, ref int idx, bool mustFind, char endChar)
		{
			char c;
			return text.GetUntilChar(ref idx, mustFind, out c, endChar);
		}


		/// <summary>
		/// Stops on endChar or at the text end.
		/// </summary>
		public static void EatUntilChar(this string text, ref int idx, char endChar)
		{
			while (text[idx] != endChar)
			{
				idx++;
				if (idx >= text.Length)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Backslash-n and backslash-t become newline and tab, other escaped chars stay literal; a
		/// trailing empty field is dropped, so "a,b," gives a and b.
		/// </summary>
		public static List<string> SplitNonEscaped(this string text, char splitOn)
		{
			var data = new List<string>();
			var sb = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == splitOn)
				{
					data.Add(sb.ToString());
					sb.Length = 0;
					sb.Capacity = 0;
					continue;
				}

				if (text[i] == '\\')
				{
					i++;
					if (text[i] == 'n')
					{
						sb.Append('\n');
					}
					else if (text[i] == 't')
					{
						sb.Append('\t');
					}
					else
					{
						sb.Append(text[i]);
					}
					continue;
				}
				
				sb.Append(text[i]);
			}
			if (sb.Length > 0)
			{
				data.Add(sb.ToString());
			}
			return data;
		}
	}
}
