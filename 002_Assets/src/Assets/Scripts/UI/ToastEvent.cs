/*
 * Passes its serialized content id to the static Toaster when the parameterless Toast method is
 * called.
 */
using Assets.External.Localization.Scripts.Localization.Data;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class ToastEvent : DJBehaviour
    {
        [SerializeField] private ContentId toastMessage;

        public void Toast()
        {
            Toaster.Toast(toastMessage);
        }
    }
}
