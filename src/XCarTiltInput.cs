/*
 * Each frame, turns the device's sideways tilt (Input.acceleration.x) into steering values on two
 * XCarInput objects, driving one side and setting the other to 0. While forced guiding is active,
 * steering stays off until the Direction guide step is reached. Tilting then closes the Direction
 * guide, or closes the Drift guide if the player car's brake is pressed.
 */
using UnityEngine;

public class XCarTiltInput : XCarInput
{
    public XCarInput leftInput;
    public XCarInput rightInput;

    private bool leftDown;
    private bool rightDown;

    public float deltaPerSecond = 2;

    public bool simulate = true;

    void Update()
    {
        // The guide path repeats the normal mapping further down and adds the guide checks.
        if (GuideItem.forceGuiding)
        {
            // Guide types ordered before Direction keep both sides at 0, whatever the tilt.
            if (GuideItem.curGuideType < GuideItem.GuideType.Direction)
            {
                leftInput.inputValue = 0;
                rightInput.inputValue = 0;
            }
            else
            {
                // Dead zone: a tilt of 0.05 or less either way sets both sides to 0.
                if (Input.acceleration.x > 0.05f)
                {
                    rightInput.inputValue = Input.acceleration.x * deltaPerSecond;
                    if (rightInput.inputValue > rightInput.maxValue)
                        rightInput.inputValue = rightInput.maxValue;
                    leftInput.inputValue = 0;

                    if (GuideItem.curGuideType == GuideItem.GuideType.Direction)
                    {
                        GameUI.instance.hideGuide();
                    }
                    else if (GuideItem.curGuideType == GuideItem.GuideType.Drift && RaceScene.instance.playerCar.inputBrake.pressed)
                    {
                        GameUI.instance.hideGuide();
                    }
                }
                else if (Input.acceleration.x < -0.05f)
                {
                    leftInput.inputValue = -Input.acceleration.x * deltaPerSecond;
                    if (leftInput.inputValue > leftInput.maxValue)
                        leftInput.inputValue = leftInput.maxValue;
                    rightInput.inputValue = 0;

                    if (GuideItem.curGuideType == GuideItem.GuideType.Direction)
                    {
                        GameUI.instance.hideGuide();
                    }
                    else if (GuideItem.curGuideType == GuideItem.GuideType.Drift && RaceScene.instance.playerCar.inputBrake.pressed)
                    {
                        GameUI.instance.hideGuide();
                    }
                }
                else
                {
                    leftInput.inputValue = 0;
                    rightInput.inputValue = 0;
                }
            }
        }
        else
        {
            // Tilt is scaled by deltaPerSecond and capped at that side's maxValue; it is not
            // multiplied by frame time. Example: x = 0.3 with the default 2 gives 0.6 on
            // rightInput, or maxValue if that is smaller.
            if (Input.acceleration.x > 0.05f)
            {
                rightInput.inputValue = Input.acceleration.x * deltaPerSecond;
                if (rightInput.inputValue > rightInput.maxValue)
                    rightInput.inputValue = rightInput.maxValue;
                leftInput.inputValue = 0;
            }
            else if (Input.acceleration.x < -0.05f)
            {
                leftInput.inputValue = -Input.acceleration.x * deltaPerSecond;
                if (leftInput.inputValue > leftInput.maxValue)
                    leftInput.inputValue = leftInput.maxValue;
                rightInput.inputValue = 0;
            }
            else
            {
                leftInput.inputValue = 0;
                rightInput.inputValue = 0;
            }
        }
        
    }
}
