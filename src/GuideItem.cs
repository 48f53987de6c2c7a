using UnityEngine;

/// <summary>
/// A step of the first race's guide; while one is forced, the race waits for its action.
/// </summary>
public class GuideItem : MonoBehaviour
{
    public enum GuideType
    {
        Nitro,
        Direction,
        Drift,
    }

    public static bool forceGuiding;
    public static GuideType curGuideType;
}
