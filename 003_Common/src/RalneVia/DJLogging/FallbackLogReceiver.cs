using UnityEngine;

using RalneVia.DJLogging;
using RalneVia;
using PL;

namespace RalneVia.DJLogging {
/// <summary>
/// Log receiver that forwards messages to DJLog
/// </summary>
public class FallbackLogReceiver : LogReceiver {
	/// <summary>
	/// Every message goes back through DJLog's static Logger.
	/// </summary>
	public void Log(Levels level, string message){
		DJLog.Log(level, message);
	}
}

}// End namespace RalneVia.DJLogging
