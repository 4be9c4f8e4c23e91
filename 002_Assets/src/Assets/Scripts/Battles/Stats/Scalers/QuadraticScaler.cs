/*
 * Evaluates c2·level² + c1·level + c0. Any missing coefficient stays 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Battles.Stats.Scalers
{
    public class QuadraticScaler : StatScaler
    {
        private readonly float c0;
        private readonly float c1;
        private readonly float c2;

        //Methods
        public QuadraticScaler(Dictionary<string, float> args)
        {
            args.TryGetValue("c0", out c0);
            args.TryGetValue("c1", out c1);
            args.TryGetValue("c2", out c2);
        }

        public override float Evaluate(int level)
        {
            // For example, c0=1, c1=2, c2=0.5 at level 3 gives 4.5+6+1=11.5.
            return c2 * level * level + c1 * level + c0;
        }
    }
}
