/*
 * Singleton that builds the metagame's tab menus and their navigation buttons from menuPrefabs at
 * Start. It switches tabs by sliding the outgoing menu off one side and bringing the incoming one
 * in from the other, with the direction set by each menu's list order. Menus are keyed by their
 * prefab, so ShowMenu must be given one of the listed prefabs. The roster and battle buttons also
 * get tutorial listeners that advance on press, and the UICoordinator's top-bar event tweens the
 * navigation bar in and out.
 */
using System;
using System.Collections.Generic;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.Scripts.Battles;
using Assets.Scripts.Tutorial.MetaGameTutorial;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Utilities.Extensions;
using Assets.Scripts.Utilities.Properties;
using DG.Tweening;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using MemberInfo = System.Reflection.MemberInfo;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.Menus
{
  public partial class MenuLoader : DJBehaviour, Singleton
  {
    [SerializeField] private Transform menuParent;
    [SerializeField] private Transform buttonParent;
    [SerializeField] private RectTransform navBarParent;
    [SerializeField] private GraphicRaycaster navBarRaycaster;
    [SerializeField] private float slideSpeed;
    [SerializeField] private MetaGameTutorialId rosterButtonId;
    [SerializeField] private MetaGameTutorialId battleButtonId;
    [SerializeField] private Reorderable_GameObject menuPrefabs;
    [SerializeField] private GameObject buttonPrefab;
    [SerializeField] private GameObject initialMenu;
    [SerializeField] private GameObject rosterCanvasObject;
    [SerializeField] private GameObject battleCanvasObject;
    [SerializeField] private GameObject rosterScreenTutorialListener;
    [SerializeField] private GameObject battleScreenTutorialListener;

    public Action OnChangeTab;

    /// <summary>
    /// List position of each menu, used only to choose the slide direction.
    /// </summary>
    private Dictionary<Menu, int> orderMap = new Dictionary<Menu, int>();
    private Dictionary<GameObject, Menu> menus;
    /// <summary>
    /// Holds its default value until the first ShowMenu, so Value is null and no outgoing animation
    /// runs.
    /// </summary>
    private KeyValuePair<GameObject, Menu> currentMenu;

    public KeyValuePair<GameObject, Menu> CurrentMenu => currentMenu;

    protected override void Awake()
    {
      base.Awake();
      Singletons.Register(this);
      // Unsubscribed again in OnDestroy unless the app is closing.
      Singletons.Depend<UICoordinator>(coordinator =>
        coordinator.OnTopBarActiveChanged += SetNavbarShowing);
    }

    void Start()
    {
      menus = new Dictionary<GameObject, Menu>();
      int i = 0;
      foreach (var menuPrefab in menuPrefabs.List)
      {
        var menu = Instantiate(menuPrefab, menuParent);
        var canvas = menu.GetComponent<Canvas>();
        if (canvas != null)
        {
          canvas.worldCamera = Camera.main;
        }

        // The Menu component may sit on a child of the instantiated prefab rather than on its
        // root.
        Menu menuComponent = menu.GetComponentInChildren<Menu>();
        MenuButton button = Instantiate(buttonPrefab, buttonParent).GetComponent<MenuButton>();
        menuComponent.MenuButton = button;
        Assert(menuComponent != null, $"{menuPrefab} doesn't have a {typeof(Menu).Name} component!");
        button.Label = menuComponent.Label;
        button.Icon.sprite = menuComponent.Icon;
        button.Icon.SetNativeSize();
        
        // Local copy of the prefab for the press lambda, matching the dictionary key used below.
        GameObject prefab = menuPrefab;
        button.OnPress += () => ShowMenu(prefab);
        if (prefab == rosterCanvasObject)
        {
          // The listener is parented to the button and zeroed locally so that it sits on the
          // button; pressing the roster button then also advances the tutorial.
          GameObject rosterTutorialListener = Instantiate(rosterScreenTutorialListener, Vector3.zero, Quaternion.identity, button.gameObject.transform);
          rosterTutorialListener.transform.localPosition = Vector3.zero;
          MetaGameTutorialStateListener metaListener = rosterTutorialListener.GetComponent<MetaGameTutorialStateListener>();

          button.OnPress += () => metaListener.AdvanceTutorial();
        }

        if (prefab == battleCanvasObject)
        {
          GameObject battleTutorialListener = Instantiate(battleScreenTutorialListener, Vector3.zero, Quaternion.identity, button.gameObject.transform);
          battleTutorialListener.transform.localPosition = Vector3.zero;
          MetaGameTutorialStateListener metaListener = battleTutorialListener.GetComponent<MetaGameTutorialStateListener>();

          button.OnPress += () => metaListener.AdvanceTutorial();
        }

        
        // Every menu starts hidden with an inactive button, and ShowMenu(initialMenu) then
        // activates the first one.
        button.SetInactive();
        menus[menuPrefab] = menuComponent;
        orderMap[menuComponent] = i;
        menuComponent.gameObject.SetActive(false);
        i++;
      }

      ShowMenu(initialMenu);
    }

    public void ShowMenu(GameObject prefab)
    {
      var animateFrom = 0f;
      var animateTo = 1f;

      if (currentMenu.Value != null)
      {
        var menu = menus[prefab];
        var new_pos = orderMap[menu];
        var old_pos = orderMap[currentMenu.Value];

        // Pressing the current tab returns early, with no slide and no OnChangeTab.
        if (old_pos == new_pos)
          return;

        float start, end;
        // Moving to a later tab sends the old menu out to the left (anchors -1..0) and brings the
        // new one in from the right (1..2); going back mirrors this. Going from tab 0 to tab 2
        // takes this first branch.
        if (old_pos < new_pos)
        {
          start = -1;
          end = 0;
          animateFrom = 1;
          animateTo = 2;
        }
        else
        {
          start = 1;
          end = 2;
          animateFrom = -1;
          animateTo = 0;
        }

        var curMenu = currentMenu.Value.GetComponent<RectTransform>();

        if (curMenu != null)
        {
          // Passing true makes the old menu deactivate itself when its slide ends.
          currentMenu.Value.Slide(true, start, end, slideSpeed);
        }

        currentMenu.Value.AnimationButtons(true);
        
        if (currentMenu.Value.gameObject.GetComponent<ShowPopupWrapper>() != null)
          currentMenu.Value.gameObject.GetComponent<ShowPopupWrapper>().HidePopup();
      }

      // The dictionary lookup throws KeyNotFoundException if prefab is not one of menuPrefabs.
      currentMenu = new KeyValuePair<GameObject, Menu>(prefab, menus[prefab]);

      OnChangeTab.Fire();
      
      currentMenu.Value.gameObject.SetActive(true);
      var tmpCurMenu = currentMenu.Value.GetComponent<RectTransform>();
      if (tmpCurMenu != null)
      {
        // The new menu is placed at its start anchors before Slide runs; on the first call these
        // are 0..1, so it appears in place without moving.
        tmpCurMenu.anchorMin = tmpCurMenu.anchorMin.SetX(animateFrom);
        tmpCurMenu.anchorMax = tmpCurMenu.anchorMax.SetX(animateTo);
        currentMenu.Value.Slide(false, 0, 1, slideSpeed);
      }

      currentMenu.Value.AnimationButtons(false);
      
      if (currentMenu.Value.gameObject.GetComponent<ShowPopupWrapper>() != null)
        currentMenu.Value.gameObject.GetComponent<ShowPopupWrapper>().ShowPopup();
    }

    private void OnDestroy()
    {
      if (!App.Closing)
      {
        Singletons.Remove<MenuLoader>();
      
        Singletons.Depend<UICoordinator>(coordinator =>
          coordinator.OnTopBarActiveChanged -= SetNavbarShowing);
      }
    }

    private void SetNavbarShowing(bool showing, float delay = 0f)
    {
      if (showing)
      {
        // Raycasts are re-enabled only when the show tween completes, so the bar cannot be pressed
        // mid-slide; hiding disables them before its tween starts.
        navBarParent.DOAnchorPosY(-167, 0.25f).SetEase(Ease.OutBack).SetDelay(delay)
          .OnComplete(() =>
          {
            navBarRaycaster.enabled = true;
          });
      }
      else
      {
        navBarRaycaster.enabled = false;
        navBarParent.DOAnchorPosY(280, 0.25f).SetEase(Ease.InBack).SetDelay(delay);
      }
    }
  }
}
