/*
 * Shows an aiming indicator only while the input state is Aiming. Each frame it places itself at
 * the mouse, limited to 6 units from the current aimer, and turns its up axis toward the aimer. It
 * stretches a line between the two points and fades its colour between the ready and not-ready
 * colours according to whether the aimer's ability is locked.
 */
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.UI;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Extensions;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.PlayerInput
{
    public class AimDisplay : Display {
        [SerializeField] private SpriteRenderer aimRing;
        [SerializeField] private Transform lineRoot;
        [SerializeField] private MeshRendererColor lineMeshColor;
        [SerializeField] private SpriteRenderer lineSprite;
        [SerializeField] private Color readyColor;
        [SerializeField] private Color notReadyColor;
        private UserInputState state;
        const float maxDistance = 6;
        private Color currentColor;
        private AbilityManager ability;
        
        protected override void Start() {
            base.Start();
            state = Root.GetComponent<UserInputState>();
            state.OnStateChange += StateChange;
            // Starts hidden. StateChange then shows the object only in the Aiming state, so Update
            // runs only while aiming.
            gameObject.SetActive(false);
        }

        private Color GetCurrentTargetColor() {
            return ability.Locked ? notReadyColor : readyColor;
        }

        private void StateChange(State currentState) {
            this.gameObject.SetActive(currentState == State.Aiming);
            if (currentState == State.Aiming) {
                // The ability is fetched again each time aiming starts, and the colour snaps to
                // its target so it does not fade from a previous aimer's colour.
                ability = state.CurrentAimer.GetComponent<AbilityManager>();
                currentColor = GetCurrentTargetColor();
                AnimateAimer();
            }
        }

        private void Update() {
            AnimateAimer();
        }

        private void AnimateAimer() {
            Color targetColor;
            
            if (ability.Locked) { 
                targetColor = notReadyColor;
            } else {
                targetColor = readyColor;
            }

            // The lerp step scales with frame time and shrinks by the Difference01 value of the
            // two colours. At a delta time of 0.016 and a difference of 0.5, the factor is 10 ×
            // 0.016 × 0.5 = 0.08.
            currentColor =
                Color.Lerp(currentColor, targetColor, 10 * Time.deltaTime * 
                    (1 - currentColor.Difference01(targetColor)));
            
            aimRing.color = currentColor;
            lineSprite.color = currentColor;
            lineMeshColor.Color = currentColor;
            
            Vector2 player = PlayerInput.MousePosition;
            Vector2 target = (Vector2) state.CurrentAimer.transform.position;
            // Compares squared distances against 6 squared. A mouse 10 units from the aimer is
            // moved to the point 6 units from it along the same line.
            if (player.SqrDistance(target) >
                maxDistance.Sqr())
            {
                player = Vector2.MoveTowards(target, player, maxDistance);
            }

            Vector3 lineScale = this.lineRoot.localScale;
            // The line length is the distance minus lineRoot's local y offset, floored at 0 so the
            // scale never goes negative.
            lineScale.y = Vector2.Distance(target, player) -  lineRoot.transform.localPosition.y;
            if (lineScale.y < 0) {
                lineScale.y = 0;
            }

            
            lineRoot.localScale = lineScale;

            this.transform.position = player;
            this.transform.up = this.transform.position.GetDirectionTo(target);
        }
    }
}
