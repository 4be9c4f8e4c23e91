/*
 * Holds the Image references for a deal card's picture and border as public fields.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.InAppPurchase
{
    public class DealModalCardVisual : DJBehaviour
    {
        public Image CardImage;
        public Image CardBorder;
    }
}
