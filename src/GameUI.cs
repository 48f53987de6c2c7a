using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The race screen: time, the counters of the race's feats and wear, and the guide.
/// </summary>
public class GameUI : MonoBehaviour
{
    public static GameUI instance;

    public Text totalTime;
    public GameObject guide;

    public float totalFlyTime;
    public int perfectDrift;
    public int perfectNitroCount;
    public int cityBreakCount;
    public int safeDriveCount;
    public int brushPastCount;
    public float totalDriftDis;
    public int reduceMaintainNum;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Ends the current guide step.
    /// </summary>
    public void hideGuide()
    {
        GuideItem.forceGuiding = false;
        guide.SetActive(false);
    }
}
