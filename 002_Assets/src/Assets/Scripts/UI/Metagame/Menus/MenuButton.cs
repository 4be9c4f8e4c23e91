/*
 * Navigation tab button whose icon eases each frame toward a target position and scale. SetActive
 * and SetInactive swap the background sprite, show or hide cardText, and set those targets.
 * OnPress adds and removes listeners directly on the wrapped Button's onClick.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.Menus
{
  public partial class MenuButton : DJBehaviour
  {
    [SerializeField] private LocalizedTextSetter label;
    [SerializeField] private Button button;
    [SerializeField] private Image icon;
    [SerializeField] private TMPro.TextMeshProUGUI cardText;

    [SerializeField] private Image backgroundImage;
    [SerializeField] private Sprite activeBackground;
    [SerializeField] private Sprite inactiveBackground;

    [SerializeField] private float selectedOffset;
    [SerializeField] private float selectedScale;
    [SerializeField] private float lerpSpeed;

    public ContentId Label
    {
      set => label.ContentId = value;
    }

    public Image Icon => icon;
    private Transform iconTf;
    /// <summary>
    /// Captured in Awake so that SetInactive can return the icon to its original scale.
    /// </summary>
    private Vector3 iconInitialLocalScale;
    private Vector3 targetPos;
    /// <summary>
    /// Both targets are zero vectors until SetActive or SetInactive runs, and Update would move the
    /// icon toward them; MenuLoader calls SetInactive on each button it creates.
    /// </summary>
    private Vector3 targetScale;

    public event UnityAction OnPress
    {
      add => button.onClick.AddListener(value);
      remove => button.onClick.RemoveListener(value);
    }

    protected override void Awake()
    {
      base.Awake();
      iconTf = icon.gameObject.GetComponent<RectTransform>();
      iconInitialLocalScale = icon.transform.localScale;
    }

    private void Update()
    {
      // Each lerp runs only while FastCompare reports a difference from the target.
      if (!iconTf.localPosition.FastCompare(targetPos))
      {
        iconTf.localPosition = Vector2.Lerp(iconTf.localPosition, targetPos, lerpSpeed * Time.deltaTime);
      }
      if (!iconTf.localScale.FastCompare(targetScale))
      {
        iconTf.localScale = Vector3.Lerp(iconTf.localScale, targetScale, lerpSpeed * Time.deltaTime);
      }
    }

    public void SetActive()
    {
      backgroundImage.sprite = activeBackground;
      cardText.enabled = true;
      // The target is the icon's current local position passed through SetY with selectedOffset;
      // the selected scale is uniform in x and y, with z fixed at 1.
      targetPos = iconTf.localPosition.SetY(selectedOffset);
      targetScale = new Vector3(selectedScale, selectedScale, 1);
    }

    public void SetInactive()
    {
      backgroundImage.sprite = inactiveBackground;
      cardText.enabled = false;
      targetPos = iconTf.localPosition.SetY(0);
      targetScale = iconInitialLocalScale;
    }
  }
}
