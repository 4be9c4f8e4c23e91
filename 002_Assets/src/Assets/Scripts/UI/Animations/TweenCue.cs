/*
 * Serializable pairing of a transform with an integer interval.
 */
using System;
using UnityEngine;

[Serializable]
public class TweenCue
{
    public Transform transform;
    public int interval;
}
