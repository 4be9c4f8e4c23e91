using UnityEngine;

namespace Assets.Scripts.Utilities.Evaluators
{
    /// <summary>
    /// A simpler implementation of a structure that can contain transform data. There are no
    /// overloads besides position, rotation, and scale. This is useful for adding transform
    /// data in a non-game object scenario. Call Write to stream the data back to a transform.
    /// </summary>
    public partial struct VTransform
    {
        public Vector2 Position;
        public float Rotation;
        public Vector2 Scale;

        /// <summary>
        /// Position keeps only x and y, rotation only z in degrees, and scale is the world (lossy)
        /// scale.
        /// </summary>
        public VTransform(Transform t)
        {
            Position = t.position;
            Rotation = t.eulerAngles.z;
            Scale = t.lossyScale;
        }

        public override string ToString()
        {
            return "[" + Position + "," + Rotation + "," + Scale + "]";
        }

        /// <summary>
        /// Writes the stored transform data to the target.
        /// </summary>
        public void Write(Transform target)
        {
            // Assigning a Vector2 sets the world z to 0.
            target.position = Position;
            target.eulerAngles = new Vector3(0, 0, Rotation);
            // Written as local scale, so reading then writing keeps size only when the parents are
            // unscaled.
            target.localScale = new Vector3(Scale.x, Scale.y, 1);
        }
    }
}
