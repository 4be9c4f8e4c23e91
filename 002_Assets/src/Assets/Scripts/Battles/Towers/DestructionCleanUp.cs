/*
 * When a building object is destroyed during a match, it raises a terrain change over its collider
 * radius; it does nothing while the app is closing or after the match has ended.
 */
using Assets.Scripts.Battles.Maps;
using RalneVia;

namespace Assets.Scripts.Battles.Towers
{
    public class DestructionCleanUp : DJBehaviour
    {
        [ComponentRef]
        private BuildingOffset offset = null;

        [SingletonRef]
        private GameLifeCycle lifeCycle = null;

        private void OnDestroy()
        {
            if(App.Closing == false)
            {
                if(this.lifeCycle.OnMatchEnd.Fired)
                {
                    return;
                }
                
                // TryGet lets this step be skipped when no TerrainManager exists.
                var terrain = Singletons.TryGet<TerrainManager>();
                if(terrain)
                {
                    terrain.RaiseOnTerrainChanged(transform.position, offset.ColliderRadius);
                }
            }
        }
    }
}
