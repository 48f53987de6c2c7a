using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a short tip on top of every screen for a while: a message, a car that was got, or the
/// request to rate the game.
/// </summary>
public class TipManager : MonoBehaviour
{
    public enum TipMode
    {
        Normal,
        GetCar,
        RatePush,
    }

    public static TipManager instance;

    public GameObject normalTip;
    public Text normalTipTxt;
    public GameObject getCarTip;
    public Text getCarTipTxt;
    public GameObject ratePushTip;
    public float showTime = 2f;

    private GameObject curTip;
    private float remainTime;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    /// <summary>
    /// Normal takes the message, GetCar the car index; a new tip replaces the one shown.
    /// </summary>
    public static void showTip(TipMode mode, object data = null)
    {
        if (instance == null)
        {
            return;
        }
        if (instance.curTip != null)
        {
            instance.curTip.SetActive(false);
        }

        switch (mode)
        {
            case TipMode.Normal:
                instance.normalTipTxt.text = (string)data;
                instance.curTip = instance.normalTip;
                break;

            case TipMode.GetCar:
                instance.getCarTipTxt.text = XGameConfigs.instance.cars[(int)data].name;
                instance.curTip = instance.getCarTip;
                break;

            case TipMode.RatePush:
                instance.curTip = instance.ratePushTip;
                break;
        }
        instance.curTip.SetActive(true);
        instance.remainTime = instance.showTime;
    }

    void Update()
    {
        if (curTip != null)
        {
            remainTime -= Time.deltaTime;
            if (remainTime <= 0)
            {
                curTip.SetActive(false);
                curTip = null;
            }
        }
    }
}
