using System;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Developer
{
    /// <summary>
    /// A button of a developer menu: its label, and the click raised as an event.
    /// </summary>
    public class DevButtonReference : DJBehaviour
    {
        [SerializeField]
        private Button button;

        public Text Text;

        public event Action OnClick;

        protected override void Awake()
        {
            base.Awake();
            button.onClick.AddListener(() =>
            {
                // Raised only when something has subscribed; the listener is added once, in Awake.
                if (OnClick != null)
                {
                    OnClick();
                }
            });
        }
    }
}
