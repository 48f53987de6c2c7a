using UnityEngine;

/// <summary>
/// A racing car's inputs and its result: run time and place.
/// </summary>
public class XCar : MonoBehaviour
{
    public float totalRunTime;
    public int rankIdx;
    public XCarInput inputBrake;
    public XCarInput inputSteerL;
    public XCarInput inputSteerR;
}
