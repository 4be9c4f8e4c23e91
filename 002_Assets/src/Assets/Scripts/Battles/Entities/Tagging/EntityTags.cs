using RalneVia;

namespace Assets.Scripts.Battles.Entities.Tagging
{
    // This component is completely optional, but it becomes useful if you intend to do a lot of entity tagging.
    public class EntityTags : DJBehaviour
    {

        public Tag[] Tags;


        /// <summary>
        /// Linear scan that compares references to the Tag assets.
        /// </summary>
        public bool Has(Tag otherTag)
        {
            foreach (var tag in Tags)
                if (tag == otherTag) return true;
            return false;
        }


        /// <summary>
        /// The caller must pass a non-empty array; both conditions are asserted. Returns true on
        /// the first match.
        /// </summary>
        public bool HasAny(Tag[] otherTags)
        {
            Assert(otherTags != null, "Called HasAny() with tags == null.");
            // ReSharper disable once PossibleNullReferenceException
            Assert(otherTags.Length > 0, "Called HasAny() with tags.Length == 0.");
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var otherTag in otherTags)
                if (Has(otherTag)) return true;
            return false;
        }
    }
}
