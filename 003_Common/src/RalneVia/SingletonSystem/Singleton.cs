namespace RalneVia.SingletonSystem {

/// <summary>
/// Marker for a class that lives once and is registered with Singletons
/// </summary>
public interface Singleton {
}

}//End namespace RalneVia.SingletonSystem
