/*
 * Receives the EventSystem's enter, exit, down, up and click callbacks for this object and
 * forwards each one, with its event data, to the matching serialized PointerEvent. This lets
 * reactions be wired in the inspector, and an unassigned event is skipped.
 */
using Assets.Scripts.Battles.Players.PlayerInput;
using Assets.Scripts.UI.DragDrop;
using RalneVia;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Implementing these interfaces is what makes the EventSystem route pointer callbacks to this
/// component.
/// </summary>
public class PointerDelegate : DJBehaviour,
    IPointerDownHandler, IPointerUpHandler,
    IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField]
    private PointerEvent onPointerEnter;

    [SerializeField]
    private PointerEvent onPointerExit;

    [SerializeField]
    private PointerEvent onPointerDown;

    [SerializeField]
    private PointerEvent onPointerUp;

    [SerializeField]
    private PointerEvent onPointerClick;
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (onPointerEnter != null)
            onPointerEnter.Invoke(eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (onPointerExit != null)
            onPointerExit.Invoke(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (onPointerDown != null)
            onPointerDown.Invoke(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onPointerUp != null)
            onPointerUp.Invoke(eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onPointerClick != null)
            onPointerClick.Invoke(eventData);
    }
}
