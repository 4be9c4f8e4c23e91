/*
 * Asks the TutorialManager singleton to advance the TutorialComponent found on this object's
 * parent in Awake; calls are ignored while this component is disabled.
 */
using Assets.Scripts.Tutorial.TrainingPopup;
using RalneVia;

namespace Assets.Scripts.Tutorial
{
	public class TutorialAdvancer : DJBehaviour
	{
		private TutorialComponent tutorial;
		
		public void AdvanceTutorial()
		{
			if (!enabled)
				return;
			Singletons.Depend<TutorialManager>((TutorialManager t) =>
			{
				t.AdvanceTutorial(tutorial);
			});
		}

		protected override void Awake()
		{
			base.Awake();
			tutorial = transform.parent.GetComponent<TutorialComponent>();
		}
	}
}
