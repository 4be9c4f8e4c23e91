/*
 * Base for metagame systems. MetagameManager calls UpdatePlayer on each one, and the default does
 * nothing.
 */
using HeliumMetagame.DataModels;

namespace HeliumMetagame.Systems
{
    public abstract class MetagameSystem
    {
        public virtual void UpdatePlayer(Player player) {}
    }
}
