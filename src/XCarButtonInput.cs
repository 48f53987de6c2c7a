/*
 * Turns pointer presses into a ramped value on mainInput, which defaults to this component.
 * Pointer down and up set pressed and fire press events. Update then moves inputValue toward
 * maxValue, or back to zero, at deltaPerSecond and clamps at both ends. With simulate off, a press
 * sets the value straight to either end.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class XCarButtonInput : XCarInput, IPointerDownHandler, IPointerUpHandler {
    public XCarInput mainInput;
    public float deltaPerSecond = 2.0f;
    public bool simulate = true;    //simulate life presser

    public XCarButtonInput() :
        base()
	{
	}

    void Start()
    {
        // Without an assigned target, the ramp and events act on this component's own state.
        if (mainInput == null)
            mainInput = this;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (GuideItem.forceGuiding)
        {
            // While a guide is forced, presses on a non-interactable button are dropped, with no
            // events fired.
            if (!GetComponent<UnityEngine.UI.Button>().interactable)
                return;

            mainInput.pressed = true;
            if (GuideItem.curGuideType == GuideItem.GuideType.Drift)
            {
                // The drift guide hides only in PC mode with brake and a steer both held.
                if (LocalDB.controlMode == LocalDB.ControlMode.PC && RaceScene.instance.playerCar.inputBrake.pressed)
                {
                    if (RaceScene.instance.playerCar.inputSteerL.pressed || RaceScene.instance.playerCar.inputSteerR.pressed)
                    {
                        GameUI.instance.hideGuide();
                    }
                }
            }
            else
            {
                GameUI.instance.hideGuide();
            }
        }
        mainInput.pressed = true;
        if (!simulate)
            mainInput.inputValue = mainInput.maxValue;
        mainInput.FirePressDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        mainInput.pressed = false;

        if (!simulate)
            mainInput.inputValue = 0;
        mainInput.FirePressUp();
    }

    void Update()
    {
        if (mainInput.pressed)
        {
            // Example: with deltaPerSecond 2, maxValue 1 and 60 fps, each frame adds about 0.033,
            // reaching 1 in half a second.
            mainInput.inputValue += Mathf.Sign(mainInput.maxValue) * deltaPerSecond * Time.deltaTime;
            if ((mainInput.maxValue > 0 && mainInput.inputValue > mainInput.maxValue) || (mainInput.maxValue < 0 && mainInput.inputValue < mainInput.maxValue))
                mainInput.inputValue = mainInput.maxValue;
        }
        else
        {
            // Decays by the same step, clamped so it never crosses zero.
            mainInput.inputValue -= Mathf.Sign(mainInput.maxValue) * deltaPerSecond * Time.deltaTime;
            if ((mainInput.maxValue > 0 && mainInput.inputValue < 0) || (mainInput.maxValue < 0 && mainInput.inputValue > 0))
                mainInput.inputValue = 0;
        }
    }
}
