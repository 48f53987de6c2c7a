/*
 * Declares an input subclass that adds nothing beyond calling its base constructor.
 */
using UnityEngine;

public class XAICarInput : XCarInput
{
    public XAICarInput() :
        base()
	{
	}
}
