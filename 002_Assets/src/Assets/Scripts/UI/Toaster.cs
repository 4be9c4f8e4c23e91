/*
 * Static entry point for toasts. The one registered IToaster receives every Toast and ClearAll
 * call, and registering again replaces it. The Toast overloads log an error and do nothing when no
 * manager is registered, while ClearAll returns silently.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public static class Toaster
    {
        private static IToaster manager;
        

        public static void RegisterToaster(IToaster manager)
        {
            Debug.LogFormat("New toaster registered: {0}", manager);
            
            // The parameter shadows the field, so the assignment is qualified with the class name.
            Toaster.manager = manager;
        }

        public static void Toast(ContentId slice)
        {
            if (manager == null)
            {
                Debug.LogError("No toaster assigned! please make sure you register your toaster to get your tasty toast.");
                return;
            }

            manager.QueueToast(slice);  
        }
        
        public static void Toast(string slice)
        {
            if (manager == null)
            {
                Debug.LogError("No toaster assigned! please make sure you register your toaster to get your tasty toast.");
                return;
            }

            manager.QueueToast(slice);  
        }

        public static void ClearAll()
        {
            if (manager == null)
                return;

            manager.ClearAllToast();
        }
    }
}
