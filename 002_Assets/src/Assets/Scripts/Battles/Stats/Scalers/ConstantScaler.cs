/*
 * Returns the same number at every level. That number is read from the "Value" argument, which
 * must be present.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Battles.Stats.Scalers
{
    public class ConstantScaler : StatScaler
    {
        private readonly float constant;

        //Methods
        public ConstantScaler(Dictionary<string, float> args)
        {
            constant = args["Value"];
        }

        public override float Evaluate(int level)
        {
            return constant;
        }
    }
}
