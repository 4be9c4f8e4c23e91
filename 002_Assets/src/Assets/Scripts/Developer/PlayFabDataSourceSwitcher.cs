/*
 * Builds one radio-style button per configured data source and keeps the setter's ClientDataSource
 * in step with the clicked one. Start creates the buttons, wires each click to OnChanged with that
 * button's own source, and then calls OnChanged for the setter's current source so the initial
 * highlight matches it. OnChanged gives the clicked button plain black text and every other button
 * the faded black, then writes the source to the setter.
 */
using System.Collections.Generic;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Developer
{
    public partial class PlayFabDataSourceSwitcher : DJBehaviour
    {
        [SerializeField]
        private PlayFabDataSourceSetter setter;
        [SerializeField]
        private PlayFabDataSource[] sources;
        [SerializeField]
        private GameObject radioPrefab;

        private List<DevButtonReference> buttons = new List<DevButtonReference>();

        void Start()
        {
            DevButtonReference selectedButton = null;
            foreach (var source in sources)
            {
                var obj = Instantiate(radioPrefab, transform);
                var button = obj.GetComponent<DevButtonReference>();
      
                button.Text.text = source.name;
                button.OnClick += () => OnChanged(button, source);
                buttons.Add(button);

                if (source == setter.ClientDataSource)
                {
                    selectedButton = button;
                }
            }

            // Fails when setter.ClientDataSource is not among sources, since then no button was
            // matched to it.
            Assert(selectedButton != null);

            OnChanged(selectedButton, setter.ClientDataSource);
        }

        public void OnChanged(DevButtonReference clicked, PlayFabDataSource source)
        {
            foreach (var button in buttons)
            {
                if (button == clicked)
                {
                    button.Text.color = Color.black;
                }
                else
                {
                    button.Text.color = Color.black.SetA(0.2f);
                }
            }

            setter.ClientDataSource = source;
        }
    }
}
