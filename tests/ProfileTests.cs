/*
 * Checks how the stored profile is loaded at start, changed by dialogs, missions and days, and
 * saved back. restart ends the program by quitting, which saves, or without saving, and then
 * starts it again on the same prefs file, so what survives shows what was really written. Some
 * tests call LocalDB directly without starting the game.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using MissionType = XGameConfigs.MissionType;
using ContentType = MissionDlg.ContentType;

public class ProfileTests : GameTest
{
    private const string Setting = "Garage/Dialogs/Setting/";

    [Fact]
    public void settingsStartFromTheSavedValuesAndAreSavedOnClose()
    {
        // A fresh profile starts at full music volume, blur off and high quality.
        start();
        run("tap Garage/Dialogs/MainMenu/Btn-Setting");
        Assert.Equal(1f, Host.find(Setting + "Music").GetComponent<Slider>().value);
        Assert.False(Host.find(Setting + "Blur").GetComponent<Toggle>().isOn);
        Assert.True(Host.find(Setting + "Quality/High").GetComponent<Toggle>().isOn);
        Assert.False(Host.find(Setting + "Quality/Medium").GetComponent<Toggle>().isOn);

        // Music at 0.04 is under the mute limit, so LocalDB turns music off at once. The audio
        // player keeps playing until the dialog closes. Sound at 0.5 takes effect right away, and
        // the Blur and Shake taps flip their stored defaults.
        run("slide " + Setting + "Music 0.04", "slide " + Setting + "Sound 0.5", "tap " + Setting + "Blur",
            "tap " + Setting + "Shake", "tap " + Setting + "Quality/Medium");
        Assert.False(LocalDB.musicOn);
        Assert.True(LocalDB.soundOn);
        Assert.Equal(0.5f, AudioPlayer.instance.soundVolume);
        Assert.False(Host.find(Setting + "Quality/High").GetComponent<Toggle>().isOn);
        Assert.True(AudioPlayer.instance.musicOn);

        run("tap " + Setting + "Btn-Close");
        Assert.False(shown(Setting.TrimEnd('/')));
        Assert.False(AudioPlayer.instance.musicOn);

        // Only what closing the dialog saved is on disk.
        restart(save: false);
        Assert.Equal(0.04f, LocalDB.musicVolume);
        Assert.False(LocalDB.musicOn);
        Assert.True(LocalDB.blurState);
        Assert.False(LocalDB.shockState);
        Assert.False(LocalDB.isHightQuality());
        Assert.False(AudioPlayer.instance.musicOn);
        Assert.Equal(0.5f, AudioPlayer.instance.soundVolume);
    }

    [Fact]
    public void aVolumeUnderFiveHundredthsMutes()
    {
        // 0.05 is the lowest volume that stays on. 0.049 mutes sound but is still kept as the
        // volume.
        LocalDB.updateSoundVol(0.05f);
        Assert.True(LocalDB.soundOn);
        LocalDB.updateSoundVol(0.049f);
        Assert.False(LocalDB.soundOn);
        Assert.Equal(0.049f, LocalDB.soundVolume);
    }

    [Fact]
    public void missionsCountTipAndAreClaimedFromTheMissionDialog()
    {
        PlayerPrefs.SetString(".loginDate", DateTime.Today.ToString());
        garage(gold: 100);
        // Slots 2 and 3 of today's tasks are set to tasks 2 and 3, so the PaintCar task lands in a
        // known slot.
        XGlobal.instance.taskIdxes[2] = 2;
        XGlobal.instance.taskIdxes[3] = 3;
        Assert.False(shown("Garage/TOP/BG/BtnMission/New"));

        XGlobal.instance.updateTask(MissionType.PaintCar, 1);
        Assert.Equal("Paint a car Task Complete!", text("Global/Tips/Normal/Text"));
        XGlobal.instance.updateAchieve(MissionType.PaintCar, 1);
        Assert.Equal("First paint Achievement Complete!", text("Global/Tips/Normal/Text"));
        // One task and one achievement are complete, giving 2 unclaimed rewards. The completed
        // task also advances the CompleteTask task by 1.
        Assert.Equal(1, XGlobal.curCompleteTaskCount);
        Assert.Equal(2, XGlobal.missionRewardNoGettedCount);
        Assert.Equal(1, XGlobal.firstAchieveRewardNoGettedIdx);
        Assert.Equal(1, LocalDB.getMissionProgress(MissionType.CompleteTask, ContentType.Task, 0));
        Assert.True(shown("Garage/TOP/BG/BtnMission/New"));

        run("tap Garage/TOP/BG/BtnMission");
        Assert.Equal("1/1", text("Garage/Dialogs/Mission/Tasks/Item2/Progress"));
        Assert.Equal("Complete 3 tasks", text("Garage/Dialogs/Mission/Tasks/Item0/Name"));
        Assert.Equal(60f, ((RectTransform)Host.find("Garage/Dialogs/Mission/Achievements").transform).anchoredPosition.y);

        // The paint achievement pays 500 gold (100 to 600) and leaves 1 reward unclaimed.
        run("tap Garage/Dialogs/Mission/Achievements/Item1/Btn-Get");
        Assert.Equal(600f, LocalDB.gold);
        Assert.True(LocalDB.isMissionRewardGetted(MissionType.PaintCar, ContentType.Achieve, 1));
        Assert.True(shown("Garage/Dialogs/Mission/Achievements/Item1/Done"));
        Assert.Equal(1, XGlobal.missionRewardNoGettedCount);

        // VIP level 1 is set both in prefs and in memory. The 300 gold task reward is then scaled
        // by (1 + taskReward) and truncated. With all rewards claimed, the badge goes off.
        PlayerPrefs.SetInt("VipLv", 1);
        LocalDB.vipLv = 1;
        run("tap Garage/Dialogs/Mission/Tasks/Item2/Btn-Get");
        Assert.Equal(600f + (int)(300 * (1 + XGlobal.instance.vipSet[1].taskReward)), LocalDB.gold);
        Assert.False(shown("Garage/TOP/BG/BtnMission/New"));
    }

    [Fact]
    public void vipAndUnlockLevelsAdvanceTheirMissionsAndProgressStopsAtZero()
    {
        start();
        // Even level 0 completes the Vip1 achievement, and level 7 is stored as the VIP level.
        LocalDB.updateVipLevel(0);
        Assert.Equal(1, LocalDB.getMissionProgress(MissionType.Vip1, ContentType.Achieve, 10));
        LocalDB.updateVipLevel(7);
        Assert.Equal(7, LocalDB.vipLv);
        LocalDB.updateBigLevelUnlocked(1, true);
        Assert.Equal(1, LocalDB.getMissionProgress(MissionType.UnlockLevel2, ContentType.Achieve, 9));

        // Adding -5 to a progress of 1 stops at 0 rather than going negative.
        LocalDB.updateMissionProgress(MissionType.Vip1, ContentType.Achieve, 10, -5);
        Assert.Equal(0, LocalDB.getMissionProgress(MissionType.Vip1, ContentType.Achieve, 10));
        Assert.Equal(0, XGlobal.instance.getAchieveMissionTypeIdx(MissionType.Vs));
    }

    [Fact]
    public void aNoticeFromTheSdkOpensTheNoticeDialog()
    {
        // The notice text is set before start; a 6 second wait lets the game receive it and show
        // the dialog. With a notice, sales are not asked for.
        Facade.noticeText = "Double coins this weekend";
        garage();
        Assert.False(shown("Garage/Dialogs/Notice"));
        run("wait 6");
        Assert.True(XGlobal.hasNotice);
        Assert.Equal("Double coins this weekend", text("Garage/Dialogs/Notice/Text"));
        run("tap Garage/Dialogs/Notice/Btn-Close");
        Assert.False(shown("Garage/Dialogs/Notice"));
        Assert.DoesNotContain("GetSales", printed());

        // Back from a race, the garage shows it again.
        run("tap Garage/UI/OperateMenu/Btn-Next", "tap Garage/Dialogs/SelectLevel/Btn-RaceNow", "finish 1 80",
            "tap Race/UI/RatingDlg/BtnNext", "tap Race/UI/RatingDlg/BtnNext");
        Assert.Equal("Double coins this weekend", text("Garage/Dialogs/Notice/Text"));
        Assert.True(shown("Garage/Dialogs/Notice"));
    }

    [Fact]
    public void withoutANoticeTheSalesAreAskedForWhileCarNineIsLocked()
    {
        start();
        run("wait 6");
        Assert.Contains("sdk: SignInIvyCloud", printed());
        Assert.Contains("log: GetSales, state: False", printed());
        Assert.False(XGlobal.hasNotice);
    }

    [Theory]
    [InlineData(-1, 3, true)]
    [InlineData(0, 3, false)]
    [InlineData(-400, 3, true)]
    [InlineData(-1, 8, true)]
    public void theLoginRewardCycleFollowsTheDays(int daysAgo, int storedDay, bool reward)
    {
        // Yesterday with day 3 gives a reward and keeps day 3; today gives none. 400 days ago is
        // always an earlier year, so the day resets to 1. A stored day of 8 is past 7, so it also
        // resets to 1.
        DateTime last = DateTime.Today.AddDays(daysAgo);
        PlayerPrefs.SetString(".loginDate", last.ToString());
        PlayerPrefs.SetInt(".loginDay", storedDay);
        start();
        Assert.Equal(reward, LocalDB.hasLoginReward);
        int expected = storedDay > 7 || last.Year < DateTime.Today.Year ? 1 : storedDay;
        Assert.Equal(expected, LocalDB.loginDay);
    }

    [Fact]
    public void aPurchaseIsWrittenAtQuitAndKeptForTheNextStart()
    {
        // The purchase is written at quit, so after the restart the garage opens on the bought car
        // with 1000 gold.
        garage(gold: 6000);
        run("tap Garage/UI/Btn-Right", "tap Garage/UI/OperateMenu/CarLocked/Btn-Buy");
        restart();
        run("tap Garage/Dialogs/MainMenu/Btn-Garage");
        Assert.Equal("Comet R", text("Garage/UI/CarTitle/Name"));
        Assert.True(shown("Garage/UI/OperateMenu/MenuList"));
        Assert.Equal("1000", text("Garage/TOP/BG/Gold"));
    }

    [Fact]
    public void aNewDayResetsTheFreeCountersAndPicksNewTasks()
    {
        start();
        // A same-day restart keeps the free coin count, the free repair count and the task
        // progress.
        LocalDB.startFreeCoinTime();
        LocalDB.updateFreeRepairCount(2);
        XGlobal.instance.updateTask(MissionType.TotalMatch, 2);
        restart();
        Assert.Equal(1, LocalDB.freeCoinCount);
        Assert.Equal(2, LocalDB.freeRepairCount);
        Assert.Equal(2, LocalDB.getMissionProgress(MissionType.TotalMatch, ContentType.Task, 1));

        DateTime yesterday = DateTime.Now.AddDays(-1);
        // The last day is stored as year and day of year. Setting it to yesterday makes the next
        // start a new day, which resets the free counters and the task progress.
        PlayerPrefs.SetString("LastDay", yesterday.Year + "," + yesterday.DayOfYear);
        restart();
        Assert.True(LocalDB.isNewDay);
        Assert.Equal(0, LocalDB.freeCoinCount);
        Assert.Equal(0, LocalDB.freeRepairCount);
        Assert.Equal(0, LocalDB.getMissionProgress(MissionType.TotalMatch, ContentType.Task, 1));
    }
}
