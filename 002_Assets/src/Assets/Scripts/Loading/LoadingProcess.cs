/*
 * Opens the loading screen with this object's processData. Once the screen reports that it is
 * open, it runs the serialized onLoadingScreenOpen event.
 */
using UnityEngine;
using RalneVia;
using RalneVia.Utils;
using Assets.Scripts.Utilities;
using System;

namespace Assets.Scripts.Loading
{
    public class LoadingProcess : DJBehaviour
    {
        [SerializeField]
        LoadingProcessData processData = default(LoadingProcessData);

        [SerializeField]
        EmptyEvent onLoadingScreenOpen;

        [SingletonRef]
        Assets.Scripts.UI.LoadingScreen loading;

        void OnLoadingScreenOpen()
        {
            onLoadingScreenOpen.Invoke();
        }

        public void StartProcess()
        {
            loading.StartLoadingScreen(processData, OnLoadingScreenOpen);
        }

        /// <summary>
        /// The caller's callback runs first and the serialized event second, both after the screen
        /// opens.
        /// </summary>
        public void StartProcess(Action callback)
        {
            loading.StartLoadingScreen(processData, () => 
            {
                callback.Fire();
                OnLoadingScreenOpen();
            } );
        }
    }
}
