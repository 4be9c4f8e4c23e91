using System;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;

namespace PL {
/// <summary>
/// Appender for the in-game remote console: hands each log event on with its full text (logger, message, exception)
/// </summary>
public class CudlrAppender : AppenderSkeleton {

	public static event Action<LoggingEvent, string> OnDetailedLog;

	public CudlrAppender(){
		Layout = new PatternLayout("%level %logger - %message%newline%exception");
	}

	protected override void Append(LoggingEvent loggingEvent){
		var handler = OnDetailedLog;
		if(handler != null){
			handler(loggingEvent, RenderLoggingEvent(loggingEvent));
		}
	}
}

}//End namespace PL
