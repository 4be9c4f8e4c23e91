using RalneVia.DJLogging;
using RalneVia.Utils;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RalneVia.SingletonSystem {

/// <summary>
/// Keep track of and subscribe to singletons
/// An IoC/DI system
/// </summary>
public class Singletons{
	// Static members
	private static Singletons mainInstance = null;
	/// <summary>
	/// Created lazily on first access. Internal code and ExternalMainInstance share this one
	/// instance.
	/// </summary>
	internal static Singletons MainInstance{get{
		if(mainInstance ==null){
			mainInstance = new Singletons();
		}
		return mainInstance;
	}}

	public static Singletons ExternalMainInstance{get{return MainInstance;}}


	// Core members
	private readonly Dictionary<Type, SingletonHolder> singletons;

	/// <summary>
	/// Clear all dependencies 
	/// </summary>
	public void Clear(){
		// This drops the values and their pending Depend callbacks together.
		singletons.Clear();
	}

	/// <summary>
	/// Clear all "Depend" callbacks
	/// </summary>
	public void ClearDepends(){
		// Registrations stay. Only the waiting callbacks are dropped.
		foreach(KeyValuePair<Type, SingletonHolder> s in singletons){
			s.Value.ClearDepends();
		}
	}

	public Singletons(){
		singletons = new Dictionary<Type, SingletonHolder>();
	}


	/// <summary>
	/// Construct a list of singletons, registering each one
	/// </summary>
	public Singletons(Singleton[] list) : this(){
		foreach(Singleton s in list){
			// Each item is registered with TVal as Singleton, so its key is the Singleton type
			// plus its own interfaces.
			Register<Singleton>(s);
		}
	}


	/// <summary>
	/// Is this singleton registered? Useful for hacks to get around dependency injection
	/// problems, but this class was designed to be strictly a dependency injector
	/// </summary>
	public bool IsRegistered<TVal>() where TVal : Singleton{
		Type t = typeof(TVal);
		SingletonHolder holder;
		if(!singletons.TryGetValue(t, out holder)){
			return false;
		}
		// A holder that Depend created before any Register has a null Singleton, so it counts as
		// not registered.
		return holder != null && holder.Singleton != null;

	}

	//******************* Registration

	/// <summary>
	/// Register a singleton
	/// Will register it as the type given, as well as all interface types this singleton implements
	/// If the singleton implements Singleton or IDJComponent interface, then those types will not be registered
	/// </summary>
	public void Register<TVal>(TVal t) where TVal : Singleton{
		DJLog.Assert(t != null);
		RegisterType<TVal>(t, typeof(TVal));

		//register all interfaces this singleton implements to map to this singleton!
		foreach(Type iface in t.GetType().GetInterfaces()){
			// GetInterfaces includes inherited interfaces. Each one becomes its own key pointing
			// at the same instance.
			if(iface != typeof(Singleton) && iface != typeof(TVal) && iface != typeof(IDJComponent)){
				RegisterType<TVal>(t, iface);
			}
		}
	}


	private void RegisterType<TVal>(TVal t, Type keyType) where TVal : Singleton{
		// check if a key already exists
		SingletonHolder holder;
		// replace if it does
		if(singletons.TryGetValue(keyType, out holder)){
			// This is reached when Depend created the holder first. Set stores the value and fires
			// the callbacks that were waiting.
			holder.Set(t);
			return;
		}

		// register for the first time
		holder = new SingletonHolder(t);
		singletons[keyType] = holder;
	}


	//******************* Accessors/Subscribers 

	/// <summary>
	/// Try to get the given singleton, return default if not present.
	/// </summary>
	public TVal TryGet<TVal>() where TVal : class, Singleton{
		SingletonHolder holder;
		if(singletons.TryGetValue(typeof(TVal), out holder)){
			// A holder with no value yet gives null instead of throwing. The class constraint
			// makes default(TVal) null.
			if(holder == null || holder.Singleton == null) return default(TVal);
			return (TVal) holder.Singleton;
		}
		else{
			return default(TVal);
		}
	}
	
	/// <summary>
	/// Get a singleton, throw an exception if it hasn't been registered
	/// </summary>
	public TVal Get<TVal>() where TVal : Singleton{
		if(!singletons.ContainsKey(typeof(TVal))){
			throw new Exception(typeof(TVal).Name + " is not currently registered with the Singletons system.");
		}
		SingletonHolder holder = singletons[typeof(TVal)];
		if(holder == null || holder.Singleton == null){
			// This is also thrown when only Depend has created the holder so far.
			throw new Exception(typeof(TVal).Name + " was registered but is now null. It has probably been destroyed without unregistering itself.");
		}
		return (TVal) holder.Singleton;
	}

	/// <summary>
	/// Removes this type from singletons, if it has.
	/// No events are fired off
	/// </summary>
	public void Remove<TVal>() where TVal : Singleton{
		// Only the TVal key is removed. Interface keys from the same Register call still point at
		// the instance.
		singletons.Remove(typeof(TVal));
	}

	/// <summary>
	/// Add a function that only fires upon singleton being set
	/// </summary>
	public void Depend<TVal>(Action<TVal> action) where TVal : Singleton{
		SingletonHolder holder;
		if(!singletons.TryGetValue(typeof(TVal), out holder)){
			// A placeholder holder, so a later Register fills it and fires this callback.
			holder = new SingletonHolder();
			singletons[typeof(TVal)] = holder;
		}
		// The cast assumes the value stored under typeof(TVal) is a TVal.
		holder.Subscribe((s)=>action((TVal)s));
	}

	public void Depend(Type type, Action<object> action){
		SingletonHolder holder;
		if(!singletons.TryGetValue(type, out holder)){
			holder = new SingletonHolder();
			singletons[type] = holder;
		}
		holder.Subscribe((s)=>action(s));
	}



	/// <summary>
	/// Easy construct for depending on multiple singleton dependencies at once
	/// </summary>
	public SingletonDependencies MultiDepend(){
		return new SingletonDependencies(this);
	}

	/// <summary>
	/// Underlying abstraction for a singleton submission
	/// </summary>
	private class SingletonHolder{
		public Singleton Singleton{get; private set;}
		private DJEvent<Singleton> onReady = new DJEvent<Singleton>();
		private bool ready;

		public SingletonHolder(){
		}

		public SingletonHolder(Singleton singleton){
			Singleton = singleton;
			SetReady();
		}

		public void Set(Singleton val){
			Singleton = val;
			SetReady();
		}

		public void ClearDepends(){
			onReady.Clear();
		}

		private void SetReady(){
			// A holder becomes ready only once. Calling Set on a holder that already has a value
			// throws.
			if(ready) throw new InvalidOperationException("Already ready!");
			ready = true;
			onReady.FireSlowSafe(Singleton);
		}

		public void Subscribe(Action<Singleton> action){
			if(ready){
				// Late subscribers run at once with the current value, then are stored as well.
				action(Singleton);
			}
			onReady += action;
		}
	}
}

}//End namespace RalneVia.SingletonSystem
