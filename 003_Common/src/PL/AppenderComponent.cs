using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using RalneVia;

namespace PL {
/// <summary>
/// A component that sets up a log4net appender and adds it to the logging set up by Prolog
/// </summary>
public abstract class AppenderComponent : DJBehaviour {

	public abstract IAppender Appender { get; }

	/// <summary>
	/// Creates the appender; Appender stays null when it does not apply here
	/// </summary>
	public abstract void Init();

	protected override void Awake(){
		base.Awake();
		Init();
		if(Appender != null){
			((Hierarchy)LogManager.GetRepository(typeof(Prolog).Assembly)).Root.AddAppender(Appender);
		}
	}
}

}//End namespace PL
