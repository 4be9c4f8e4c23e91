/*
 * An enum of three platforms, with All as its default zero value.
 */
namespace Assets.Scripts.Battles.Entities.Bootstrapping.Data
{
	public enum BootstrapIdPlatform
	{
		All,
		Server,
		Client
	}
}
