using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers.Ship;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Players.PlayerInput
{
    /// <summary>
    /// Provides information about what the user did with the tower.
    /// </summary>
    public partial class UserTowerInputInfo : DJBehaviour
    {
        [SerializeField]
        private float timeBeforeCancelable;
        [SerializeField]
        private float screenCancelRadius;
        [SerializeField]
        private float worldCancelRadius;
        [SerializeField]
        private float cursorVelocitySmoothing;

        /// <summary>
        /// Has the user's cursor left the cancel area.
        /// </summary>
        public bool WorldSpaceMoved
        {
            get { return WorldDistance > worldCancelRadius; }
        }
        /// <summary>
        /// Has the user's cursor left the cancel area.
        /// </summary>
        public bool ScreenSpaceMoved
        {
            // The radius is in world units and is converted to pixels, e.g. 0.5 units at 100
            // pixels per unit is 50 pixels.
            get { return ScreenDistance > screenCancelRadius * App.PixelsPerUnit; }
        }

        /// <summary>
        /// World-Space velocity of the cursor
        /// </summary>
        public Vector2 CursorVelocity { get; private set; }
        /// <summary>
        /// Are we allowed to cancel the held tower at the moment?
        /// </summary>
        public bool AllowedToCancel
        {
            // Cancelling opens timeBeforeCancelable seconds after the tower was pressed.
            get { return Time.time > cancelableTime; }
        }

        [ComponentRef]
        private UserTowerInput towerInput;


        /// <summary>
        /// How far away from the initial WorldSpace "pressed" position.
        /// </summary>
        public float WorldDistance
        {
            get { return Vector2.Distance(PlayerInput.MousePosition, worldSpacePosition); }
        }
        /// <summary>
        /// How far away from the initial ScreenSpace "pressed" position.
        /// </summary>
        public float ScreenDistance
        {
            get { return Vector2.Distance(Input.mousePosition, screenSpacePosition); }
        }


        private float cancelableTime;
        private Camera sceneCamera;
        private Vector2 worldSpacePosition;
        private Vector3 screenSpacePosition;
        private Vector2 previousCursorPosition;

        protected override void Awake()
        {
            base.Awake();
            sceneCamera = Camera.main;
        }

        private void Start()
        {
            towerInput.OnTowerPressed += TowerPressed;
        }

        private void TowerPressed(GameObject tower)
        {
            cancelableTime = Time.time + timeBeforeCancelable;
            // World distance is measured from the tower's position, and screen distance from the
            // cursor position at press time.
            worldSpacePosition = tower.transform.position;
            screenSpacePosition = Input.mousePosition;
        }

        private void Update()
        {
            // Cursor tracking runs only where no server is active.
            if (NetworkServer.active) { return; }

            if (Input.GetMouseButtonDown(0))
            {
                previousCursorPosition = Input.mousePosition;
            }
            if (Input.GetMouseButton(0))
            {
                // Pixels per second divided by PixelsPerUnit gives world units per second, e.g.
                // 200 px in 0.1 s at 100 pixels per unit is 20 units/s.
                var curVel = ((Vector2)Input.mousePosition - previousCursorPosition) / Time.deltaTime;
                curVel /= App.PixelsPerUnit;
                // The lerp factor is deltaTime times smoothing. At 60 fps with smoothing 6, each
                // frame moves 10% toward the new sample.
                CursorVelocity = Vector2.Lerp(
                    CursorVelocity, curVel, Time.deltaTime * cursorVelocitySmoothing
                );
            }

            // Updated every frame, so each sample measures movement since the previous frame only.
            previousCursorPosition = Input.mousePosition;
        }

        private void OnDrawGizmos()
        {
            if (NetworkServer.active) { return; }
            if (towerInput == null) { return; }

            Gizmos.color = WorldSpaceMoved ? Color.red : Color.magenta;
            Gizmos.DrawWireSphere(worldSpacePosition, worldCancelRadius);

            Gizmos.color = ScreenSpaceMoved ? Color.black : Color.white;
            Gizmos.DrawWireSphere(
                sceneCamera.ScreenToWorldPoint(screenSpacePosition),
                screenCancelRadius
            );
        }
    }
}
