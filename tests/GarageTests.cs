/*
 * Drives the garage the way a player does, through text commands sent to the host such as tapping
 * a path in the scene. Each check then reads the shown labels, whether objects are active, and the
 * stored profile in LocalDB. Each test begins from a fresh program and its own prefs file, so any
 * PlayerPrefs value set before start or garage becomes the stored profile the game loads. The
 * order matters: prefs are written first, then the game starts, then the taps run.
 */
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

public class GarageTests : GameTest
{
    private const string Menu = "Garage/UI/OperateMenu/";
    private const string Upgrade = "Garage/UI/OperateUpgrade/UpgradeList/";

    /// <summary>
    /// Stores today's date as the last login, so the daily login reward dialog does not open by
    /// itself at start and cover the garage. The date is written with the current culture's
    /// ToString format.
    /// </summary>
    private static void noLoginReward()
    {
        PlayerPrefs.SetString(".loginDate", DateTime.Today.ToString());
    }

    [Fact]
    public void theStartLoadsTheProfilePicksTheDaysTasksAndKeepsThemForTheDay()
    {
        start(gold: 1234);

        int[] tasks = XGlobal.instance.taskIdxes;
        // The first two daily task slots are always tasks 0 and 1. The four slots must hold four
        // different indexes, which the set count checks.
        Assert.Equal(0, tasks[0]);
        Assert.Equal(1, tasks[1]);
        Assert.Equal(4, new System.Collections.Generic.HashSet<int>(tasks).Count);
        // The picked tasks are saved as a comma-joined string, so they can be read back after a
        // restart.
        Assert.Equal(string.Join(",", tasks), PlayerPrefs.GetString("DayTskIdx"));
        Assert.Equal("1234", text("Garage/TOP/BG/Gold"));
        Assert.Contains(" ", XGlobal.instance.generateRacerName());
        Assert.NotEmpty(XGlobal.instance.generateTips());
        Assert.True(shown("Garage/Dialogs/MainMenu"));

        // A restart on the same day must reload the saved tasks rather than pick new ones.
        restart();
        Assert.Equal(tasks, XGlobal.instance.taskIdxes);
    }

    [Fact]
    public void browsingWrapsAtBothEndsAndShowsTheCarsStatsAndPrice()
    {
        garage();
        // Left from the first car wraps to the last of 17. The index label is one-based.
        run("tap Garage/UI/Btn-Left");
        Assert.Equal("17/17", text("Garage/UI/CarTitle/Index"));
        Assert.Equal("Apex One", text("Garage/UI/CarTitle/Name"));
        Assert.True(shown(Menu + "CarLocked"));
        Assert.False(shown(Menu + "MenuList"));

        // From car 17, one Right wraps to car 1 and a second Right reaches car 2 (index 1), whose
        // price is 5000 gold.
        run("tap Garage/UI/Btn-Right", "tap Garage/UI/Btn-Right");
        Assert.Equal("2/17", text("Garage/UI/CarTitle/Index"));
        Assert.Equal("5000", text(Menu + "CarLocked/Text"));
        Assert.True(shown(Menu + "CarLocked/Icon-Gold"));
        Assert.False(shown(Menu + "CarLocked/Icon-Diamond"));
        XGameConfigs.Car car = XGameConfigs.instance.cars[1];
        // The top speed bar fill is the car's top speed divided by the largest top speed, compared
        // to 3 decimal places.
        Assert.Equal(car.topSpeed / XGameConfigs.instance.maxTopSpeed, Host.find("Garage/UI/CarArgument/TopSpeed/Fill").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
        Assert.Equal(XGlobal.instance.getCarBasePerformance(1).ToString("f1"), text("Garage/UI/CarArgument/BG-CarValue/Lab-Value"));
    }

    [Fact]
    public void aVipLevelLowersTheShownCarPrice()
    {
        PlayerPrefs.SetInt("VipLv", 1);
        garage();
        run("tap Garage/UI/Btn-Right");
        // The shown price is 5000 times (1 + carBuyOff) for VIP level 1, truncated to an int.
        Assert.Equal(((int)(5000 * (1 + XGlobal.instance.vipSet[1].carBuyOff))).ToString(), text(Menu + "CarLocked/Text"));
    }

    [Fact]
    public void buyingACarTakesItsPriceAndUnlocksIt()
    {
        // Car index 1 costs 5000, so 6000 gold leaves 1000 after the purchase.
        garage(gold: 6000);
        run("tap Garage/UI/Btn-Right", "tap " + Menu + "CarLocked/Btn-Buy");

        Assert.True(LocalDB.isCarUnlocked(1));
        Assert.Equal(1000f, LocalDB.gold);
        Assert.Equal("1000", text("Garage/TOP/BG/Gold"));
        Assert.True(shown(Menu + "MenuList"));
        Assert.Equal("Comet R", text("Global/Tips/GetCar/Name"));
        // The TotalCar achievement counts owned cars: the starting car plus the one just bought
        // makes 2.
        Assert.Equal(2, LocalDB.getMissionProgress(XGameConfigs.MissionType.TotalCar, MissionDlg.ContentType.Achieve, 0));
    }

    [Fact]
    public void tooLittleGoldOpensTheDiamondShopAndOtherPriceTypesDoNotSell()
    {
        noLoginReward();
        // 4999 is one gold short of the 5000 price, so the buy button opens the diamond shop and
        // nothing is spent.
        garage(gold: 4999);
        run("tap Garage/UI/Btn-Right", "tap " + Menu + "CarLocked/Btn-Buy");
        Assert.False(LocalDB.isCarUnlocked(1));
        Assert.Equal(4999f, LocalDB.gold);
        Assert.True(shown("Garage/Dialogs/Shop/DiamondContent"));

        run("tap Garage/Dialogs/Shop/Btn-Close");
        // Seven more Rights from index 1 reach index 8. Its buy button opens the login reward
        // instead of buying, and it shows no price text.
        for (int i = 0; i < 7; i++)
            run("tap Garage/UI/Btn-Right");
        Assert.Equal("Eclipse", text("Garage/UI/CarTitle/Name"));
        run("tap " + Menu + "CarLocked/Btn-Buy");
        Assert.True(shown("Garage/Dialogs/LoginReward"));
        Assert.False(shown(Menu + "CarLocked/Text"));

        // One more Right reaches index 9, whose buy does nothing: no unlock and no dialog.
        run("tap Garage/Dialogs/LoginReward/Btn-Close", "tap Garage/UI/Btn-Right", "tap " + Menu + "CarLocked/Btn-Buy");
        Assert.Equal("Tempest", text("Garage/UI/CarTitle/Name"));
        Assert.False(LocalDB.isCarUnlocked(9));
        Assert.False(shown("Garage/Dialogs/Shop"));
        Assert.False(shown("Garage/Dialogs/LoginReward"));
    }

    [Fact]
    public void paintingCostsTwoDiamondsAndSavesTheColour()
    {
        // Painting a locked colour costs 2 diamonds, so 10 leaves 8.
        garage(diamond: 10);
        run("tap " + Menu + "MenuList/Btn-Paint");
        Transform colors = Host.find("Garage/UI/OperateColor/Colors").transform;
        Assert.Equal(XGlobal.instance.carColors.Length, colors.childCount);
        // Colour 0 is owned from the start and colour 1 is locked.
        Assert.False(colors.GetChild(0).Find("Icon-Lock").gameObject.activeSelf);
        Assert.True(colors.GetChild(1).Find("Icon-Lock").gameObject.activeSelf);

        // A "#n" suffix picks the n-th item of that name, starting at 1. This is why #2 stands for
        // colour 1 once the paint is saved.
        run("tap Garage/UI/OperateColor/Colors/PaintItem(Clone)#1");
        Assert.Equal("0", text("Garage/UI/OperateColor/Icon/Price"));
        run("tap Garage/UI/OperateColor/Colors/PaintItem(Clone)#2");
        Assert.Equal("2", text("Garage/UI/OperateColor/Icon/Price"));

        run("tap Garage/UI/OperateColor/Btn-Painting");
        Assert.Equal(8f, LocalDB.diamond);
        Assert.Equal(1, LocalDB.getCarCurColor(0));
        Assert.True(LocalDB.isColorUnlocked(0, 1));
        Assert.Equal(XGlobal.instance.carColors[1], XUser.instance.GetCarData(0).color);
        Assert.Equal(1, LocalDB.getMissionProgress(XGameConfigs.MissionType.PaintCar, MissionDlg.ContentType.Achieve, 1));
    }

    [Fact]
    public void aVipThatPaintsForFreeKeepsItsDiamondsAndTooFewOpenTheShop()
    {
        // At VIP level 1 a locked colour shows a price of 0, and painting leaves the single
        // diamond untouched.
        PlayerPrefs.SetInt("VipLv", 1);
        garage(diamond: 1);
        run("tap " + Menu + "MenuList/Btn-Paint");
        run("tap Garage/UI/OperateColor/Colors/PaintItem(Clone)#3");
        Assert.Equal("0", text("Garage/UI/OperateColor/Icon/Price"));
        run("tap Garage/UI/OperateColor/Btn-Painting");
        Assert.Equal(1f, LocalDB.diamond);
        Assert.Equal(2, LocalDB.getCarCurColor(0));

        // With the VIP level lowered, colour 3 costs 2 diamonds again. One diamond is too few, so
        // the colour stays 2 and the shop opens.
        LocalDB.updateVipLevel(-1);
        run("tap Garage/UI/OperateColor/Colors/PaintItem(Clone)#4", "tap Garage/UI/OperateColor/Btn-Painting");
        Assert.Equal(2, LocalDB.getCarCurColor(0));
        Assert.True(shown("Garage/Dialogs/Shop"));
    }

    [Fact]
    public void upgradingRaisesOneStatOrAllUntilMax()
    {
        garage(gold: 30000);
        run("tap " + Menu + "MenuList/Btn-Upgrade");
        // Top speed level 0 shows a price of 1000 and a current value of 180.
        Assert.Equal("1000", text(Upgrade + "Btn-TopSpeed/Icon-Gold/Lab-Price"));
        Assert.Equal("180", text(Upgrade + "Btn-TopSpeed/Max/Lab-Before"));

        // One upgrade spends 1000 (30000 to 29000). The level label is one-based, so stored level
        // 1 shows "2".
        run("tap " + Upgrade + "Btn-TopSpeed");
        Assert.Equal(1, LocalDB.getCarTopSpeedLevel(0));
        Assert.Equal(29000f, LocalDB.gold);
        Assert.Equal("2", text(Upgrade + "Btn-TopSpeed/Lab-Level"));
        Assert.Equal("192", text(Upgrade + "Btn-TopSpeed/Lab- After"));
        Assert.Equal(186f, XUser.instance.GetCarData(0).TopSpeed);

        // Upgrading all the remaining levels costs 8000 more (29000 to 21000), marks the car as
        // full and then hides the button.
        run("tap Garage/UI/OperateUpgrade/Btn-FullUpgrade");
        Assert.Equal(21000f, LocalDB.gold);
        Assert.Equal("Max", text(Upgrade + "Btn-Handle/Lab- After"));
        Assert.False(shown("Garage/UI/OperateUpgrade/Btn-FullUpgrade"));
        Assert.True(LocalDB.isCarFullLv(0));
        Assert.True(XGlobal.instance.isCarUpgradeFull(0));
        Assert.Equal(1, LocalDB.getMissionProgress(XGameConfigs.MissionType.FullLevelCar, MissionDlg.ContentType.Achieve, 3));

        // Tapping a maxed stat spends nothing, and the level stays at its cap of 5.
        run("tap " + Upgrade + "Btn-Acc");
        Assert.Equal(21000f, LocalDB.gold);
        Assert.Equal(5, LocalDB.getCarAccLevel(0));
    }

    [Fact]
    public void racingPicksTheCarTheMatchNeedsAndLoadsItsLevel()
    {
        // ForceGd 0 skips the forced guide and CarUnlk3 makes car 3 owned, so three Rights can
        // select it.
        PlayerPrefs.SetInt("ForceGd", 0);
        PlayerPrefs.SetInt("CarUnlk3", 1);
        noLoginReward();
        garage();
        run("tap Garage/UI/Btn-Right", "tap Garage/UI/Btn-Right", "tap Garage/UI/Btn-Right");
        Assert.Equal(3, LocalDB.curCarIdx);

        run("tap " + Menu + "Btn-Next");
        Assert.Equal("1-1 Classic", text("Garage/Dialogs/SelectLevel/Info"));
        // Tapping Match2 leaves the selection on 1-1.
        run("tap Garage/Dialogs/SelectLevel/Matches/Match2");
        Assert.Equal("1-1 Classic", text("Garage/Dialogs/SelectLevel/Info"));
        run("tap Garage/Dialogs/SelectLevel/Btn-RaceNow");

        // Racing match 1-1 switches the current car to 0 and loads its level, even though car 3
        // was selected.
        Assert.Equal("LV1_01_City", Application.loadedLevelName);
        Assert.Equal(0, LocalDB.curCarIdx);
        Assert.Same(XGameConfigs.instance.matchLevels[0].matches[0], XGlobal.instance.curCfgMatch);
        Assert.NotNull(RaceScene.instance);
        // SDK calls print to the console, which GameTest captures, so printed() can check them.
        Assert.Contains("sdk: startLevel 0_0", printed());
    }

    [Fact]
    public void aMatchWithNoOwnedCarOfItsRangeOffersTheCar()
    {
        PlayerPrefs.SetInt("ForceGd", 0);
        // LvUnlk1 unlocks the second level. No owned car fits its match, so the race does not
        // start: the garage stays and offers the car for sale with the top bar hidden.
        PlayerPrefs.SetInt("LvUnlk1", 1);
        noLoginReward();
        garage();
        run("tap " + Menu + "Btn-Next", "tap Garage/Dialogs/SelectLevel/Levels/Lv2", "tap Garage/Dialogs/SelectLevel/Btn-RaceNow");

        Assert.Equal(XGlobal.XReadOnly.GARAGE_SCENE_NAME, Application.loadedLevelName);
        Assert.True(shown("Garage/Dialogs/CarSale/OnlyCarPanel"));
        Assert.Equal("Raptor", text("Garage/UI/CarTitle/Name"));
        Assert.Equal((100 + 928746).ToString(), text("Garage/Dialogs/CarSale/OnlyCarPanel/PriceAfter"));
        Assert.False(shown("Garage/TOP"));
    }

    [Fact]
    public void thePopupsOpenFromTheTopBarAndBackClosesThem()
    {
        noLoginReward();
        garage();
        // Setting mission progress alone shows nothing. checkMissionProgress is what turns on the
        // New badge.
        LocalDB.updateMissionProgress(XGameConfigs.MissionType.PaintCar, MissionDlg.ContentType.Achieve, 1, 1);
        XGlobal.instance.checkMissionProgress();
        Assert.True(shown("Garage/TOP/BG/BtnMission/New"));
        run("tap Garage/TOP/BG/BtnMission");
        Assert.True(shown("Garage/Dialogs/Mission"));
        Assert.Contains("sdk: ShowAd VIDEO PosMissionIcon", printed());

        // The vip button closes the mission dialog and opens the shop on its VIP tab. GIFTS while
        // the shop is open keeps that tab; only after Back does GIFTS open the car gift tab.
        run("tap Garage/TOP/BG/vip");
        Assert.False(shown("Garage/Dialogs/Mission"));
        Assert.True(shown("Garage/Dialogs/Shop/VipContent"));
        run("tap Garage/TOP/BG/GIFTS");
        Assert.True(shown("Garage/Dialogs/Shop/VipContent"));
        run("tap Garage/TOP/Btn-Back", "tap Garage/TOP/BG/GIFTS");
        Assert.True(shown("Garage/Dialogs/Shop/CarGiftContent"));
        Assert.False(shown("Garage/Dialogs/Shop/VipContent"));

        // The driver button opens the driver info and closes the shop. A second tap closes it
        // again.
        run("tap Garage/TOP/BG/Btn-Driver");
        Assert.False(shown("Garage/Dialogs/Shop"));
        Assert.Equal("NoneYsk", text("Garage/Dialogs/DriverInfo/Name"));
        run("tap Garage/TOP/BG/Btn-Driver");
        Assert.False(shown("Garage/Dialogs/DriverInfo"));

        // Back closes the open CD key dialog first. A second Back returns to the main menu.
        run("tap Garage/TOP/BG/Btn-CDKEY", "tap Garage/TOP/Btn-Back");
        Assert.False(shown("Garage/Dialogs/CDKey"));
        run("tap Garage/TOP/Btn-Back");
        Assert.True(shown("Garage/Dialogs/MainMenu"));
    }

    [Fact]
    public void claimingTodaysLoginRewardStopsItOpeningAgainToday()
    {
        // The login date is first written under a Korean culture and read after switching to US
        // English. The culture is process-wide state, so finally puts it back for the tests that
        // follow.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
        try
        {
            // No login date is stored, so the reward dialog opens. Claiming it adds 1000 gold (100
            // to 1100) and moves the login day to 2.
            garage(gold: 100);
            Assert.True(shown("Garage/Dialogs/LoginReward"));
            run("tap Garage/Dialogs/LoginReward/Btn-Get");
            Assert.Equal(1100f, LocalDB.gold);
            Assert.Equal(2, LocalDB.loginDay);
            Assert.False(shown("Garage/Dialogs/LoginReward"));
            Assert.True(shown("Garage/Dialogs/ChangeName"));

            // The device's language changes before the next start.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            restart();
            run("tap Garage/Dialogs/MainMenu/Btn-Garage");
            Assert.False(shown("Garage/Dialogs/LoginReward"));
            // Reopened from the top bar on the same day, the dialog marks day 1 as got and
            // disables Get.
            run("tap Garage/TOP/BG/Btn-AD2");
            Assert.True(shown("Garage/Dialogs/LoginReward/Day1/Got"));
            Assert.False(Host.find("Garage/Dialogs/LoginReward/Btn-Get").GetComponent<UnityEngine.UI.Button>().interactable);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void theBuyCarTipSellsTheCurrentCarAtEightyPercent()
    {
        // The tip offers the current car, index 1 with a price of 5000, at 80%, which shows 4000.
        // GetNow buys it and leaves 1000 gold.
        noLoginReward();
        garage(gold: 5000);
        LocalDB.updateCurCarIdx(1);
        MsgFacade.sendMsg(MsgFacade.MsgType.ShowBuyCarTip);
        Assert.Equal("4000", text("Garage/TOP/BuyCarTip/Price"));
        run("tap Garage/TOP/BuyCarTip/Later");
        Assert.False(shown("Garage/TOP/BuyCarTip"));

        MsgFacade.sendMsg(MsgFacade.MsgType.ShowBuyCarTip);
        run("tap Garage/TOP/BuyCarTip/GetNow");
        Assert.True(LocalDB.isCarUnlocked(1));
        Assert.Equal(1000f, LocalDB.gold);
        Assert.False(shown("Garage/TOP/BuyCarTip"));
    }
}
