using UnityEngine;

/// <summary>
/// Prefabs that the scripts build at run time, set in the scene.
/// </summary>
public class XGamePrefabs : MonoBehaviour
{
    public static XGamePrefabs instance;

    public GameObject uiPaintListItem;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }
}
