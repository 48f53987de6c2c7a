/*
 * Each frame, turns a light-beam mesh about its own up axis to face the main camera. It also fades
 * the beam by how steeply the camera looks along that axis.
 */
using UnityEngine;

public class CarLightRay : MonoBehaviour
{
    public MeshRenderer meshRenderer;
    public AnimationCurve curve;

    private Camera mainCam;
    public float maxAngle = 75;

        // Use this for initialization
    void Start ()
	{
        mainCam = Camera.main;

    }

	// Update is called once per frame
	void Update () 
    {
        Vector3 lookOri = mainCam.transform.position - transform.position;
        Vector3 localDir = transform.InverseTransformDirection(lookOri);
        // Zeroing local y keeps only the horizontal part of the direction, so the beam spins about
        // its up axis rather than tilting.
        localDir.y = 0;
        lookOri = transform.TransformDirection(localDir);
        transform.rotation = Quaternion.FromToRotation(transform.forward, lookOri) * transform.rotation;
        
    }

    void FixedUpdate()
    {
        float angle = Vector3.Angle(transform.up, mainCam.transform.forward);
        // The angle is scaled by maxAngle before the curve lookup, so 37.5 degrees with maxAngle
        // 75 reads the curve at 0.5.
        float alpha = curve.Evaluate(angle / maxAngle);
        Color c = meshRenderer.material.color;
        c.a = alpha;
        meshRenderer.material.color = c;
    }
}
