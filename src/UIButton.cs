using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A button that carries a value and hands itself to its click handlers.
/// </summary>
public class UIButton : MonoBehaviour, IPointerClickHandler
{
    public XGlobal.XVariant bindData = new XGlobal.XVariant();

    public event Action<UIButton> onClick;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
            onClick(this);
    }
}
