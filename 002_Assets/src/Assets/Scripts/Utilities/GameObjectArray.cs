/*
 * Asset type creatable from the Data menu, declaring no members.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Utilities {
    [CreateAssetMenu(menuName = "Data/GameObject Array", fileName = "GameObjectArray")]
    public class GameObjectArray : DJScriptableObject {
    }
}
