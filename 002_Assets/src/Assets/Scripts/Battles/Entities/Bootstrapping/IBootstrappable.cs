/*
 * Implementers expose one method, Bootstrap, which takes a Bootstrapper.
 */
namespace Assets.Scripts.Battles.Entities.Bootstrapping
{
	public interface IBootstrappable
	{
		void Bootstrap(Bootstrapper boot);
	}
}
