/*
 * Fills in a sibling XCarButtonInput if none is set, then disables itself on its first Update.
 */
using UnityEngine;

public class XInputDevice : MonoBehaviour
{
    public XCarButtonInput input;

    public KeyCode keycode;

    private void Start()
    {
        if (input == null) input = GetComponent<XCarButtonInput>();
    }

    void Update()
    {
        this.enabled = false;
    }
}
