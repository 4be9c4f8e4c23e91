/*
 * Puts a refire button above a tower the local player owns, and clicking it calls CmdActivate on
 * the local user's UserAbilityInput for the tower's root object. Availability is held in the
 * active state of a child dummy object, driven by Activator requests with one request per reason
 * to turn it off. LateUpdate copies that state each frame to the button's interactable flag and
 * the animator's IsActive parameter. Nothing is built unless ownership is set to Mine.
 */
using UnityEngine;
using RalneVia;
using RalneVia.Utils;
using Assets.Scripts.Battles.Players;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Extensions;
using UnityEngine.UI;
using Assets.Scripts.Utilities.Activating;
using Assets.Scripts.UI.NestedUIFramework;
using Assets.Scripts.Battles.Players.PlayerInput;
using Assets.Scripts.Battles.Teams;

namespace Assets.Scripts.Battles.Towers
{
	public class RefireButton : DJBehaviour
    {
        [SerializeField]
        private ContentId contentIdForText;
        [ComponentRef]
        private AbilityManager ability;
        [ComponentRef]
        private Aimer aimer;
        [SingletonRef]
        private LocalUser user;
        Animator anim;
        Button buttonComp;


        [SerializeField]
        private float yOffset = 1.75f;
        [SerializeField]
        private GameObject refireButtonPrefab;
        private GameObject refireButtonRoot;
        private GameObject dummy;
        /// <summary>
        /// These objects are request keys: each blocking reason has its own key, so it can be
        /// started and ended without disturbing the others.
        /// </summary>
        object cooldownRequest = new object();
        private object pressedRequest = new object();
        private object hasntFiredRequest = new object();
        private object matchEndedRequest = new object();

        public void OnClicked()
        {
            if (dummy.activeSelf)
                user.GetComponent<UserAbilityInput>().CmdActivate(transform.root.gameObject);
        }

        private void LateUpdate()
        {
            // anim is set only for owned towers, so other towers skip this and never touch the
            // dummy, which stays null for them.
            if (anim)
            {
                buttonComp.interactable = dummy.activeSelf;
                anim.SetBool("IsActive", dummy.activeSelf);
            }
        }

        private void OnMatchEnd(TeamID winner)
        {
            // Nothing here ends this request, so the button stays off once the match has ended.
            Activator.Request(matchEndedRequest, dummy, false);
        }

        protected override void Awake()
        {
            base.Awake();

            GetComponent<Team>().OnOwnershipSet.Event += o =>
            {
                if (o == Ownership.Mine)
                {
                    dummy = new GameObject("Dummy");
                    dummy.transform.SetParent(transform);

                    refireButtonRoot = Instantiate(refireButtonPrefab, transform);
                    refireButtonRoot.GetComponent<TextSetterWrapper>().TextSetter.ContentId = contentIdForText;
                    refireButtonRoot.transform.localPosition = Vector2.zero.SetY(yOffset);
                    buttonComp = refireButtonRoot.GetComponent<ButtonWrapper>().Button;


                    buttonComp.onClick.AddListener(OnClicked);
                    anim = refireButtonRoot.GetComponent<Animator>();

                    anim.Play("Inactive");
                    // Update(0) applies the Inactive state at once rather than on the next
                    // animator tick.
                    anim.Update(0);



                    // The button is off until the first activation, which also ends any pending
                    // press request.
                    Activator.Request(hasntFiredRequest, dummy, false);
                    ability.OnAbilityActivate += () => { Activator.EndRequest(hasntFiredRequest, dummy); Activator.EndRequest(pressedRequest, dummy); };
                    ability.OnAbilityFailedActivate += () => Activator.EndRequest(pressedRequest, dummy);
                    ability.OnCooldownStart += cd => Activator.Request(cooldownRequest, dummy, false);
                    ability.OnCooldownEnd += () => Activator.EndRequest(cooldownRequest, dummy);
                    // Pressing holds the button off until the activation succeeds, fails or is
                    // cancelled; a release does nothing here.
                    aimer.OnPressed += pressed => { if (pressed) Activator.Request(pressedRequest, dummy, false); };
                    aimer.OnDidCancel += () => Activator.EndRequest(pressedRequest, dummy);

                    Singletons.Depend<GameLifeCycle>(g => g.OnMatchEnd += OnMatchEnd);
                }
            };
        }

        private void OnDestroy()
        {
            if (!App.Closing)
            {
                GameLifeCycle cycle = Singletons.TryGet<GameLifeCycle>();
                if (cycle)
                    cycle.OnMatchEnd -= OnMatchEnd;
            }
        }
    }
}
