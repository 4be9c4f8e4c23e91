/*
 * Holds the scene's entrance UI references (top bar, waiting message, name display, fade control)
 * and offers them as a singleton. It registers on Awake and removes itself when disabled rather
 * than on destroy.
 */
using UnityEngine;
using RalneVia;
namespace Assets.Scripts.Battles.MatchOpening
{
	public class MatchEntranceReference : DJBehaviour, RalneVia.SingletonSystem.Singleton
	{
		public Animator topBarAnimator;
		public CanvasGroup waitingMessageGroup;
		public Animator nameDisplay;
		public EntranceFadeControl fadeControl;

		protected override void Awake()
		{
			base.Awake();
			Singletons.Register<MatchEntranceReference>(this);
		}

		private void OnDisable()
		{
			Singletons.Remove<MatchEntranceReference>();
		}
	}
}
