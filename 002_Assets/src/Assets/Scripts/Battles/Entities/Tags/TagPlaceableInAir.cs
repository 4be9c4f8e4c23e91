/*
 * Component with no members; its presence on a GameObject is all it contributes.
 */
using RalneVia;
using RalneVia.Utils;

namespace Assets.Scripts.Battles.Entities.Tags
{
    [TagComponent]
    public class TagPlaceableInAir : DJBehaviour
    {

    }
}
