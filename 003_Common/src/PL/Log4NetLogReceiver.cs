using log4net;
using log4net.Core;
using RalneVia.DJLogging;
using UnityEngine;

namespace PL {
/// <summary>
/// Log receiver that hands messages on to a log4net logger named after its GameObject; each event carries its
/// GameObject and the GameObject's name as the properties "gameObject" and "gameObjectName" (read by appenders)
/// </summary>
public class Log4NetLogReceiver : LogReceiver {
	private readonly ILog log;
	private readonly GameObject owner;

	public Log4NetLogReceiver(GameObject owner){
		this.owner = owner;
		log = LogManager.GetLogger(typeof(Log4NetLogReceiver).Assembly, owner == null ? "DJLog" : owner.name);
	}

	public void Log(Levels level, string message){
		Level mapped = log.Logger.Repository.LevelMap[level.ToString().ToUpperInvariant()];
		var loggingEvent = new LoggingEvent(typeof(Log4NetLogReceiver), log.Logger.Repository, log.Logger.Name, mapped, message, null);
		loggingEvent.Properties["gameObject"] = owner;
		loggingEvent.Properties["gameObjectName"] = log.Logger.Name;
		log.Logger.Log(loggingEvent);
	}
}

}//End namespace PL
