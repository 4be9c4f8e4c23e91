using log4net;
using log4net.Core;
using RalneVia.DJLogging;
using UnityEngine;

namespace PL {
/// <summary>
/// Log receiver that hands messages on to a log4net logger named after its GameObject
/// </summary>
public class Log4NetLogReceiver : LogReceiver {
	private readonly ILog log;

	public Log4NetLogReceiver(GameObject owner){
		log = LogManager.GetLogger(typeof(Log4NetLogReceiver).Assembly, owner == null ? "DJLog" : owner.name);
	}

	public void Log(Levels level, string message){
		Level mapped = log.Logger.Repository.LevelMap[level.ToString().ToUpperInvariant()];
		log.Logger.Log(typeof(Log4NetLogReceiver), mapped, message, null);
	}
}

}//End namespace PL
