/*
 * Shows a fading, bouncing reminder over the owner's tower when it has sat idle for delayTime
 * seconds on the client. showTime holds the moment the reminder becomes due, with positive
 * infinity meaning nothing is scheduled. Aim release, cooldown end, menu close and the first
 * completed build schedule it, while pressing, activating an ability, opening the menu, death and
 * match end cancel or hide it. Bootstrap must create the visual before Update or Hide touch
 * inactiveSprite and animator.
 */
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Teams;
using DG.Tweening;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Battles.Towers;

namespace Assets.Scripts.Battles.Towers
{
	public partial class InactiveNotification : DJBehaviour , IBootstrappable
	{
		[SerializeField]
		private float delayTime;
		[SerializeField]
		private GameObject inactiveNotificationPrefab;

		[SerializeField]
		private BootstrapId visualId;

		[ComponentRef]
		private AbilityManager ability;
		[ComponentRef]
		private Aimer aimer;
		[ComponentRef]
		private BuildTimer timer;
		[ComponentRef]
		private Health health;

		private GameLifeCycle lifeCycle;

		private SpriteRenderer inactiveSprite;
		private Animator animator;
		private bool menuOpen;

		private float showTime = float.PositiveInfinity;

		private void Update()
		{
			// Every gate is rechecked each frame, so a due reminder still waits before the build
			// event has fired, while aiming, on cooldown, behind the menu, after match end or
			// while dead.
			if (NetworkClient.active && Time.time > showTime && timer.OnBuiltBothOneTime.Fired && !aimer.Pressed && !ability.IsOnCooldown && !menuOpen && !lifeCycle.OnMatchEnd.Fired && health.Alive)
			{
				// Clearing showTime makes the reminder show once per scheduled delay.
				showTime = float.PositiveInfinity;
				// Killing running tweens first keeps a pending fade-out from fighting this
				// fade-in.
				inactiveSprite.DOKill();
				inactiveSprite.DOFade(1, 0.25f);
				animator.Play("BounceAnimation");
			}
		}

		private void StartDelay()
		{
			showTime = Time.time + delayTime;
		}

		private void Hide()
		{
			showTime = float.PositiveInfinity;
			inactiveSprite.DOKill();
			inactiveSprite.DOFade(0, 0.25f);
		}

		private void OnPressed(bool pressed)
		{
			if(pressed)
			{
				Hide();
			}
			else
			{
				StartDelay();
			}
		}

		private void OnActivate()
		{
			showTime = float.PositiveInfinity;
		}

		public void OnMenuOpened()
		{
			menuOpen = true;
			showTime = float.PositiveInfinity;
		}

		public void OnMenuClosed()
		{
			menuOpen = false;
			StartDelay();
		}

		private void OnMatchEnd(TeamID a)
		{
			Hide();
		}

		protected override void Awake()
		{
			base.Awake();
			GetComponent<Team>().OnOwnershipSet += (Ownership o) =>
			{
				if (o == Ownership.Mine)
				{
					// Only the owner's copy turns itself on, which runs OnEnable's subscriptions.
					enabled = true;
				}
			};
		}

		private void OnEnable()
		{
			if(NetworkClient.active)
			{
				lifeCycle = Singletons.Get<GameLifeCycle>();
				lifeCycle.OnMatchEnd.Event += OnMatchEnd;
				GetComponent<Health>().OnDeathEvt += Hide;
				aimer.OnPressed += OnPressed;
				ability.OnCooldownEnd += StartDelay;
				ability.OnAbilityActivate += OnActivate;
				timer.OnBuiltBothOneTime.Event += StartDelay;
			}
		}

		private void OnDisable()
		{
			if(NetworkClient.active)
			{
				Singletons.Get<GameLifeCycle>().OnMatchEnd.Event -= OnMatchEnd;
			}
		}

		public void Bootstrap(Bootstrapper boot)
		{
			if(NetworkClient.active)
			{
				boot.Depend(visualId, (visual) =>
				{
					var visInst = GameObject.Instantiate(inactiveNotificationPrefab, visual.transform, false);
					inactiveSprite = visInst.GetComponentInChildren<SpriteRenderer>();
					animator = visInst.GetComponent<Animator>();
				});
			}
		}
	}
}
