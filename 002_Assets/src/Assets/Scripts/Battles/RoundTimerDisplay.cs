/*
 * Holds the scene objects that RoundTimer animates and toggles: the header text, text animator,
 * countdown warnings and overtime banners. It stays registered as a singleton only while enabled.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;

namespace Assets.Scripts.Battles
{
public class RoundTimerDisplay : DJBehaviour, Singleton
{
    public LocalizedTextSetter timerHeader;
    public Animator textAnimator;
    public GameObject tenSecondWarning;
    public GameObject thirtySecondWarning;
    public GameObject extraSecondsMessage;
    public GameObject extraEnergyMessage;

    protected override void Awake()
    {
        base.Awake();

        Singletons.Register<RoundTimerDisplay>(this);
    }

    /// <summary>
    /// Unregistering on disable lets RoundTimer find a null display and skip its UI work.
    /// </summary>
    private void OnDisable()
    {
        Singletons.Remove<RoundTimerDisplay>();
    }
}
}
