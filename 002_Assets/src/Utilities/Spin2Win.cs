using RalneVia;
using UnityEngine;

/// <summary>
/// This spins the transform on Z for fun and profit
/// </summary>
public class Spin2Win : DJBehaviour
{
    [SerializeField, Tooltip("rotations per second")] private float howSpinny;

    void Update()
    {
        // Scaled by deltaTime, so the speed is frame-rate independent. 0.5 turns 180 degrees per
        // second.
        transform.Rotate(0, 0, 360 * howSpinny * Time.deltaTime);
    }
}
