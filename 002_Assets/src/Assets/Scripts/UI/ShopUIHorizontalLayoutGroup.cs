/*
 * Sizes its own RectTransform from another RectTransform's layout size. For each axis, the fit
 * mode picks the target's min or preferred size, adds that axis's padding, and drives the matching
 * sizeDelta component. The layout rebuild calls SetLayoutHorizontal and then SetLayoutVertical,
 * and only the horizontal pass clears the driven-property tracker. Enabling, a dimension change,
 * or a changed fit mode marks the layout for rebuild; disabling releases the driven properties.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI {
  /// <summary>
  /// Add a fit mode based on the fit of another layout group.
  /// Takes the fit of your target object and adds on the percentage of your layout group's width
  /// </summary>
  [AddComponentMenu("Layout/Sub Content Size Fitter", 141)]
  [RequireComponent(typeof(RectTransform))]
  [ExecuteInEditMode]
  public partial class SubContentSizeFitter : RalneVia.DJUIBehaviour, ILayoutSelfController {
    
    public enum FitMode {
      Unconstrained,
      MinSize,
      PreferredSize
    }

    [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
    [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;
    [SerializeField] private RectTransform target;
    [SerializeField] private Vector2 padding;

    [System.NonSerialized]
    private RectTransform m_Rect;
    /// <summary>
    /// The RectTransform is fetched lazily and cached. Because m_Rect is not serialized, it is
    /// looked up again after deserialization.
    /// </summary>
    private RectTransform rectTransform
    {
      get
      {
        if (m_Rect == null)
          m_Rect = GetComponent<RectTransform>();

        return m_Rect;
      }
    }

    private DrivenRectTransformTracker m_Tracker;

    protected SubContentSizeFitter()
    { }

    /// <summary>
    /// SetStruct returns true only when the value actually changed, so assigning the same mode does
    /// not trigger a rebuild.
    /// </summary>
    public FitMode horizontalFit { get { return m_HorizontalFit; } set { if (TMPro.SetPropertyUtility.SetStruct(ref m_HorizontalFit, value)) SetDirty(); } }
    public FitMode verticalFit { get { return m_VerticalFit; } set { if (TMPro.SetPropertyUtility.SetStruct(ref m_VerticalFit, value)) SetDirty(); } }

    protected override void OnEnable() {
      base.OnEnable();      
      SetDirty();
    }

    protected override void OnDisable() {
      m_Tracker.Clear();
      LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
      base.OnDisable();
    }

    protected override void OnRectTransformDimensionsChange()
    {
      SetDirty();
    }

    /// <summary>
    /// For example, PreferredSize on the horizontal axis, with a target preferred width of 200 and
    /// padding.x of 20, sets this rect's width to 220.
    /// </summary>
    private void HandleSelfFittingAlongAxis(int axis)
    {
      FitMode fitting = (axis == 0 ? horizontalFit : verticalFit);

      // Unconstrained drives no properties and leaves the size as authored.
      if (fitting == FitMode.Unconstrained)
      {
        m_Tracker.Add(this, rectTransform, DrivenTransformProperties.None);
        return;
      }
        else
      {
        m_Tracker.Add(this, rectTransform, (axis == 0 ? DrivenTransformProperties.SizeDeltaX : DrivenTransformProperties.SizeDeltaY));
      }

      //Get the extent of the incoming layout element
      if (fitting == FitMode.MinSize)
        rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, LayoutUtility.GetMinSize(target, axis) + padding[axis]);
      else
        rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, LayoutUtility.GetPreferredSize(target, axis) + padding[axis]);
    }

    public virtual void SetLayoutHorizontal()
    {
      // Clearing here, before the vertical pass, keeps the horizontal registration when the
      // vertical axis is added.
      m_Tracker.Clear();
      HandleSelfFittingAlongAxis(0);
    }

    public virtual void SetLayoutVertical()
    {
      HandleSelfFittingAlongAxis(1);
    }

    public void SetDirty()
    {    
      if (!IsActive())
        return;

      LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
    }
  }
}
