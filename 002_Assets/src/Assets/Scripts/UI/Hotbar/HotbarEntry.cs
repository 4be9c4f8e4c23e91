using System.Collections;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.UI.RarityMapping;
using Assets.Scripts.Utilities;
using DG.Tweening;
using RalneVia;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Hotbar
{
    // ReSharper disable once ClassNeverInstantiated.Global
    /// <summary>
    /// Logic for an entry in the hotbar.
    /// </summary>
    public partial class HotbarEntry : DJBehaviour
    {
        #region Serialized Fields
        
        /// <summary>
        /// The way the entry displays when it can afford the card's cost.
        /// </summary>
        [SerializeField]
        private HotbarEntryState canAfford;

        /// <summary>
        /// The way the entry displays when it can't afford the card's cost.
        /// </summary>
        [SerializeField]
        private HotbarEntryState cantAfford;
        

        /// <summary>
        /// Should use the radial overlay? (whether the card's radial overlay is enabled?)
        /// </summary>
        [SerializeField]
        private bool doRadial;

        /// <summary>
        /// The Entity Id for lanterns. Don't re-cycle lanterns.
        /// </summary>
        [SerializeField]
        private EntityId lanternId;

        /// <summary>
        /// The turret icon image.
        /// </summary>
        [SerializeField]
        private Image icon;
        
        /// <summary>
        /// The turret button.
        /// </summary>
        [SerializeField]
        private EmptyImage button;

        /// <summary>
        /// The afford icon image.
        /// </summary>
        [SerializeField]
        private Image affordIcon;

        /// <summary>
        /// The charge meter image.
        /// </summary>
        [SerializeField]
        private Image charge;

        /// <summary>
        /// The radial cooldown overlay image.
        /// </summary>
        [SerializeField]
        private Image overlay;

        /// <summary>
        /// The dyanmic value placeholder Id
        /// </summary>
        [SerializeField]
        private PlaceholderId dynamicValueId;

        /// <summary>
        /// The upgrade cost setter for localization.
        /// </summary>
        [SerializeField]
        private LocalizedTextSetter costText;

        /// <summary>
        /// The card's cost stat.
        /// </summary>
        [SerializeField]
        private Stat costStat;

        /// <summary>
        /// The card's rarity frame.
        /// </summary>
        [SerializeField]
        private Image frame;

        /// <summary>
        /// The Rarity Frame mapping for card frames.
        /// </summary>
        [SerializeField]
        private RarityFrameMapping framesByRarity;

        /// <summary>
        /// The canvas group.
        /// </summary>
        [SerializeField]
        private CanvasGroup group;

        /// <summary>
        /// The rect transform for the hotbar entry.
        /// </summary>
        [ComponentRef]
        private RectTransform rect;

        /// <summary>
        /// The cost display, hidden for cards that cost nothing.
        /// </summary>
        [SerializeField]
        private GameObject costElementContainer;

        /// <summary>
        /// Where the entry slides to while it would be placed.
        /// </summary>
        [SerializeField]
        private Vector2 wouldPlaceOffset;

        #endregion

        /// <summary>
        /// The hotbar slot holding this entry.
        /// </summary>
        public GameObject Container { get; set; }

        /// <summary>
        /// The speed that the next card tweens into view.
        /// </summary>
        [SerializeField]
        private float nextCardTweenSpeed = 0.5f;

        /// <summary>
        /// The speed that this card gets tweened around via other places.
        /// </summary>
        [SerializeField]
        private float slideTweenSpeed = 0.3f;

        /// <summary>
        /// The scale factor to get when pressed.
        /// </summary>
        [SerializeField]
        private float pressedScale = 0.8f;
         
        /// <summary>
        /// The stats of the card.
        /// </summary>
        private StaticEntityStatLoader stats;

        /// <summary>
        /// The local player's currency.
        /// </summary>
        private PlayerCurrency currency;

        /// <summary>
        /// The turret cost of the card.
        /// </summary>
        private StatValue cost;
        
        /// <summary>
        /// Whether or not the player is ready.
        /// </summary>
        private bool ready;

        /// <summary>
        /// Whether or not this has loaded the turret cost.
        /// </summary>
        private bool costLoaded;

        /// <summary>
        /// The entity data for the hotbar entry.
        /// </summary>
        public Entity Data { get; private set; }

        /// <summary>
        /// Whether or not this entry is interactable, being it can't be selected.
        /// </summary>
        public bool Interactable { get; private set; }

        /// <summary>
        /// Whether or not this entry should cycle upon being used.
        /// </summary>
        public bool DoCycling { get; private set; }
        
        #region Monodevelop Methods

        /// <summary>
        /// Called when the statloader's stats are finished. 
        /// Call only once.
        /// </summary>
        private void OnStatsLoaded()
        {
            // Unsubscribes first, so one Set produces exactly one cost load.
            stats.OnStatsLoaded -= OnStatsLoaded;
            
            //Get the cost.
            cost = stats.Get(Data.ID, costStat);

            //Check for 0 cost.
            if (Utilities.DJMath.Round(cost.Value) == 0)
            {
                //Disable cost.
                costElementContainer.SetActive(false);
            }

            //Update it!
            costText.AddReplacementAndUpdate(dynamicValueId, () => cost.IntValue );
            
            // Update reads cost.Value from this point on, so the flag is set only once cost has
            // been assigned.
            costLoaded = true;

            // Until now cost was null and every currency change showed cantAfford. This refreshes
            // the state with the real cost.
            OnCurrencyChange(currency.Currency);
        }

        /// <summary>
        /// Called from the entry data provider upon proper setup.
        /// </summary>
        public void Set(Entity data, bool interactable = true, bool doCycling = true)
        {
            Data = data;
            Interactable = interactable;
            // Lanterns never cycle, whatever doCycling says.
            DoCycling = doCycling && (Data.UnityID as DJScriptableObject) != lanternId;

            gameObject.name = Singletons.Get<LocalizationManager>().GetLocalizedTextString(Data.Localization.DisplayNameContent);

            frame.sprite = framesByRarity.GetMapping(data.Definition.Rarity).PureFrame;
            icon.sprite = data.UnityID.Icon;
            // stats is assigned in OnPlayerSpawned, so Set must not run before the local player
            // has been supplied.
            stats.OnStatsLoaded.Event += OnStatsLoaded;
                
        }
        
        /// <summary>
        /// Called when the player has been spawned.
        /// </summary>
        private void OnPlayerSpawned(LocalPlayer player)
        {
            stats = player.GetComponent<StaticEntityStatLoader>();
            currency = player.GetComponent<PlayerCurrency>();

            // OnDestroy removes this handler. The direct call below shows the current state
            // without waiting for a change.
            currency.OnCurrencyChange.Add(OnCurrencyChange);
            OnCurrencyChange(currency.Currency);
            // Set last, because Update's guard depends on currency already being assigned.
            ready = true;
        }

        /// <summary>
        /// Called when the entry is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            // Skips unsubscribing while the app closes, and for entries that never received a
            // player.
            if (!App.Closing && currency)
            {
                currency.OnCurrencyChange.Remove(OnCurrencyChange);
            }
        }

        /// <summary>
        /// Called when the currency changes.
        /// </summary>
        /// <param name="current"></param>
        private void OnCurrencyChange(float current)
        {
            // Until the cost has loaded, the entry always shows cantAfford.
            if (cost != null && cost.Value <= current)
            {
                ApplyState(canAfford);
            }
            else
            {
                ApplyState(cantAfford);
            }

            if (doRadial && cost != null)
            {
                // Fills with the missing fraction. Currency 30 and cost 120 give 0.75.
                // Image.fillAmount clamps the negative values that occur once currency exceeds
                // cost.
                charge.fillAmount = 1f - current / cost.Value;
            }
        }

        /// <summary>
        /// Changes the visuals of this turret button to fit a state.
        /// </summary>
        /// <param name="state">The state to use.</param>
        private void ApplyState(HotbarEntryState state)
        {
            icon.color = state.IconColor;
            affordIcon.color = state.IconColor;
            // Only states marked interactable let the button receive raycasts, so taps fall
            // through otherwise.
            button.raycastTarget = state.Interactable;
        }
        
        /// <summary>
        /// MonoDevelop awake method.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            
            // Stats and currency can only be reached after this callback hands over the local
            // player.
            Singletons.Depend<LocalPlayer>(OnPlayerSpawned);
        }
        
        /// <summary>
        /// Monodevelop update method.
        /// </summary>
        private void Update()
        {
            // These guards guarantee that currency and cost are both set before the division
            // below.
            if (!ready)
            {
                return;
            }
            if (!costLoaded)
            {
                return;
            }
            if (!doRadial)
            {
                return;
            }

            if (currency.Currency < cost.Value)
            {
                // Currency 30 and cost 120 give 0.75. The overlay empties as soon as the cost is
                // affordable.
                overlay.fillAmount = 1f - currency.Currency / cost.Value;
            }
            else
            {
                overlay.fillAmount = 0;
            }
        }

        #endregion
        
        #region Tween Functions

        /// <summary>
        /// Resets the transform and visiblity.
        /// </summary>
        public void Reset()
        {
            group.alpha = 1f;
            // A zero offset and a zero sizeDelta make the entry exactly fill its anchor rectangle.
            rect.anchoredPosition = Vector3.zero;
            rect.sizeDelta = Vector3.zero;
            rect.localScale = Vector3.one;
            
            Interactable = true;
        }
        
        /// <summary>
        /// Brings the card in from the left.
        /// </summary>
        /// <param name="animationDelay"></param>
        /// <returns></returns>
        public IEnumerator AnimateIn(float animationDelay)
        {
            //make it invisible
            group.alpha = 0f;

            //where it starts
            rect.anchorMax = new Vector2(1f, 0f);
            // Starts one full slot height below its place. The anchors then tween to 0..1, so the
            // entry rises in while fading in.
            rect.anchorMin = new Vector2(0, -1f);

            // The delay lets callers stagger several entries. This only advances when run as a
            // coroutine.
            yield return new WaitForSeconds(animationDelay);

            //slide to position of other turrets
            rect.DOAnchorMax(Vector2.one, slideTweenSpeed)
                .SetEase(Ease.OutBack);
            rect.DOAnchorMin(Vector2.zero, slideTweenSpeed)
                .SetEase(Ease.OutBack);
            group.DOFade(1, slideTweenSpeed);
        }

        /// <summary>
        /// Sends the card down the hotbar.
        /// </summary>
        /// <param name="animationDelay"></param>
        /// <returns></returns>
        public IEnumerator AnimateOut(float animationDelay)
        {
            //make it visible
            group.alpha = 1f;
            
            //where it starts
            rect.anchorMax = Vector2.one;
            rect.anchorMin = Vector2.zero;

            yield return new WaitForSeconds(animationDelay);
            
            //slide to position of other turrets
            rect.DOAnchorMax(new Vector2(1f, 0f), slideTweenSpeed)
                .SetEase(Ease.InBack);
            // Mirrors AnimateIn. The entry drops one slot height while fading out.
            rect.DOAnchorMin(new Vector2(0f, -1f), slideTweenSpeed)
                .SetEase(Ease.InBack);
            group.DOFade(0, slideTweenSpeed);
        }

        /// <summary>
        /// Tweens to a position and size.
        /// </summary>
        public void Tween(Vector2 position, Vector2 sizeDelta)
        {
            group.alpha = 1;
            // Moves by anchored position and size only. The anchors set by the slide animations
            // are left as they are.
            rect.DOAnchorPos(position, nextCardTweenSpeed)
                .SetEase(Ease.OutBack, 1f);
            rect.DOSizeDelta(sizeDelta, nextCardTweenSpeed)
                .SetEase(Ease.OutBack, 1f);
        }

        /// <summary>
        /// Returns the card to its parent slot.
        /// </summary>
        public void EndPlacement()
        {
            // Always returns to full scale. Cancelling a would-place through SetWouldPlace keeps
            // the pressed scale instead.
            SlideBackToBar(false);
        }

        /// <summary>
        /// Change if the card should display it would be placed or not.
        /// </summary>
        /// <param name="would"></param>
        public void SetWouldPlace(bool would)
        {
            if (would)
            {
                SlideUpFromBar();
            }
            else if (!would)
            {
                SlideBackToBar(true);
            }
        }

        /// <summary>
        /// Slide the card up from it's parent slot.
        /// </summary>
        public void SlideUpFromBar()
        {
            // Stays non-interactable while shown as would-place, until SlideBackToBar sets it
            // back.
            Interactable = false;
            rect.DOAnchorPos(wouldPlaceOffset, slideTweenSpeed);
            rect.DOScale(new Vector3(pressedScale, pressedScale, 1), slideTweenSpeed);
            group.DOFade(0, slideTweenSpeed);
        }

        /// <summary>
        /// Slide the card down into it's parent slot.
        /// </summary>
        /// <param name="pressed"></param>
        public void SlideBackToBar(bool pressed)
        {
            Interactable = true;
            rect.DOAnchorPos(Vector2.zero, slideTweenSpeed);
            float scale = 1;
            if (pressed)
            {
                scale = pressedScale;
            }
            // A pressed entry stays shrunk to pressedScale, for example 0.8 of full size.
            rect.DOScale(new Vector3(scale, scale, 1), slideTweenSpeed)
                .SetEase(Ease.OutBack);
            group.DOFade(1, slideTweenSpeed);
        }
        
        #endregion
    }
}
