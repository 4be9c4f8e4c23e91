using RalneVia.DJLogging;
using PL;

namespace RalneVia.DJLogging {
/// <summary>
/// Component responsible for logging
/// </summary>
public interface LogReceiver {

	/// <summary>
	/// Log a message and level
	/// </summary>
	void Log(Levels level, string message);

}

}//End namespace RalneVia.DJLogging
namespace PL {

/// <summary>
/// Declared from most verbose to most severe, with All first and Off last.
/// </summary>
public enum Levels {All,Finest,Verbose,Finer,Trace,Fine,Debug, Info,Notice,Warn,Error,Severe,Critical,Alert,Fatal,Emergency,Off}

}//End namespace PL
