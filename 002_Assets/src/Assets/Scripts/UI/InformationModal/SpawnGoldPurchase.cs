/*
 * Queues the gold purchase popup through the PopupManager and, when given the popup object,
 * initializes it with this shop card's item and skeleton so that clicking purchase invokes OnRun.
 */
using Assets.Scripts.InAppPurchase;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;

public class SpawnGoldPurchase : DJBehaviour
{
    [SerializeField]
    private EmptyEvent OnRun = null;

    [SerializeField]
    private PopupID GoldPurchaseModal;

    [SerializeField]
    private ShopCard card;

    public void Initialize()
    {
        Singletons.Depend<PopupManager>(manager => manager.QueuePopup(GoldPurchaseModal, go => { var modal = go.GetComponent<Assets.Scripts.UI.Dialog.GoldPurchaseModal>(); modal.Initialize(card.PurchasableItem, card.skeleton, OnRun.Invoke); }));
    }
}
