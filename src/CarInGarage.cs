/*
 * On start, moves the car back by its centre axis's local offset so that axis sits where the car's
 * origin was, then disables itself.
 */
using UnityEngine;

public class CarInGarage : MonoBehaviour
{
    public MeshRenderer bodyRenderer;
    public MeshRenderer frontLightGlass;
    public Transform centerAxis;

    public LensFlare frontLightL;
    public LensFlare frontLightR;
    public LensFlare tailLightL;
    public LensFlare tailLightR;

	void Start () {
        transform.localPosition -= centerAxis.localPosition;
        enabled = false;
    }
}
