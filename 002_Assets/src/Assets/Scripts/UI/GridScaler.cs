using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Takes in a GridLayoutGroup and dynamically scales it
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(GridLayoutGroup))]

    public partial class GridScaler : DJUIBehaviour
    {
        /// <summary>
        /// The extra padding to add on.
        /// This needs to be a separate variable because OG Padding changes the padding ratio.
        /// </summary>
        [SerializeField] private RectOffset extraPadding = new RectOffset();

        /// <summary>
        /// The padding of the grid, as a ratio of its spacing (x: left and right, y: top and bottom).
        /// </summary>
        [SerializeField] private Vector2 paddingRatio;

        /// <summary>
        /// The aspect ratio of the cell dimensions.
        /// </summary>
        [SerializeField] private float aspect;

        /// <summary>
        /// The ratio of spacing of the grid.
        /// </summary>
        [SerializeField] private float spacing;

        /// <summary>
        /// The amount of columns in the grid.
        /// </summary>
        [SerializeField] private int columnCount;

        /// <summary>
        /// The rect transform of this component.
        /// </summary>
        private RectTransform tf;

        /// <summary>
        /// The grid on this object.
        /// </summary>
        private GridLayoutGroup grid;

        /// <summary>
        /// Monodevelop awake method.
        /// </summary>
        protected override void Awake()
        {
            tf = GetComponent<RectTransform>();
            grid = GetComponent<GridLayoutGroup>();

            base.Awake();
        }

        /// <summary>
        /// Monodevelop start method.
        /// </summary>
        protected override void Start()
        {
            UpdateScale();
        }

        /// <summary>
        /// Monodevelop on enable method.
        /// </summary>
        protected override void OnEnable()
        {
            UpdateScale();
        }

        /// <summary>
        /// MonoDevelop on validate method.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();
            UpdateScale();

        }

        /// <summary>
        /// Updates the scale of the grid.
        /// Call this during update, if changes need to happen during update.
        /// </summary>
        public void UpdateScale()
        {
            // Fetches the components here when they are missing, because OnValidate can run in the
            // editor before Awake.
            if (tf == null || grid == null)
            {
                tf = GetComponent<RectTransform>();
                grid = GetComponent<GridLayoutGroup>();
            }

            //Fixed Column Count
            grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            // columnCount must be at least 1, because the cell width is divided by it below.
            grid.constraintCount = columnCount;

            // Spacing and padding are fractions of the rect width, so the whole grid scales with
            // it. Example: width 1000, spacing 0.02, paddingRatio.x 1, columnCount 4 gives
            // canvasSpacing 20 and cellWidth (1000 - 40 - 60) / 4 = 225, with height 225 * aspect.
            float canvasSpacing = tf.rect.width * spacing;
            float cellWidth = tf.rect.width;
            //Remove Padding from cell width
            cellWidth -= canvasSpacing * paddingRatio.x * 2;
            //Remove spacing from cell width
            cellWidth -= canvasSpacing * (columnCount - 1);
            //Set to absolute size
            cellWidth /= columnCount;
            float cellHeight = cellWidth * aspect;

            grid.cellSize = new Vector2(cellWidth, cellHeight);
            grid.spacing = Vector2.one * canvasSpacing;
            // The cell width above takes away only the ratio part of the padding. extraPadding is
            // added on top of it here.
            grid.padding = new RectOffset(
                Mathf.RoundToInt((canvasSpacing * paddingRatio.x) + extraPadding.left),
                Mathf.RoundToInt((canvasSpacing * paddingRatio.x) + extraPadding.right),
                Mathf.RoundToInt((canvasSpacing * paddingRatio.y) + extraPadding.top), 
                Mathf.RoundToInt((canvasSpacing * paddingRatio.y) + extraPadding.bottom));
        }

    }
}
