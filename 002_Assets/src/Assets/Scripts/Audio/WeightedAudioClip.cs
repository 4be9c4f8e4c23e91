/*
 * Serializable pair of a clip and an integer weight, plus a list that draws one clip by handing
 * its items and their total weight to a weighted selection helper.
 */
using UnityEngine;
using System;
using RalneVia;
using Assets.Scripts.Utilities.Extensions;

namespace Assets.Scripts.Audio{
    [Serializable]
    public class WeightedAudioClip{
        public AudioClip clip;
        public int weight = 1;
    }

    [Serializable]
    public class WeightedAudioList{

        public WeightedAudioClip[] weightedItems;

        /// <summary>
        /// A value of -1 means the sum has not been computed. It is computed once on first read and
        /// is not refreshed if weightedItems changes later.
        /// </summary>
        int weightSum = -1;
        public int WeightSum{
            get{
                if(weightSum < 0){
                    CalculateWeightSum();
                }

                return weightSum;
            }
        }

        /// <summary>
        /// An empty list gives null, and a single item is returned without a draw. Otherwise
        /// selection goes to the WeightedSelection extension, using the cached total and each
        /// item's weight.
        /// </summary>
        public AudioClip WeightedSelection(){
            if(weightedItems.Length == 0){
                return null;
            }else if(weightedItems.Length == 1){
                return weightedItems[0].clip;
            }else{

                var selection = weightedItems.WeightedSelection(WeightSum, t => t.weight);
                return selection.clip;
            }
        }

        void CalculateWeightSum(){
            weightSum = 0;
            int length = weightedItems.Length;

            for(int i = 0; i < length; i++){
                weightSum += weightedItems[i].weight;
            }
        }
    }
}
