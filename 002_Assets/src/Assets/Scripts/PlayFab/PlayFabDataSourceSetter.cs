/*
 * Chooses which PlayFabDataSource the client uses and pushes its title ID into PlayFabSettings.
 * Debug builds use a developer option to pick between the prod and debug sources, while non-debug
 * builds use the prod source. Start sets the source before registering the singleton, so anything
 * that obtains it afterwards sees the title ID already applied.
 */
using System;
using Assets.Plugins;
using Assets.Scripts.Developer;
using RalneVia;
using RalneVia.SingletonSystem;
using PlayFab;
using UnityEngine;

namespace Assets.Scripts.PlayFab
{
    public class PlayFabDataSourceSetter : DJBehaviour, Singleton
    {
        [SerializeField]
        private PlayFabDataSource prodSourceToUse;

        [SerializeField]
        private PlayFabDataSource debugSourceToUse;
        
        [SerializeField]
        private DeveloperOption useProdInDebug;
        
        private PlayFabDataSource clientDataSource;
        public PlayFabDataSource ClientDataSource
        {
            get { return clientDataSource; }
            // Also writes the source's TitleId into PlayFabSettings, so the value must not be
            // null.
            set 
            {
                clientDataSource = value;
                PlayFabSettings.TitleId = clientDataSource.TitleId;
            }
        }
        
		public static string GetTitleIDNow()
		{
			try
			{
				Assets.Plugins.CommandLineArgs.TryGet("playfab_api_endpoint",out var foundIP);
                foundIP = foundIP.Substring(8, 4);
                return foundIP;
			}
			catch (Exception e)
			{
				Debug.Log("Unable to get Title ID: " + e);
				return null;
			}
			
		}
		
        private void Start()
        {
            if (Debug.isDebugBuild)
            {
                if(useProdInDebug.Value)
                {
                    ClientDataSource = prodSourceToUse;
                }
                else
                {
                    ClientDataSource = debugSourceToUse;
                }
                
            }
            else
            {
                ClientDataSource = prodSourceToUse;
            }

            Singletons.Register<PlayFabDataSourceSetter>(this);
            LogInfo("Using TitleId %", PlayFabSettings.TitleId);
        }

    }
}
