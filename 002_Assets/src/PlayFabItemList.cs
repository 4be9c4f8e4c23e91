/*
 * An asset listing PlayfabItem entries, made from the Item Lookup menu.
 */
using Spine.Unity;
using UnityEngine;
using Assets.Scripts.Utilities.ScriptableValues;
using RalneVia;

[CreateAssetMenu(menuName = "Data/PlayFab/Item Lookup")]
public class PlayfabItemList : ScriptableArray<PlayfabItem>
{
}
