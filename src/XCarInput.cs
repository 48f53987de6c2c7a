using System;
using UnityEngine;

/// <summary>
/// One input of a car (throttle, brake or a steering side) as a value up to maxValue.
/// </summary>
public class XCarInput : MonoBehaviour
{
    public float inputValue;
    public float maxValue = 1f;
    public bool pressed;

    public event Action onPressDown;
    public event Action onPressUp;

    public void FirePressDown()
    {
        if (onPressDown != null)
            onPressDown();
    }

    public void FirePressUp()
    {
        if (onPressUp != null)
            onPressUp();
    }
}
