using Assets.Scripts.Battles.Effects;
using Assets.Scripts.Battles.Missiles;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Missiles
{
    /// <summary>
    /// Shows a screen shake on react
    /// </summary>
    public class ScreenShakeReaction : MissileReaction
    {
        [UnityEngine.SerializeField]
        private float screenShakeIntensity;
        private ScreenShake screenShake;

        public override void Start()
        {
            // TryGet may find no ScreenShake. Both React and ForceShake then do nothing.
            if (screenShake == null)
            {
                screenShake = Singletons.TryGet<ScreenShake>();
            }
        }

        protected override void React(UnityEngine.RaycastHit2D hit, bool simulating)
        {
            // Simulated reactions never shake the screen. Only real hits do.
            if (simulating)
            {
                return;
            }

            if (screenShake != null)
            {
                screenShake.Shake(screenShakeIntensity);
            }
        }

        ///<summary>
        ///Create an instant shake of "screenShakeIntensity" that doesn't respect "simulating"
        ///Should only be used for cosmetics/effects/etc. Shouldn't have any gameplay/balance effect.
        ///</summary>
        public void ForceShake()
        {
            if (screenShake != null)
            {
                screenShake.Shake(screenShakeIntensity);
            }
        }

        private void UNetVersion()
        {
        }
    }
}
