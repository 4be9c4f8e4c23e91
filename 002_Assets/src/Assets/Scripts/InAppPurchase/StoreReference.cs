/*
 * An empty asset whose name StoreRetriever sends as the PlayFab store id; it also serves as the
 * key for the cached items.
 */
using UnityEngine;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.InAppPurchase
{
	[CreateAssetMenu(menuName = "Data/Store Reference")]
	public class StoreReference : DJScriptableObject
	{
        
	}
}
