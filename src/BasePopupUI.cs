using System;

/// <summary>
/// A popup dialog; an event set with setHideEvent runs once, at its next hide.
/// </summary>
public class BasePopupUI : BaseUI
{
    private Action hideEvent;

    public void setHideEvent(Action action)
    {
        hideEvent = action;
    }

    public override void HideAnimationEnd()
    {
        base.HideAnimationEnd();
        Action action = hideEvent;
        hideEvent = null;
        if (action != null)
            action();
    }
}
