/*
 * Each time the sibling localized text changes, sets the Idle trigger and then the Pulse trigger
 * on the sibling Animator.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI
{
	public class TextPulse : DJBehaviour
	{
		[ComponentRef]
		private Animator anim;
		[ComponentRef]
		private LocalizedTextSetter text;
        
		protected override void Awake()
		{
			base.Awake();

			text.OnTextChange += Pulse;
		}

		private void Pulse()
		{
			anim.SetTrigger("Idle");
			anim.SetTrigger("Pulse");
		}
	}
}
