/*
 * Shows frames per second in debug builds, averaged by a 60-sample RollingAverage and printed with
 * no decimals.
 */
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Developer.DebugDisplay {

    public class FpsDisplay : FormatDisplay {

        RollingAverage average = new RollingAverage(numSamples : 60, startValue: 0);

        void Update() {
            // A frame of 0.016 s gives a sample of 62.5.
            average.AddSample(1f / Time.deltaTime);
            SetFormatText(average.Average.ToString("F0"));

        }

        void Start() {
            if(!Debug.isDebugBuild) {
                enabled = false;
            }
        }

    }
}
