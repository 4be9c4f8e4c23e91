using RalneVia.SingletonSystem;
using UnityEngine;

using RalneVia.DJLogging;
using RalneVia;

namespace RalneVia {
/// <summary>
/// Interface for RalneVia Dependency Injection and/or MVP
/// </summary>
public interface IDJComponent {
	/// <summary>
	/// Write-only: implementers receive the container but cannot read it back through this
	/// interface.
	/// </summary>
	Singletons Singletons{set;}
	void StartTesting();
	void EndTesting();
	void Substitute(object obj);
}

}//End namespace RalneVia
