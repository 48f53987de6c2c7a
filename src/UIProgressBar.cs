using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws Value out of MaxValue as the fill of an image.
/// </summary>
public class UIProgressBar : MonoBehaviour
{
    public Image fill;

    private float maxValue = 1f;
    private float value;

    public float MaxValue
    {
        get { return maxValue; }
        set { maxValue = value; updateFill(); }
    }

    public float Value
    {
        get { return value; }
        set { this.value = value; updateFill(); }
    }

    private void updateFill()
    {
        fill.fillAmount = Mathf.Clamp01(value / maxValue);
    }
}
