using UnityEngine;

namespace Assets.Scripts.Battles.Towers
{
    #region SimulationResult
    public partial struct SimulationResult
    {
        /// <summary>
        /// Both fields are set only through the constructor. A default value has 0 samples and a
        /// zero position.
        /// </summary>
        public int NumSamples;

        public Vector2 EndPosition;

        /// <summary>
        /// How many samples were performed, given a safe range and a arc height.
        /// </summary>
        public SimulationResult(int numSamples, Vector2 endPosition)
        {
            NumSamples = numSamples;
            EndPosition = endPosition;
        }
    }
    #endregion
}
