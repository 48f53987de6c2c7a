/*
 * Draws an editor gizmo at the object's position: a red unit cube in Cube mode, or the named icon
 * in Icon mode when iconName is set.
 */
using UnityEngine;

public class XNodeHandle : MonoBehaviour
{
    public enum Display
    {
        Cube = 0,
        Icon = 1,
    }

    public Display displayMode;

    public string iconName;

    private void OnDrawGizmos()
    {
        if(displayMode == Display.Cube)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawCube(transform.position, Vector3.one);
        }
        else if(displayMode == Display.Icon && !string.IsNullOrEmpty(iconName))
        {
            Gizmos.DrawIcon(transform.position, iconName, false);
        }
    }
}
