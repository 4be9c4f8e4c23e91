/*
 * Stat asset whose value is a fixed float set in the inspector.
 */
using UnityEngine;

namespace Assets.Scripts.Battles.Stats
{
    [CreateAssetMenu(menuName = "Data/Hard Coded Stat")]
    public class HardCodedStat : Stat
    {
        //Variables
        [SerializeField] private float value;
        //Methods
        public float Value => value;
    }
}
