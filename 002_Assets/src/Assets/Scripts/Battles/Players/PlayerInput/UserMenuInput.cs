/*
 * Pops up a menu over a tower when the player taps it without dragging, and runs the chosen menu
 * item. It listens to press and release events from UserTowerInput and to state changes from
 * UserInputState. A release that does not allow cancelling and did not move in both world and
 * screen space opens the menu for the last pressed tower. Each UserMenuItem on this object decides
 * through Select whether it applies, and the menu fades in with a scaling starburst only if at
 * least one item does. PressingUI marks a press that began on a menu button, so the tower and
 * background press handlers leave the menu open under it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using DG.Tweening;
using Assets.Scripts.Battles.Players.PlayerInput.MenuItems;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Activating;
using Assets.Scripts.Utilities.ComponentFiltering;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Battles.CameraComponents.Flipping;
using RalneVia;

namespace Assets.Scripts.Battles.Players.PlayerInput
{
   [PlayerTag, InputTag]
   public partial class UserMenuInput : DJNetworkBehaviour
   {
      /// <summary>
      /// Rotation of the starburst around z per second; the sign flips while CameraFlipSetting.Flip
      /// is set.
      /// </summary>
      [SerializeField] private float starurstRotateSpeed;
      [SerializeField] private float starburstScale;
      [SerializeField] private SpriteRenderer starburst;
      [SerializeField] private CanvasGroup menuGroup;
      [SerializeField] private Vector2 popupOffset;

      [ComponentRef] private UserInputState state;
      [ComponentRef] private UserTowerInput towerInput;
      [ComponentRef] private UserTowerInputInfo towerInfo;

      private UserMenuItem[] menuItems;
      private GameObject currentSelected;
      private GameObject currentTower;

      protected override void Awake()
      {
         base.Awake();

         this.towerInput.OnTowerPressed += this.TowerPressed;
         this.towerInput.OnTowerReleased += this.TowerReleased;

         this.towerInput.OnOtherPressed += this.OtherPressed;
         this.towerInput.OnOtherReleased += this.CursorReleased;

         this.state.OnStateChange += this.OnStateChanged;

         this.menuItems = GetComponents<UserMenuItem>();

         for (int i = 0; i < menuItems.Length; ++i)
         {
            // Copying the item per iteration gives each lambda its own item instead of a shared
            // loop variable.
            var m = menuItems[i];

            menuItems[i].Button.PointerDown += (data) => this.PointerDown(m);
            menuItems[i].Button.PointerUp += (data) => this.PointerUp(m);
         }
      }

      private void Update()
      {
         // The starburst spins only on clients.
         if (NetworkClient.active == false)
            return;

         this.starburst.transform.Rotate(
            0, 
            0, 
            this.starurstRotateSpeed * Time.deltaTime * (CameraFlipSetting.Flip ? -1 : 1));
      }

      /// <summary>
      /// Acts only while a menu is open, that is, while currentSelected is set. It activates the
      /// item for that tower, closes the menu and clears PressingUI.
      /// </summary>
      private void PointerUp(UserMenuItem item)
      {
         if (this.currentSelected == null)
         {
            return;
         }

         item.Activate(this.currentSelected);

         this.Close();
         this.state.PressingUI = false;
      }

      private void PointerDown(UserMenuItem item)
      {
         state.PressingUI = true;
      }

      private void TowerReleased(GameObject tower)
      {
         this.CursorReleased();
      }

      /// <summary>
      /// Remembers the tower for the next release and closes any open menu, unless the press is on
      /// a menu button.
      /// </summary>
      private void TowerPressed(GameObject tower)
      {
         this.currentTower = tower;
         if (!state.PressingUI)
            this.Close();
      }

      /// <summary>
      /// Closes the menu for a background press, then clears PressingUI in either case.
      /// </summary>
      private void OtherPressed()
      {
         if (!state.PressingUI)
            this.Close();

         state.PressingUI = false;
      }

      /// <summary>
      /// Both tower and background releases arrive here. Only a drag that moved in both world and
      /// screen space, or a release that allows cancelling, skips the menu; moving in just one
      /// space still opens it for currentTower.
      /// </summary>
      private void CursorReleased()
      {

         if (this.towerInfo.AllowedToCancel)
            return;
            
         if (this.towerInfo.WorldSpaceMoved && this.towerInfo.ScreenSpaceMoved)
            return;

         this.OpenMenu(this.currentTower);
      }

      private void OnStateChanged(State newState)
      {
         // Entering Aiming closes the menu so that it does not stay up during a drag.
         if (newState == State.Aiming)
         {
            this.Close();
         }
      }

      /// <summary>
      /// Each item whose Select returns false gets an Activator request to make its root inactive.
      /// If no item applies, the menu is closed instead.
      /// </summary>
      private void OpenMenu(GameObject tower)
      {
         bool anyActive = false;
         foreach (var i in menuItems)
         {
            if (i.Select(tower))
               anyActive = true;
            else
               Activator.Request(this, i.Root, false);
         }

         if (anyActive)
         {
            var aimer = tower.GetComponent<Aimer>();
            if (aimer)
               aimer.HardShowArc();

            var inactive = tower.GetComponent<InactiveNotification>();
            if (inactive)
               inactive.OnMenuOpened();

            // Running tweens are stopped first, so a close fade still in progress cannot fight the
            // 0.25-second fade-in.
            this.menuGroup.DOKill();
            this.menuGroup.alpha = 0f;
            this.menuGroup.interactable = true;
            this.menuGroup.blocksRaycasts = true;
            this.menuGroup.DOFade(1, .25f);      

            this.starburst.transform.position = tower.transform.position;
            this.starburst.transform.localScale = Vector3.zero;
            this.starburst.transform.DOKill();
            this.starburst.transform.DOScale(Vector3.one * this.starburstScale, .25f);

            // The menu is placed at the tower's position plus popupOffset, and the Vector2
            // conversion sets z to 0.
            this.menuGroup.transform.position = (Vector3)((Vector2)tower.transform.position + popupOffset);

            // A non-null currentSelected marks the menu as open; PointerUp and Close rely on it.
            this.currentSelected = tower;
         }
         else
         {
            this.Close();
         }
      }

      /// <summary>
      /// Also works when no menu is open. It deselects every item, ends the Activator requests,
      /// fades the group out and shrinks the starburst over 0.25 seconds, and hides the arc of a
      /// selected tower that has an Aimer.
      /// </summary>
      private void Close()
      {
         foreach (var i in menuItems)
         {
            i.DeSelect(this.currentSelected);
            Activator.EndRequest(this, i.Root);
         }

         this.menuGroup.DOKill();
         this.menuGroup.DOFade(0, .25f);
         this.menuGroup.interactable = false;
         this.menuGroup.blocksRaycasts = false;

         this.starburst.transform.DOKill();
         this.starburst.transform.DOScale(Vector3.zero, .25f);

         if (this.currentSelected)
         {
            var aimer = currentSelected.GetComponent<Aimer>();
            if (aimer)
               aimer.HardHideArc();

            var inactive = currentSelected.GetComponent<InactiveNotification>();
            if (inactive)
               inactive.OnMenuClosed();
         }

         this.currentSelected = null;
      }

      private void UNetVersion()
      {
      }

      public override bool OnSerialize(NetworkWriter writer, bool forceAll)
      {
         bool wrote = false;
         bool baseWrote = base.OnSerialize(writer, forceAll);
         return wrote | baseWrote;
      }

      public override void OnDeserialize(NetworkReader reader, bool initialState)
      {
         base.OnDeserialize(reader, initialState);
      }
   }
}
