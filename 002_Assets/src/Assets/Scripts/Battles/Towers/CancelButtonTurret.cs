/*
 * Shows a cancel button over the owner's entity while it builds, and removes it once the entity is
 * built or takes damage. Start spawns the button only on a client that owns the entity, and only
 * if Hide has not run and the entity lacks the instant-place tag. The button receives this object
 * as its Entity. The built and damage events are hooked in OnEnable and unhooked in OnDisable, on
 * clients only.
 */
using System.Linq;
using Assets.Scripts.Battles.Entities.Tagging;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers
{
    public partial class CancelButtonTurret : DJBehaviour
    {
        [SerializeField]
        private Tag instantPlaceTag = null;

        [ComponentRef]
        private EntityTags tags = null;

        [ComponentRef]
        private TeamProxy team = null;

        [SerializeField]
        private GameObject cancelButtonPrefab = null;

        [SerializeField]
        private Vector3 offset = Vector3.zero;

        private GameObject cancelButton;

        /// <summary>
        /// Set by Hide; if Hide runs before Start, no button is created.
        /// </summary>
        private bool hidden;

        private void Start()
        {
            if(NetworkClient.active && team.Origin.Mine && !this.hidden && !tags.Tags.Contains(instantPlaceTag))
            {
                cancelButton = Instantiate(cancelButtonPrefab, transform, false);
                cancelButton.transform.localPosition = this.offset;
                cancelButton.GetComponent<CancelButton>().Entity = this.gameObject;
            }
        }

        public void Hide()
        {
            if(team.Origin.Mine)
            {
                this.hidden = true;
                Destroy(this.cancelButton);
            }
        }

        /// <summary>
        /// Any damage hides the button, whatever the amount.
        /// </summary>
        private void OnDamage(float damage)
        {
            Hide();
        }

        private void OnEnable()
        {
            if(NetworkClient.active)
            {
                GetComponent<BuildTimer>().OnBuiltClient.Event += Hide;
                GetComponent<Assets.Scripts.Battles.Entities.Healths.Health>().OnDamage.Add(OnDamage);
            }
        }

        private void OnDisable()
        {
            if(NetworkClient.active)
            {
                GetComponent<BuildTimer>().OnBuiltClient.Event -= Hide;
                GetComponent<Assets.Scripts.Battles.Entities.Healths.Health>().OnDamage.Remove(OnDamage);
            }
        }
    }
}
