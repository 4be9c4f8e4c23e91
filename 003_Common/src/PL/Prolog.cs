using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using RalneVia.DJLogging;
using UnityEngine;

namespace PL {
/// <summary>
/// Sets up log4net and gives every DJLog user its receiver
/// </summary>
public static class Prolog {

	/// <summary>
	/// Prints to the console through log4net; runs before the first scene loads
	/// </summary>
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	public static void Init(){
		if(DJLog.AttachLogger != null){
			return;
		}
		var console = new ConsoleAppender{ Layout = new PatternLayout("%level %logger - %message%newline") };
		console.ActivateOptions();
		BasicConfigurator.Configure(LogManager.GetRepository(typeof(Prolog).Assembly), console, new CudlrAppender());
		DJLog.AttachLogger = owner => new Log4NetLogReceiver(owner);
	}
}

}//End namespace PL
