/*
 * Exercises the garage shop and nearby garage dialogs: the diamond-to-gold exchange, billing, the
 * VIP discount window, car sale offers, gift codes, driver names, free coins and car maintenance.
 * Each test seeds PlayerPrefs or Facade flags such as billingPaid and codeAccepted, and these
 * flags pick the outcome of billing and code checks. It then opens the garage with a starting gold
 * and diamond balance and drives taps and text input through run. The asserts read LocalDB values,
 * UI texts and the "sdk:" and "toast:" lines collected by printed().
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Path prefix of the shop dialog, to which tab and item names are appended.
    /// </summary>
    private const string Shop = "Garage/Dialogs/Shop/";

    /// <summary>
    /// Sets today's login date, opens the garage with the given balances and taps the shop button
    /// in the top bar.
    /// </summary>
    private void shop(float gold = 0, float diamond = 0)
    {
        PlayerPrefs.SetString(".loginDate", DateTime.Today.ToString());
        garage(gold, diamond);
        run("tap Garage/TOP/BG/BtnShop");
    }

    [Fact]
    public void diamondsBuyGoldOrTheShopSaysThereAreTooFew()
    {
        shop(gold: 100, diamond: 49);
        // Box 5 costs more than the 49 diamonds held, so only a toast results and the balance is
        // unchanged.
        run("tap " + Shop + "DiamondContent/Box 5");
        Assert.Contains("toast: Diamond not enough!", printed());
        Assert.Equal(49f, LocalDB.diamond);

        // Box 1 trades 5 diamonds (49 to 44) for 2500 gold (100 to 2600), and the top-bar label
        // follows.
        run("tap " + Shop + "DiamondContent/Box 1");
        Assert.Equal(44f, LocalDB.diamond);
        Assert.Equal(2600f, LocalDB.gold);
        Assert.Equal("2600", text("Garage/TOP/BG/Gold"));
    }

    [Fact]
    public void billingAnswersUnpaidAndTheFailureIsLogged()
    {
        shop(diamond: 10);
        // With billingPaid left unset, Box 2 bills id 1, logs a FailedBilling event carrying that
        // id, and changes neither diamonds nor hasFreeAd.
        run("tap " + Shop + "DiamondContent/Box 2");
        Assert.Contains("sdk: DoBilling 1", printed());
        Assert.Contains("sdk: event FailedBilling State billingId,1", printed());
        Assert.Equal(10f, LocalDB.diamond);
        Assert.False(LocalDB.hasFreeAd);
    }

    [Fact]
    public void aPaidBillingGivesEachIdsReward()
    {
        // The paid answer is switched on before the garage opens, so every purchase below
        // succeeds.
        Facade.billingPaid = true;
        shop(diamond: 10);
        // Box 8 adds 300 diamonds (10 to 310) and also sets hasFreeAd.
        run("tap " + Shop + "DiamondContent/Box 8");
        Assert.Equal(310f, LocalDB.diamond);
        Assert.True(LocalDB.hasFreeAd);

        run("tap " + Shop + "Tabs/Vip", "tap " + Shop + "VipContent/BG/Btn/VipBuy");
        Assert.Contains("sdk: DoBilling 8", printed());
        // After the VIP purchase, vipLv is 0 while the label reads "VIP 1", and diamonds grow by
        // vipSet[0].extraGetDiamond.
        Assert.Equal(0, LocalDB.vipLv);
        Assert.Equal(310f + XGlobal.instance.vipSet[0].extraGetDiamond, LocalDB.diamond);
        Assert.Equal("VIP 1", text(Shop + "VipContent/CurVip"));

        run("tap " + Shop + "Tabs/CarGift");
        Assert.NotNull(Host.find(Shop + "CarGiftContent/MatchList/Content/Car2"));
        run("tap " + Shop + "CarGiftContent/MatchList/Content/Car2");
        // The Car2 gift unlocks cars 14, 15 and 16; GameObject.Find then returns null for its
        // entry because Find returns only active objects.
        Assert.True(LocalDB.isCarUnlocked(14) && LocalDB.isCarUnlocked(15) && LocalDB.isCarUnlocked(16));
        Assert.Null(GameObject.Find(Shop + "CarGiftContent/MatchList/Content/Car2"));
        Assert.Equal("Apex One", text("Garage/UI/CarTitle/Name"));
    }

    [Fact]
    public void theVipOfferIsDiscountedForThreeDaysAfterTheFirstStart()
    {
        // Current Unix time in seconds: ticks since the local epoch divided by 10,000,000 ticks
        // per second.
        long now = (DateTime.Now.Ticks - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).Ticks) / 10000000;
        // 259200 s is three days, so a first start three days minus one hour ago leaves about an
        // hour, and the timer reads 00:59:xx.
        PlayerPrefs.SetString("FirstT", (now - 259200 + 3600).ToString());
        shop();
        run("tap " + Shop + "Tabs/Vip");
        Assert.StartsWith("00:59:", text(Shop + "VipContent/LimitTimeVip/Time"));
        Assert.True(shown(Shop + "VipContent/BG/Btn/DiscountPrice"));
        Assert.False(shown(Shop + "VipContent/Btn-ArrowL"));
        run("tap " + Shop + "VipContent/Btn-ArrowR");
        Assert.True(shown(Shop + "VipContent/Btn-ArrowL"));
        Assert.True(shown(Shop + "VipContent/BG/Vip2"));
        // Inside the window the buy button bills id 8.
        run("tap " + Shop + "VipContent/BG/Btn/VipBuy");
        Assert.Contains("sdk: DoBilling 8", printed());

        // Moving the first start 60 s beyond three days ends the window, and the same button then
        // bills id 7.
        PlayerPrefs.SetString("FirstT", (now - 259200 - 60).ToString());
        run("tap " + Shop + "VipContent/BG/Btn/VipBuy");
        Assert.Contains("sdk: DoBilling 7", printed());
    }

    [Fact]
    public void aTestDriveOffersTheCarAtEightyPercentAndBuysIt()
    {
        PlayerPrefs.SetInt("ForceGd", 0);
        PlayerPrefs.SetString(".loginDate", DateTime.Today.ToString());
        garage(gold: 1000000);
        // Match5 is tapped once before SubLvStar03 is stored and again after it; the race starts
        // only after the second tap.
        run("tap Garage/UI/OperateMenu/Btn-Next", "tap Garage/Dialogs/SelectLevel/Matches/Match5");
        PlayerPrefs.SetInt("SubLvStar03", 1);
        run("tap Garage/Dialogs/SelectLevel/Matches/Match5", "tap Garage/Dialogs/SelectLevel/Btn-RaceNow");
        Assert.Equal("LV1_05_City", Application.loadedLevelName);
        Assert.Equal(3, LocalDB.curCarIdx);

        // Two BtnNext taps end the race; back in the garage the test-drive panel is open.
        run("finish 2 70", "tap Race/UI/RatingDlg/BtnNext", "tap Race/UI/RatingDlg/BtnNext");
        Assert.Equal(XGlobal.XReadOnly.GARAGE_SCENE_NAME, Application.loadedLevelName);
        Assert.True(shown("Garage/Dialogs/CarSale/TestDrivePanel"));
        // price is 940746, so PriceAfter is (int)(940746 * 0.8f) = 752596, cast after the float
        // product.
        int price = 12000 + 928746;
        Assert.Equal(price.ToString(), text("Garage/Dialogs/CarSale/TestDrivePanel/PriceBefore"));
        Assert.Equal(((int)(price * 0.8f)).ToString(), text("Garage/Dialogs/CarSale/TestDrivePanel/PriceAfter"));

        run("tap Garage/Dialogs/CarSale/TestDrivePanel/TestCar");
        Assert.True(LocalDB.isCarUnlocked(3));
        // The race paid (30 + 4 * 5) * 4 for second place in the fifth match.
        Assert.Equal(1000000f + 200 - (int)(price * 0.8f), LocalDB.gold);
        Assert.False(shown("Garage/Dialogs/CarSale"));
    }

    [Fact]
    public void theLastLevelOfferBillsThatLevelsSaleCar()
    {
        PlayerPrefs.SetString(".loginDate", DateTime.Today.ToString());
        garage();
        XGlobal.curBigLv = 1;
        // Opens the sale dialog by message instead of a tap, for big level 1; it shows that
        // level's car and its saleCarNewPrice.
        MsgFacade.sendMsg(MsgFacade.MsgType.ShowCarSaleDlg, CarSaleDlg.CarSaleFrom.LastLevel);
        Assert.Equal("Phantom", text("Garage/UI/CarTitle/Name"));
        Assert.Equal(XGameConfigs.instance.matchLevels[1].saleCarNewPrice.ToString(), text("Garage/Dialogs/CarSale/LevelCarPanel/PriceAfter"));

        run("tap Garage/Dialogs/CarSale/LevelCarPanel/LevelCar");
        // Buying the level car bills id 16 and closes the dialog.
        Assert.Contains("sdk: DoBilling 16", printed());
        Assert.False(shown("Garage/Dialogs/CarSale"));

        MsgFacade.sendMsg(MsgFacade.MsgType.ShowCarSaleDlg, CarSaleDlg.CarSaleFrom.LastLevel);
        // Declining closes the dialog and leaves the top bar visible.
        run("tap Garage/Dialogs/CarSale/Btn-NotBuy");
        Assert.False(shown("Garage/Dialogs/CarSale"));
        Assert.True(shown("Garage/TOP"));
    }

    [Fact]
    public void aGiftCodeIsCheckedThenSentAndTheRefusalShown()
    {
        PlayerPrefs.SetString(".loginDate", DateTime.Today.ToString());
        garage();
        // Both the empty input and "AB-12" are rejected without contacting the server; the Split
        // count adds up the two toasts.
        run("tap Garage/TOP/BG/Btn-CDKEY", "tap Garage/Dialogs/CDKey/Confirm", "text Garage/Dialogs/CDKey/Input AB-12", "tap Garage/Dialogs/CDKey/Confirm");
        Assert.Equal(2, printed().Split("toast: Invalid input!").Length - 1);
        Assert.DoesNotContain("VerifyIvyCode", printed());

        // "AB12" is sent for verification; the refusal produces a toast and leaves diamonds at
        // SALT.
        run("text Garage/Dialogs/CDKey/Input AB12", "tap Garage/Dialogs/CDKey/Confirm");
        Assert.Contains("sdk: VerifyIvyCode AB12", printed());
        Assert.Contains("toast: Verification failed, please make sure the code is valid!", printed());
        Assert.Equal((float)LocalDB.SALT, LocalDB.diamond);

        Facade.codeAccepted = true;
        // The input still holds AB12, so after codeAccepted is set, confirming again pays 20
        // diamonds and 10000 gold.
        run("wait 1", "tap Garage/Dialogs/CDKey/Confirm");
        Assert.Equal(LocalDB.SALT + 20f, LocalDB.diamond);
        Assert.Equal(LocalDB.SALT + 10000f, LocalDB.gold);
    }

    [Fact]
    public void theDriverNameIsValidatedSubmittedAndSaved()
    {
        // No login date is stored, so LoginReward shows first, and closing it opens ChangeName.
        garage();
        run("tap Garage/Dialogs/LoginReward/Btn-Close");
        Assert.True(shown("Garage/Dialogs/ChangeName"));
        // "Fast Driver" contains a space and is rejected; the name stays "NoneYsk".
        run("text Garage/Dialogs/ChangeName/Input Fast Driver", "tap Garage/Dialogs/ChangeName/Submit");
        Assert.Contains("toast: Invalid input!", printed());
        Assert.Equal("NoneYsk", LocalDB.getDriverName());

        run("text Garage/Dialogs/ChangeName/Input FastDriver", "tap Garage/Dialogs/ChangeName/Submit", "tap Garage/TOP/BG/Btn-Driver");
        Assert.False(shown("Garage/Dialogs/ChangeName"));
        Assert.Equal("FastDriver", text("Garage/Dialogs/DriverInfo/Name"));
        // After restart the name is read back from storage.
        restart();
        Assert.Equal("FastDriver", LocalDB.getDriverName());
    }

    [Fact]
    public void freeCoinsComeFromTheAdEveryTenMinutesFiveADayAndTheLikeOnce()
    {
        PlayerPrefs.SetString(".loginDate", DateTime.Today.ToString());
        garage(gold: 100);
        // Watching the ad pays 300 gold (100 to 400).
        run("tap Garage/TOP/BG/Btn-FreeGold", "tap Garage/Dialogs/FreeCoin/Watch");
        Assert.Equal(400f, LocalDB.gold);
        Assert.Equal(1, LocalDB.freeCoinCount);

        run("tap Garage/TOP/BG/Btn-FreeGold");
        Button watch = Host.find("Garage/Dialogs/FreeCoin/Watch").GetComponent<Button>();
        Assert.False(watch.interactable);
        // The next watch is locked behind a countdown that starts just under ten minutes.
        Assert.StartsWith("00:09:5", text("Garage/Dialogs/FreeCoin/Watch/Time"));

        // Like is tapped twice but pays 1000 gold only once (400 to 1400) and then shows its
        // Image.
        run("tap Garage/Dialogs/FreeCoin/Like", "wait 2", "tap Garage/Dialogs/FreeCoin/Like", "wait 2");
        Assert.Equal(1400f, LocalDB.gold);
        Assert.True(shown("Garage/Dialogs/FreeCoin/Like/Image"));

        run("tap Garage/Dialogs/FreeCoin/Btn-Close");
        // Four more startFreeCoinTime calls bring the day to five; after that the watch stays
        // disabled and shows no timer.
        for (int i = 0; i < 4; i++)
            LocalDB.startFreeCoinTime();
        run("tap Garage/TOP/BG/Btn-FreeGold");
        Assert.False(watch.interactable);
        Assert.False(shown("Garage/Dialogs/FreeCoin/Watch/Time"));
    }

    [Fact]
    public void aFreeRepairThroughTheAdEndsTheCarsMaintenance()
    {
        PlayerPrefs.SetString(".loginDate", DateTime.Today.ToString());
        // A maintenance count of 100 on car 0 shows as 100% wear and hides Btn-Next.
        PlayerPrefs.SetInt("FixNum0", 100);
        garage();
        Assert.True(shown("Garage/UI/OperateMenu/NeedsMaintain"));
        Assert.False(shown("Garage/UI/OperateMenu/Btn-Next"));

        run("tap Garage/UI/OperateMenu/MenuList/Btn-Maintain");
        Assert.Equal("100%", text("Garage/Dialogs/Maintain/Wear"));
        // The free repair clears the count, uses the day's free repair and returns the car to
        // racing.
        run("tap Garage/Dialogs/Maintain/Btn-FreeRepair");

        Assert.Equal(0, LocalDB.getCarReducedMaintainNum(0));
        Assert.Equal(1, LocalDB.freeRepairCount);
        Assert.False(XGlobal.canFreeRepair);
        Assert.Equal("Falcon GT Maintenance Complete!", text("Global/Tips/Normal/Text"));
        Assert.False(shown("Garage/Dialogs/Maintain"));
        Assert.True(shown("Garage/UI/OperateMenu/Btn-Next"));
    }

    [Fact]
    public void aRepairOverTimeCountsDownAndEnds()
    {
        PlayerPrefs.SetString(".loginDate", DateTime.Today.ToString());
        PlayerPrefs.SetInt("FixNum0", 100);
        garage();
        // A paid repair starts a one-hour timer, read as 01:00:00 or 00:59:5x depending on timing.
        run("tap Garage/UI/OperateMenu/MenuList/Btn-Maintain", "tap Garage/Dialogs/Maintain/Btn-Repair");
        Assert.True(shown("Garage/Dialogs/MaintainTimer"));
        Assert.Matches("^(01:00:00|00:59:5.)$", text("Garage/Dialogs/MaintainTimer/Time"));
        Assert.False(shown("Garage/UI/OperateMenu/Btn-Next"));

        // Shifting the stored start back 3600 s makes the hour elapse, so the next tick clears the
        // count and the start time.
        PlayerPrefs.SetString("StartT0", (LocalDB.getCarStartMaintainTime(0) - 3600).ToString());
        run("wait 1");
        Assert.Equal(0, LocalDB.getCarReducedMaintainNum(0));
        Assert.Equal(0, LocalDB.getCarStartMaintainTime(0));
        Assert.False(shown("Garage/Dialogs/MaintainTimer"));
        Assert.True(shown("Garage/UI/OperateMenu/Btn-Next"));
    }
}
