using System;
using System.Text;
using UnityEngine;

using RalneVia.DJLogging;

namespace RalneVia.DJLogging {

/// <summary>
/// Static class for formatting log strings
/// </summary>
public class LogFormatter {

	#region Public interface
	/// <summary>
	/// Log a string with extra parameters replacing instances of %
	/// To print a % sign, use !%
	/// </summary>
	public static string Format(object logObj, params object[] replaces){
		//Don't bother formatting, just use object as string 
		if(!(logObj is string)){
			// Concatenating with "" turns null into an empty string instead of throwing.
			return logObj+"";
		}

		string log = (string) logObj;
		if(replaces.Length > 0){
			string result = "";
			int replaced = 0;
			bool shouldReplace = true;
			bool notEnough = false;
			foreach(char inChar in log){
				string toAdd = inChar+"";
				// A '!' only cancels the very next character. Any other character turns
				// substitution back on.
				if(inChar == '!'){
					shouldReplace = false;
				}
				else{
					// Example: Format("% of !%", 5) gives "5 of %". The '!' is stripped by the
					// final Replace.
					if(inChar == '%' && shouldReplace){
						if(replaced < replaces.Length){
							// Arguments are used strictly in order, one for each unescaped '%'.
							toAdd = replaces[replaced++]+"";
						}
						else{
							//We didn't pass in enough things to include for the amount of expected replacements!
							notEnough = true;
						}
					}
					shouldReplace = true;
				}
				result += toAdd;
			}

			log = result;

			if(notEnough){
				Debug.LogWarning("You didn't pass enough parameters to replace all instances of '%'.");
			}
			if(replaced < replaces.Length){
				Debug.LogWarning("You passed too many parameters, some will not be included in the log message.");
			}
		}
		// This runs even when no arguments were given, so "!%" always comes out as "%".
		return log.Replace("!%", "%");
	}

	/// <summary>
	/// Log all parameters surrounded by angle braces, separated by spaces
	/// </summary>
	public static string LogAll(params object[] logs){
		StringBuilder result = new StringBuilder();
		string sep = "";
		foreach(object log in logs){
			result.Append(sep);
			result.Append("<");
			// A null item appends nothing and shows as "<>". An empty array returns "".
			result.Append(log);
			result.Append(">");
			sep = " ";
		}
		return result.ToString();
	}

	/// <summary>
	/// Log all logs as a list of key value pairs, so [a, b, c, d] would be (a, b) (c, d)
	/// </summary>
	public static string LogPairs(params object[] logs){
		StringBuilder result = new StringBuilder();
		for(int i=0; i<logs.Length; i++){
			if(i%2 == 0) result.Append("(");

			result.Append(logs[i]);

			// The comma only goes in when a second element of the pair follows.
			if(i%2 == 0 && i < logs.Length-1){
				result.Append(", ");
			}
			else{
				result.Append(")");
				if(i < logs.Length-1) result.Append(" ");
			}
		}
		return result.ToString();
	}

	/// <summary>
	/// Log a string like normal, not replacing anything
	/// </summary>
	public static string Log(params object[] logs){
		StringBuilder result = new StringBuilder();
		foreach(object obj in logs){
			result.Append(obj);
		}
		return result.ToString();
	}
	#endregion

}

}//End namespace RalneVia.DJLogging
