/*
 * Per-map settings singleton, registered in Awake so other objects can look it up. In Start it
 * pushes the grid dimensions and vertical offset into GameGrid. When a network client is active,
 * it also moves the camera to the map's vertical offset. It then raises a terrain change on
 * TerrainManager, so those singletons must already be registered by then. It also supplies each
 * team's placement locations and the normal and entrance zoom levels, and draws editor gizmos for
 * the grid, the kill-zone line and the normal camera view.
 */
namespace Assets.Scripts.Battles.CameraComponents
{
    using System;
    using Assets.Scripts.Battles.Effects;
    using Assets.Scripts.Battles.Entities;
    using Assets.Scripts.Battles.Grids;
    using Assets.Scripts.Battles.Maps;
    using Assets.Scripts.Battles.Players.Placement;
    using Assets.Scripts.Battles.Teams;
    using Assets.Scripts.SpriteAtlasses;
    using Assets.Scripts.Utilities.Extensions;
    using RalneVia;
    using RalneVia.SingletonSystem;
    using UnityEngine;
    using UnityEngine.Networking;
    using UnityEngine.SceneManagement;

    /// <summary>
    /// Provides convenient access to camera league and level specific attributes
    /// </summary>
    public class MapData : DJBehaviour, Singleton
    {
        public Transform DefaultCastlePlacement;

        [SerializeField]
        private float killZoneY;

        [SerializeField]
        private SpriteAtlasReference killZoneSprite;

        [SerializeField]
        private float cameraYOffset;

        [SerializeField]
        private float cameraEntranceZoom;

        [SerializeField]
        private float cameraNormalZoom;

        [SerializeField]
        private int gridYOffset;

        [SerializeField]
        private int gridSizeX;

        [SerializeField]
        private int gridSizeY;

        [SerializeField]
        private CameraData cameraData;

        [SingletonRef]
        private EntityManager entities;
        
        public PlacementLocations Team1;

        public PlacementLocations Team2;
        
        #region Camera settings

        /// <summary>
        /// Raw serialized value with no aspect adjustment; CameraZoom applies the screen ratio
        /// itself.
        /// </summary>
        public float NormalZoomLevel { get { return this.cameraNormalZoom; } }

        public float EntranceZoomLevel { get { return this.cameraEntranceZoom; } }

        #endregion

        public PlacementLocations GetPlacementLocations(TeamID team)
        {
            switch (team)
            {
                case TeamID.TeamOne:
                {
                    return this.Team1;
                }
                case TeamID.TeamTwo:
                {
                    return this.Team2;
                }
                default:
                {
                    // Any team value other than the two handled ones throws.
                    throw new ArgumentOutOfRangeException("team");
                }
            }
        }
        
        protected override void Awake()
        {
            base.Awake();
            
            this.Singletons.Register(this);
        }
        
        // Use this for initialization
        private void Start()
        {
            GameGrid gameGrid = this.Singletons.Get<GameGrid>();
            
            gameGrid.GridYOffset = this.gridYOffset;
            // Integer division drops the remainder, so a grid size of 15 gives a half width of 7.
            gameGrid.HalfMapWidth = this.gridSizeX / 2;
            gameGrid.HalfMapHeight = this.gridSizeY / 2;

            // Only the camera position depends on a network client; grid setup and the terrain
            // event always run.
            if (NetworkClient.active)
            {
                CameraManager currentCamera = this.Singletons.Get<CameraManager>();
                currentCamera.transform.position = currentCamera.transform.position.SetY(this.cameraYOffset);
            }

            TerrainManager terrainManager = this.Singletons.Get<TerrainManager>();
            // A zero vector and zero appear to be passed as a map-wide refresh.
            terrainManager.RaiseOnTerrainChanged(Vector2.zero, 0);
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(Vector2.up * this.gridYOffset, new Vector3(this.gridSizeX, this.gridSizeY));
            Gizmos.color = Color.red;
            Gizmos.DrawLine(new Vector2(-1000, this.killZoneY), new Vector2(1000, this.killZoneY));
            Gizmos.color = Color.cyan;
            
            // Uses the aspect-adjusted normal zoom. As a result, the drawn width always equals 2 *
            // cameraNormalZoom, and the height scales with height over width. Example: 9 at
            // 1920x1080 gives a height of 10.125 and a width of 18.
            float aspect = (float)Screen.width / (float)Screen.height;
            float zoom = CameraZoom.GetAspectModifiedZoom(this.cameraNormalZoom) * 2f;
            Gizmos.DrawWireCube(new Vector2(0, this.cameraYOffset), new Vector2(zoom * aspect, zoom));
        }

        private void OnDestroy()
        {
            // Removal is skipped while the app is closing.
            if (App.Closing == false)
            {
                this.Singletons.Remove<MapData>();
            }
        }
    }
}
