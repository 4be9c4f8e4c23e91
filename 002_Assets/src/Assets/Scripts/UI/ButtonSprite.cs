/*
 * Makes a world-space 2D sprite act as a button without the UI event system. On mouse down it
 * raycasts at the cursor against the button mask and remembers the hit if the first collider is
 * this object. On mouse up it invokes OnClick when the first hit is still that object.
 */
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public partial class ButtonSprite : DJBehaviour
    {
        [SerializeField] private EmptyEvent OnClick;

        [SerializeField] private Color normalColor;
        [SerializeField] private Color highlightColor;
        [SerializeField] private SpriteRenderer buttonRenderer;
        [SerializeField] private LayerMask buttonMask;

        private Camera sceneCamera;
        private GameObject pickedButton;
        public const int NON_ALLOC_SIZE = 10;
        private RaycastHit2D[] collisionResults = new RaycastHit2D[NON_ALLOC_SIZE];

        private void Start()
        {
            // Camera.main is read once at Start and cached for every later raycast.
            sceneCamera = Camera.main;
        }

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                CheckButtonCollision(true);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                CheckButtonCollision(false);
            }
        }

        private void CheckButtonCollision(bool down)
        {
            Vector2 pos = sceneCamera.ScreenToWorldPoint(Input.mousePosition);
            // A zero direction and distance make this a point test at the cursor. At most
            // NON_ALLOC_SIZE hits are stored, and only the first is checked.
            int count = Physics2D.RaycastNonAlloc(pos, Vector2.zero, collisionResults, 0f, buttonMask);
            if (down)
            {
                if (count > 0 && collisionResults[0].collider.gameObject == gameObject)
                    pickedButton = collisionResults[0].collider.gameObject;
            }
            else
            {
                // Press and release must both land on this object; a press elsewhere leaves
                // pickedButton null.
                if (count > 0 && pickedButton != null && pickedButton == collisionResults[0].collider.gameObject)
                {
                    if (OnClick != null) OnClick.Invoke();
                }

                // Cleared on every release, so one press never carries over to a later release.
                pickedButton = null;
            }
        }
    }
}
