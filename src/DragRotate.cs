using UnityEngine;

/// <summary>
/// Turns the car stand slowly about its up axis, unless it was turned to a set angle.
/// </summary>
public class DragRotate : MonoBehaviour
{
    public bool manualRot;
    public Transform dragRegion;
    public float autoSpeed = 10f;

    void Update()
    {
        if (!manualRot)
        {
            transform.localRotation = Quaternion.AngleAxis(autoSpeed * Time.deltaTime, Vector3.up) * transform.localRotation;
        }
    }

    public void RotateToEulerAngle(float angleY)
    {
        manualRot = true;
        transform.localRotation = Quaternion.Euler(0, angleY, 0);
    }
}
