namespace ZALNOZA.ZALROVIO.Internal
{
	/// <summary>
	/// Base of every Action Delegate adapter
	/// </summary>
	public abstract class ActionAdapterBase : DelegateAdapter
	{
	}
}
