/*
 * Tints a tower's Spine head, and its base if one is found, toward the inactive colour while its
 * ability cools down. It tints them toward the active colour once the tower is built or the
 * cooldown ends. The event handlers only set the target colour; LateUpdate eases the current
 * colour toward it each frame on clients and writes it to the colourings. Bootstrap finds the
 * colourings once the head, and then the base, bootstrap objects are available. The events are
 * hooked in OnEnable and unhooked in OnDisable.
 */
using Assets.External.Spine.DJExtensions;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers
{
    public class CooldownDim : DJBehaviour, IBootstrappable
    {
        [SerializeField]
        private float colorLerpSpeed;

        [SerializeField]
        private Color activeColor;

        [SerializeField]
        private Color inactiveColor;

        [SerializeField]
        private BootstrapId spineHeadId = null;

        [SerializeField]
        private BootstrapId spineBaseId = null;

        [OptionalRef]
        private AbilityManager ability = null;

        [ComponentRef]
        private BuildTimer buildTimer = null;

        private Color currentColor;
        private Color targetColor;
        private SpineColouring headColouring;
        private SpineColouring baseColouring;

        private void OnCooldownStart(float cooldown)
        {
            this.targetColor = inactiveColor;
        }

        private void OnCooldownEnd()
        {
            this.targetColor = activeColor;
        }

        private void OnBuilt()
        {
            this.targetColor = activeColor;
        }

        private void LateUpdate()
        {
            if(NetworkClient.active)
            {
                // Lerping by speed times frame time gives an eased approach: with speed 5 at 60
                // fps, about 8% of the remaining gap closes each frame.
                this.currentColor = Color.Lerp(this.currentColor, targetColor, this.colorLerpSpeed * Time.deltaTime);
                this.headColouring.color = this.currentColor;
                if(this.baseColouring)
                {
                    this.baseColouring.color = this.currentColor;
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Both colours start inactive, so the tower stays dim until OnBuilt sets the active
            // colour as the target.
            this.currentColor = inactiveColor;
            this.targetColor = inactiveColor;
        }

        private void OnEnable()
        {
            if(NetworkClient.active)
            {
                buildTimer.OnBuiltBothOneTime.Event += OnBuilt;
                if(this.ability)
                {
                    this.ability.OnCooldownStart += OnCooldownStart;
                    this.ability.OnCooldownEnd += OnCooldownEnd;
                }
            }
        }

        private void OnDisable()
        {
            if(App.Closing == false && NetworkClient.active)
            {
                buildTimer.OnBuiltBothOneTime.Event -= OnBuilt;
                if(this.ability)
                {
                    this.ability.OnCooldownStart -= OnCooldownStart;
                    this.ability.OnCooldownEnd -= OnCooldownEnd;
                }
            }
        }

        public void Bootstrap(Bootstrapper boot)
        {
            if(NetworkClient.active)
            {
                // The base lookup is registered only inside the head callback, so baseColouring
                // stays null until then; LateUpdate checks for that.
                boot.Depend(this.spineHeadId, spineHead =>
                {
                    this.headColouring = spineHead.GetComponentInChildren<SpineColouring>();
                    boot.Depend(spineBaseId, spineBase =>
                    {
                        this.baseColouring = spineBase.GetComponentInChildren<SpineColouring>();
                    });
                });
            }
        }
    }
}
