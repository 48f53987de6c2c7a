/*
 * Drives race-result flows end to end through the game's UI. Each test seeds PlayerPrefs, enters a
 * match from the garage with race, and simulates the end of the race with a "finish" script
 * command. It then checks the rating dialog and the LocalDB values it writes, such as stars, gold,
 * best times and mission progress. The dialog advances one stage per BtnNext tap, so the number of
 * taps before an assert decides which stage it observes. Expected gold always includes
 * LocalDB.SALT, because LocalDB.gold is compared against that offset plus the award.
 */
using System;
using UnityEngine;
using Xunit;

public class RaceResultTests : GameTest
{
    /// <summary>
    /// Path prefix of the dialog shown after a race; every result lookup appends a child name to
    /// it.
    /// </summary>
    private const string Rating = "Race/UI/RatingDlg/";

    /// <summary>From the garage into match SUB of big level BIG.</summary>
    private void race(int big, int sub, bool guide = false)
    {
        PlayerPrefs.SetInt("ForceGd", guide ? 1 : 0);
        // Today's login date is stored before the garage opens; the tests leave it out only where
        // they expect the LoginReward dialog, as theDriverNameIsValidatedSubmittedAndSaved does.
        PlayerPrefs.SetString(".loginDate", DateTime.Today.ToString());
        // Stars every earlier match of the big level (indices 0 to sub-1); the key is plain
        // concatenation, so big 0, sub 3 writes SubLvStar00, SubLvStar01 and SubLvStar02.
        for (int i = 0; i < sub; i++)
            PlayerPrefs.SetInt("SubLvStar" + big + i, 1);
        PlayerPrefs.SetInt("LvUnlk" + big, 1);
        garage();
        // The UI names are 1-based while big and sub are 0-based, so race(0, 3) taps Lv1 and then
        // Match4.
        run("tap Garage/UI/OperateMenu/Btn-Next", "tap Garage/Dialogs/SelectLevel/Levels/Lv" + (big + 1),
            "tap Garage/Dialogs/SelectLevel/Matches/Match" + (sub + 1), "tap Garage/Dialogs/SelectLevel/Btn-RaceNow");
    }

    /// <summary>
    /// Counts which of the images Star1, Star2 and Star3 are visible, giving 0 to 3.
    /// </summary>
    private static int starsShown()
    {
        int n = 0;
        for (int i = 1; i <= 3; i++)
            n += shown(Rating + "Star" + i) ? 1 : 0;
        return n;
    }

    [Fact]
    public void aWonRaceShowsRankStarsScoreAndPaysTheGold()
    {
        race(0, 0);
        // The second number is the race time in seconds; 80 appears as 01:20.00.
        run("finish 1 80 2.5 3 1 0 1 2 30 120");

        Assert.Equal("1", text(Rating + "Rank"));
        Assert.Equal("01:20.00", text(Rating + "Time"));
        Assert.Equal(3, starsShown());
        // Traced: 240 + 12 + 70 = 322; the 30 and the summed 3, 1, 0, 1, 2 are arguments of the
        // finish command above.
        int score = 30 * 8 + 12 + (3 + 1 + 0 + 1 + 2) * 10;
        // Before the first BtnNext tap the score label does not yet show the final value, although
        // the gold has already been paid.
        Assert.NotEqual(score.ToString(), text(Rating + "Score"));
        Assert.Equal((float)LocalDB.SALT + score, LocalDB.gold);

        run("tap " + Rating + "BtnNext");
        Assert.Equal(score.ToString(), text(Rating + "Score"));
        Assert.Equal(5, Host.find(Rating + "Items").transform.childCount - 1);

        Assert.Equal(3, LocalDB.getSubLevelStar(0, 0));
        Assert.Equal(3, LocalDB.totalStar);
        Assert.Equal(80f, LocalDB.getLevelBestTime(0, 0));
        // The best-score total is the time times 1000 here and in the upload test: 80 gives 80000,
        // 75 gives 75000.
        Assert.Equal(80000, LocalDB.totalBestScore);
        // Matches the finish argument 30; the guide race passes the same 30 and records 0.
        Assert.Equal(30, LocalDB.getCarReducedMaintainNum(0));
        Assert.Equal(1, LocalDB.getMissionProgress(XGameConfigs.MissionType.Rank1st, MissionDlg.ContentType.Achieve, 6));
        Assert.Equal(1, LocalDB.getMissionProgress(XGameConfigs.MissionType.TotalMatch, MissionDlg.ContentType.Achieve, 4));
        Assert.Contains("sdk: finishLevel 0_0", printed());

        // The third tap leaves the race and reloads the garage on the first car.
        run("tap " + Rating + "BtnNext");
        Assert.Equal(XGlobal.XReadOnly.GARAGE_SCENE_NAME, Application.loadedLevelName);
        Assert.Equal("Falcon GT", text("Garage/UI/CarTitle/Name"));
        Assert.True(shown("Garage/UI/OperateMenu/Btn-Next"));
    }

    [Fact]
    public void timeTrialStarsComeFromTheTimeAndOneVersusOneOnlyFromWinning()
    {
        // Per the test name, match index 3 is a time trial; 70 s earns 2 stars and pays (30 + 15)
        // * 4 = 180 gold.
        race(0, 3);
        run("finish 5 70");
        Assert.Equal("2", text(Rating + "Rank"));
        Assert.Equal(2, starsShown());
        Assert.Equal(2, LocalDB.getSubLevelStar(0, 3));
        Assert.Equal((float)LocalDB.SALT + (30 + 3 * 5) * 4, LocalDB.gold);

        run("tap " + Rating + "BtnNext", "tap " + Rating + "BtnRestart");
        Assert.Equal("LV1_04_City", Application.loadedLevelName);
        // Switches the current match to index 2 in code, so the restart below races with that
        // config instead of match 3's.
        XGlobal.curSubLv = 2;
        XGlobal.instance.curCfgMatch = XGameConfigs.instance.matchLevels[0].matches[2];
        run("finish 2 50");
        Assert.Equal(0, starsShown());
        // The loss shows 0 stars, but the saved count stays at the 1 that race(0, 3) seeded under
        // SubLvStar02.
        Assert.Equal(1, LocalDB.getSubLevelStar(0, 2));
        Assert.Contains("sdk: failLevel 0_2", printed());

        run("tap " + Rating + "BtnNext", "tap " + Rating + "BtnRestart", "finish 1 50");
        Assert.Equal(3, starsShown());
    }

    [Fact]
    public void theMultipleFallsWithThePlaceAndNoStarsBelowThird()
    {
        race(0, 1);
        run("finish 3 50");
        Assert.Equal(1, starsShown());
        // Third place in match index 1 shows one star and pays (30 + 5) * 2 = 70.
        Assert.Equal((float)LocalDB.SALT + (30 + 5) * 2, LocalDB.gold);

        run("tap " + Rating + "BtnNext", "tap " + Rating + "BtnRestart", "finish 4 50");
        Assert.Equal(0, starsShown());
        // Fourth place adds only 35 more gold, bringing the total to SALT + 105.
        Assert.Equal((float)LocalDB.SALT + 70 + 35, LocalDB.gold);
        Assert.Equal(0, RatingDlg.curLevelStarNum);
    }

    [Fact]
    public void aRecordCountsOnlyWhenItBeatsAnEarlierOneAndEliminationKeepsTheLongerTime()
    {
        race(0, 0);
        // The slower 90 s run neither replaces the 80 s record nor counts toward RewriteRecord.
        run("finish 2 80", "tap " + Rating + "BtnNext", "tap " + Rating + "BtnRestart", "finish 2 90");
        Assert.Equal(80f, LocalDB.getLevelBestTime(0, 0));
        Assert.Equal(0, LocalDB.getMissionProgress(XGameConfigs.MissionType.RewriteRecord, MissionDlg.ContentType.Achieve, 7));

        run("tap " + Rating + "BtnNext", "tap " + Rating + "BtnRestart", "finish 2 70");
        Assert.Equal(70f, LocalDB.getLevelBestTime(0, 0));
        Assert.Equal(1, LocalDB.getMissionProgress(XGameConfigs.MissionType.RewriteRecord, MissionDlg.ContentType.Achieve, 7));

        // For match index 1, updateLevelBestTime rejects 50 after 60 but accepts 65, so this match
        // keeps the longer time.
        XGlobal.instance.curCfgMatch = XGameConfigs.instance.matchLevels[0].matches[1];
        LocalDB.updateLevelBestTime(0, 1, 60);
        LocalDB.updateLevelBestTime(0, 1, 50);
        Assert.Equal(60f, LocalDB.getLevelBestTime(0, 1));
        LocalDB.updateLevelBestTime(0, 1, 65);
        Assert.Equal(65f, LocalDB.getLevelBestTime(0, 1));
    }

    [Fact]
    public void starsOpenTheNextBigLevel()
    {
        // AllStar is seeded to 3, so this race's three stars bring the total to 6, which unlocks
        // big level 1.
        PlayerPrefs.SetInt("AllStar", 3);
        race(0, 0);
        run("finish 1 80");
        Assert.Equal(6, LocalDB.totalStar);
        Assert.True(LocalDB.isBigLevelUnlocked(1));
        Assert.Equal(1, LocalDB.getCurMaxBigLv());
        Assert.Equal(1, LocalDB.getMissionProgress(XGameConfigs.MissionType.UnlockLevel2, MissionDlg.ContentType.Achieve, 9));
    }

    [Fact]
    public void theGuideRaceKeepsNoRecordOrMissionsAndGoesBackToTheGarage()
    {
        PlayerPrefs.SetString(".loginDate", DateTime.Today.ToString());
        start();
        run("tap Garage/Dialogs/MainMenu/Btn-Play");
        Assert.Equal(XGlobal.XReadOnly.GUIDE_SCENE, Application.loadedLevelName);
        // The guide race writes no best time, stars, TotalMatch progress or maintenance count,
        // even with the same 30 argument as the won race.
        run("finish 1 80 0 0 0 0 0 0 30");
        Assert.Equal(0f, LocalDB.getLevelBestTime(0, 0));
        Assert.Equal(0, LocalDB.getSubLevelStar(0, 0));
        Assert.Equal(0, LocalDB.getMissionProgress(XGameConfigs.MissionType.TotalMatch, MissionDlg.ContentType.Achieve, 4));
        Assert.Equal(0, LocalDB.getCarReducedMaintainNum(0));

        // Two BtnNext taps return to the garage, and afterwards hasForceGuide is false.
        run("tap " + Rating + "BtnNext", "tap " + Rating + "BtnNext");
        Assert.Equal(XGlobal.XReadOnly.GARAGE_SCENE_NAME, Application.loadedLevelName);
        Assert.False(LocalDB.hasForceGuide);
        Assert.True(shown("Garage/UI/CarTitle"));
    }

    [Fact]
    public void theBestScoreIsUploadedAndTheRankListShowsIt()
    {
        race(0, 0);
        // Upload is tapped twice; the success toast appears and the button ends up
        // non-interactable.
        run("finish 1 75", "tap " + Rating + "BtnUpload", "tap " + Rating + "BtnUpload");
        Assert.Contains("toast: Submit Success!", printed());
        Assert.False(Host.find(Rating + "BtnUpload").GetComponent<UnityEngine.UI.Button>().interactable);

        run("tap " + Rating + "BtnRank");
        Assert.Equal("75000", text("Race/UI/Rank/Content/Row1/Score"));
        // With no name submitted, row 1 is labelled with GetUniqueIdentifier; the next test
        // submits "Ace" first.
        Assert.Equal(Facade.Instance.GetUniqueIdentifier(), text("Race/UI/Rank/Content/Row1/Name"));
        run("tap Race/UI/Rank/Btn-Close");
        Assert.False(shown("Race/UI/Rank"));
    }

    [Fact]
    public void theGaragesRankListShowsTheLeaderboardThenLocalDataAfterAFailure()
    {
        // Seeds the leaderboard with the name "Ace" and score 61000 before the game starts.
        Facade.Instance.SubmitIvyName("Ace");
        Facade.Instance.SubmitIvyScore("rank", 61000);
        PlayerPrefs.SetString(".loginDate", DateTime.Today.ToString());
        start();
        run("tap Garage/Dialogs/MainMenu/Btn-Rank");
        Assert.Equal("Ace", text("Garage/Dialogs/Rank/Content/Row1/Name"));
        Assert.Equal("61000", text("Garage/Dialogs/Rank/Content/Row1/Score"));
        // The fetched list is also cached in LocalDB.localRankData, which the failure path below
        // falls back on.
        Assert.Contains("61000", LocalDB.localRankData);
        Assert.False(XGlobal.rankUploaded);

        run("tap Garage/Dialogs/Rank/Btn-Close");
        Assert.False(shown("Garage/Dialogs/Rank"));
        // Setting rankUploaded and going offline sends the second opening through the server path,
        // which fails.
        XGlobal.rankUploaded = true;
        Facade.offline = true;
        run("tap Garage/Dialogs/MainMenu/Btn-Rank");
        // WaitMask covers the screen and the list stays hidden until the "wait 5" run; then the
        // cached row and the failure toast appear.
        Assert.True(shown("Garage/Dialogs/WaitMask"));
        Assert.False(shown("Garage/Dialogs/Rank"));
        run("wait 5");
        Assert.False(shown("Garage/Dialogs/WaitMask"));
        Assert.Equal("Ace", text("Garage/Dialogs/Rank/Content/Row1/Name"));
        Assert.Contains("toast: Connect Server Failed!", printed());
    }
}
