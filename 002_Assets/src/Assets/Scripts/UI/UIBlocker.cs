/*
 * Memberless component that marks its GameObject by its type alone.
 */
using RalneVia;

namespace Assets.Scripts.UI
{
    [TagComponent]
    public class UIBlocker : DJBehaviour
    {
    }
}
