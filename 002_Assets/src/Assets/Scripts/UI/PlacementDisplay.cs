using RalneVia;
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Scripts.UI
{
/// <summary>
/// Notifies the player of placement of a particular item;
/// </summary>
public partial class ShipPlacementDisplay : DJBehaviour, RalneVia.SingletonSystem.Singleton
{
	[SerializeField]
	private BattleMessageStringUpdater battleMessageUpdater;
	[SerializeField]
	private GameObject display;

    /// <summary>
    /// 	Executed on Awake.
    /// </summary>
    protected override void Awake()
	{
		base.Awake();
        // It is registered only in Awake, while OnDisable removes it, so re-enabling the object
        // does not register it again.
        Singletons.Register(this);
    }

    /// <summary>
    /// 	Clear the text display.
    /// </summary>
    public void ClearDisplay()
	{
		display.SetActive(false);
	}

    public void SetAnimator(bool show)
    {
        battleMessageUpdater.ToggleAnimator(show);
    }

    private void OnDisable()
    {
        // Removal goes by type, not by this instance.
        Singletons.Remove<ShipPlacementDisplay>();
    }
}
}
