/*
 * Races with the player car and checks how tilt, held buttons and the forced guide turn into the
 * car's input values. Frames are advanced by hand through EngineLoop, so eased values can be
 * traced step by step. Reaching a race goes through the garage, so each race starts from a fresh
 * profile like the garage tests.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InputTests : GameTest
{
    private const string Controls = "Race/UI/Controls/";

    /// <summary>
    /// Sets whether the forced guide runs and skips the login reward dialog, then races the first
    /// match from the garage.
    /// </summary>
    private void race(bool guide = false)
    {
        PlayerPrefs.SetInt("ForceGd", guide ? 1 : 0);
        PlayerPrefs.SetString(".loginDate", DateTime.Today.ToString());
        garage();
        run("tap Garage/UI/OperateMenu/Btn-Next", "tap Garage/Dialogs/SelectLevel/Btn-RaceNow");
    }

    private static XCar car()
    {
        return RaceScene.instance.playerCar;
    }

    [Fact]
    public void tiltSteersOneSideAtATimeCappedAndIgnoresSmallTilts()
    {
        race();
        // Tilt is doubled onto one side and capped at 1: 0.3 gives 0.6 right. -0.8 would give 1.6
        // and is capped at 1 left, with the right side cleared. 0.05 is small enough that both
        // sides read 0.
        run("tilt 0.3");
        Assert.Equal(0.6f, car().inputSteerR.inputValue, 4);
        Assert.Equal(0f, car().inputSteerL.inputValue);
        run("tilt -0.8");
        Assert.Equal(1f, car().inputSteerL.inputValue);
        Assert.Equal(0f, car().inputSteerR.inputValue);
        run("tilt 0.05");
        Assert.Equal(0f, car().inputSteerL.inputValue);
        Assert.Equal(0f, car().inputSteerR.inputValue);
    }

    [Fact]
    public void theGuideHoldsSteeringUntilItsDirectionStepWhichATiltEnds()
    {
        // While the guide holds, tilt does not steer. Only on the Direction step does a tilt steer
        // (0.5 doubled to 1) and end the guide.
        race(guide: true);
        Assert.True(GuideItem.forceGuiding);
        run("tilt 0.5");
        Assert.Equal(0f, car().inputSteerR.inputValue);
        Assert.True(shown("Race/UI/Guide"));

        GuideItem.curGuideType = GuideItem.GuideType.Direction;
        run("tilt 0.5");
        Assert.Equal(1f, car().inputSteerR.inputValue);
        Assert.False(GuideItem.forceGuiding);
        Assert.False(shown("Race/UI/Guide"));

        GuideItem.forceGuiding = true;
        // On the Drift step, tilt alone keeps the guide; with the brake held, the same tilt ends
        // it.
        GuideItem.curGuideType = GuideItem.GuideType.Drift;
        run("tilt -0.5");
        Assert.True(GuideItem.forceGuiding);
        run("down " + Controls + "Btn-Brake", "tilt -0.6");
        Assert.False(GuideItem.forceGuiding);
    }

    [Fact]
    public void aHeldButtonRampsToItsLimitForEitherSignAndEasesBack()
    {
        race();
        XCarInput brake = car().inputBrake;
        // The brake jumps straight to its limit of -1 on down and to 0 on up.
        host.run("down " + Controls + "Btn-Brake");
        Assert.True(brake.pressed);
        Assert.Equal(-1f, brake.inputValue);
        host.run("up " + Controls + "Btn-Brake");
        Assert.False(brake.pressed);
        Assert.Equal(0f, brake.inputValue);

        XCarInput nitro = Host.find(Controls + "Btn-Nitro").GetComponent<XCarInput>();
        int downs = 0, ups = 0;
        // The counters check that each press and release raises its event once.
        nitro.onPressDown += () => downs++;
        nitro.onPressUp += () => ups++;
        host.run("down " + Controls + "Btn-Nitro");
        Assert.Equal(1, downs);
        Assert.Equal(1f, nitro.inputValue);
        // The held nitro stays at 1 during the first frame. After release it eases back at 2 per
        // second: one 0.1 second frame gives 1 - 0.2 = 0.8, and a 1 second frame clamps it at 0.
        EngineLoop.runFrame(0.1f);
        Host.find(Controls + "Btn-Nitro").GetComponent<XCarButtonInput>().OnPointerUp(null);
        EngineLoop.runFrame(0.1f);
        Assert.Equal(1, ups);
        Assert.Equal(0.8f, nitro.inputValue, 4);
        EngineLoop.runFrame(1f);
        Assert.Equal(0f, nitro.inputValue);

        // With simulate off, release drops the value straight to 0 instead of easing.
        Host.find(Controls + "Btn-Nitro").GetComponent<XCarButtonInput>().simulate = false;
        run("down " + Controls + "Btn-Nitro");
        Assert.Equal(1f, nitro.inputValue);
        Host.find(Controls + "Btn-Nitro").GetComponent<XCarButtonInput>().OnPointerUp(null);
        Assert.Equal(0f, nitro.inputValue);
    }

    [Fact]
    public void inTheGuideAPressEndsTheStepButDriftNeedsBrakeAndSteerOnPc()
    {
        race(guide: true);
        // A non-interactable button ignores the press, so the brake stays released and the guide
        // keeps holding.
        Host.find(Controls + "Btn-Brake").GetComponent<Button>().interactable = false;
        run("down " + Controls + "Btn-Brake");
        Assert.False(car().inputBrake.pressed);
        Assert.True(GuideItem.forceGuiding);
        Host.find(Controls + "Btn-Brake").GetComponent<Button>().interactable = true;

        // On a plain guide step, any button press ends it.
        run("down " + Controls + "Btn-Nitro");
        Assert.False(GuideItem.forceGuiding);

        GuideItem.forceGuiding = true;
        GuideItem.curGuideType = GuideItem.GuideType.Drift;
        // On the Drift step, brake with steer held keeps the guide unless the control mode is PC.
        // After switching the mode, the brake must be released and pressed again.
        car().inputSteerL.pressed = true;
        run("down " + Controls + "Btn-Brake");
        Assert.True(GuideItem.forceGuiding);
        LocalDB.controlMode = LocalDB.ControlMode.PC;
        run("up " + Controls + "Btn-Brake", "down " + Controls + "Btn-Brake");
        Assert.False(GuideItem.forceGuiding);
    }

    [Fact]
    public void theInputDeviceFindsItsButtonAndTurnsItselfOff()
    {
        race();
        // The device on the brake button is linked to the player car's brake input and has
        // disabled itself.
        XInputDevice device = Host.find(Controls + "Btn-Brake").GetComponent<XInputDevice>();
        Assert.Same(car().inputBrake, device.input);
        Assert.False(device.enabled);
        Assert.IsAssignableFrom<XCarInput>(Host.find("Race/AICar").GetComponent<XAICarInput>());
    }

    [Fact]
    public void theGarageCarTurnsAboutItsCentreAxis()
    {
        // The garage car is offset -0.4 on z from its root, and its CarInGarage component is off.
        garage();
        Transform car = Host.find("Garage/SceneRoot/CarRoot").transform.GetChild(0);
        CarInGarage inGarage = car.GetComponent<CarInGarage>();
        Assert.Equal(-0.4f, car.localPosition.z, 4);
        Assert.False(inGarage.enabled);
    }

    [Fact]
    public void theLightBeamFacesTheCameraAndFadesWithItsAngle()
    {
        race();
        Transform cam = Camera.main.transform;
        cam.rotation = Quaternion.Euler(-52.5f, 0, 0);
        // A 0.1 second wait lets the beam turn. Its facing is compared with the camera direction
        // flattened to the ground plane.
        run("wait 0.1");
        CarLightRay ray = Host.find("Race/PlayerCar/LightRay").GetComponent<CarLightRay>();
        Vector3 toCamera = (cam.position - ray.transform.position);
        toCamera.y = 0;
        Assert.True(Vector3.Angle(ray.transform.forward, toCamera) < 0.1f);
        Assert.Equal(0.5f, ray.meshRenderer.material.color.a, 2);
    }

    [Fact]
    public void lightmapValuesAreLoadedInPlayAndSavedFromTheRenderer()
    {
        // In play, the stored lightmap index and scale offset are applied to the renderer and the
        // setting component is removed. A newly added one saves the renderer's current index.
        race();
        GameObject track = Host.find("Race/Track");
        Renderer renderer = track.GetComponent<Renderer>();
        Assert.Equal(2, renderer.lightmapIndex);
        Assert.Equal(0.5f, renderer.lightmapScaleOffset.w);
        Assert.Null(track.GetComponent<MeshLightmapSetting>());

        renderer.lightmapIndex = 4;
        MeshLightmapSetting setting = track.AddComponent<MeshLightmapSetting>();
        setting.SaveSettings();
        Assert.Equal(4, setting.lightmapIndex);
    }

    [Fact]
    public void theNodeHandleDrawsACubeOrItsNamedIcon()
    {
        race();
        XNodeHandle node = Host.find("Race/Track/Node1").GetComponent<XNodeHandle>();
        // Printed gizmo lines are read from the captured output. The node draws a red unit cube at
        // the origin by default.
        run("gizmos");
        Assert.Contains("gizmo: cube (0.0, 0.0, 0.0) size (1.0, 1.0, 1.0) RGBA(1.000, 0.000, 0.000, 1.000)", printed());

        // In icon mode with no icon name nothing is drawn; once a name is set, that icon is drawn.
        node.displayMode = XNodeHandle.Display.Icon;
        EngineLoop.drawGizmos();
        Assert.DoesNotContain("gizmo: icon", printed());
        node.iconName = "start.png";
        EngineLoop.drawGizmos();
        Assert.Contains("gizmo: icon start.png", printed());
    }

    [Fact]
    public void theSharedHelpersNameRacersRatePerformanceAndCheckInput()
    {
        start();
        string[] name = XGlobal.instance.generateRacerName().Split(' ');
        // The first word of a racer name appears as a quoted string in the name data file, and
        // each tip appears in the tips data file.
        Assert.Contains("\"" + name[0] + "\"", System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources/Data/NameDict.json")));
        Assert.Contains(XGlobal.instance.generateTips(), System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources/Data/Tips.json")));

        float basePerformance = XGlobal.instance.getCarBasePerformance(2);
        // The performance level counts how far the value is above the car's base: the base itself
        // gives 0, +1 gives 1, and a huge excess stops at 30.
        Assert.Equal(0, XGlobal.instance.getCarPerformanceLevel(2, basePerformance));
        Assert.Equal(1, XGlobal.instance.getCarPerformanceLevel(2, basePerformance + 1));
        Assert.Equal(30, XGlobal.instance.getCarPerformanceLevel(2, basePerformance + 100000));
        Assert.False(XGlobal.instance.isCarUpgradeFull(2));

        // Only non-empty strings made of letters and digits pass; an empty string and a space both
        // fail.
        Assert.True(XGlobal.IsNumAndEnCh("Ab12"));
        Assert.False(XGlobal.IsNumAndEnCh(""));
        Assert.False(XGlobal.IsNumAndEnCh("a b"));
        XGlobal.gc();
    }
}
