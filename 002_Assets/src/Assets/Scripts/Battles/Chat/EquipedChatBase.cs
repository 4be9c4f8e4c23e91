/*
 * Networked base for an equipped chat item whose id is a SyncVar. ChangeHook stores the value and
 * starts the virtual OnChanged coroutine, which subclasses override to react.
 */
namespace Assets.Scripts.Battles.Chat
{
    using System.Collections;
    using RalneVia;
    using UnityEngine;
    using UnityEngine.Networking;

    public class EquipedChatBase : DJNetworkBehaviour
    {
        /// <summary>
        /// Under UNet the hook is called in place of the automatic assignment on clients, which is
        /// why ChangeHook writes the field itself.
        /// </summary>
        [SyncVar(hook = "ChangeHook")]
        private string currentEquipId;

        public string CurrentEquipId
        {
            get { return this.currentEquipId; }
        }

        public void SetEquipId(string str)
        {
            // Assigning the SyncVar on the server sends it to clients, where the hook runs.
            this.currentEquipId = str;
        }

        protected virtual IEnumerator OnChanged(string newEquip)
        {
            // Default does nothing.
            yield break;
        }

        protected void ChangeHook(string newEquip)
        {
            this.currentEquipId = newEquip;
            this.StartCoroutine(this.OnChanged(newEquip));
        }

        protected virtual void Start()
        {
            if (NetworkClient.active)
            {
                //Manually call the hook for the initial one
                this.ChangeHook(this.currentEquipId);
            }
        }
    }
}
