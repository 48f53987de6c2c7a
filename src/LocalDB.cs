/*
 * Keeps the game's saved state in Unity PlayerPrefs behind static get and update methods, and
 * caches the most-read values in static fields. init must run first. It runs once, loads the
 * cached fields, decides the login reward and new-day state from stored dates, resets the daily
 * free counts and schedules the online sign-in and notice checks. Update methods write to
 * PlayerPrefs at once, but the data reaches disk only when save calls PlayerPrefs.Save. Many
 * updates also report progress to XGlobal tasks and achievements, so changing a stored value can
 * raise mission counts.
 */
using UnityEngine;
using System;
using System.Globalization;

public class LocalDB
{
    public enum ControlMode
    {
        Touch,
        Tilt,
        PC
    }

    /// <summary>
    /// Floor for gold and diamond: updateGold and updateDiamond never let either fall below it, and
    /// it is both their starting value and the value read when nothing is stored.
    /// </summary>
    public const int SALT = -928746;

    /// <summary>
    /// PlayerPrefs key names. Per-car, per-level and per-index entries are formed by appending the
    /// index numbers as text, e.g. CAR_UNLOCKED with car 7 becomes the key "CarUnlk7".
    /// </summary>
    private const string MUSIC_ON = "MusicOn";
    private const string SOUND_ON = "SoundOn";
    private const string MUSIC_VOL = "MusicVol";
    private const string SOUND_VOL = "SoundVol";
    private const string BEST_TIME = "BestTime";
    private const string SHAKE_SWITH = "ShakeSt";
    private const string BLUR_SWITH = "BlurSt";
    private const string CUR_CAR_IDX = "CurCar";
    private const string CAR_UNLOCKED = "CarUnlk";
    private const string GOLD = "Gold";
    private const string DIAMOND = "Diamond";
    private const string CAR_TOP_SPEED_LEVEL = "TopSpdLv";
    private const string CAR_ACC_LEVEL = "AccLv";
    private const string CAR_NOS_SPEED_LEVEL = "NosSpdLv";
    private const string CAR_HANDLE_LEVEL = "HandleLv";
    private const string LEVEL_UNLOCK = "LvUnlk";
    private const string CAR_CUR_COLOR = "CarColor";
    private const string TOTAL_STAR = "AllStar";
    private const string BIG_LEVEL_STAR = "BigLvStar";
    private const string SUB_LEVEL_STAR = "SubLvStar";
    private const string CONTROL_MODE = "CtrlMode";
    private const string FORCE_GUIDE = "ForceGd";
    private const string CUR_MAX_BIG_LV = "MaxBLv";
    private const string LAST_PLAY_SUB_LV = "LastSubLv";
    private const string CAR_MAINTAIN_START_TIME = "StartT";
    private const string CAR_MAINTAIN_NUM = "FixNum";
    private const string DAY_TASK_DATA = "DayTskIdx";
    private const string LAST_DAY = "LastDay";
    private const string LOGIN_DAY = ".loginDay";
    private const string LOGIN_DATE = ".loginDate";
    private const string DRIVER_NAME = "DrivNme";
    private const string VIP_LEVEL = "VipLv";
    private const string PAINT_COLOR = "PaintClor";
    private const string CAR_FULL_LEVEL = "CarFulLv";
    private const string LOGIN_REWARD_CAR = "RwdCar";
    private const string BIG_LV_FORCE_UNLOCK = "BigLvFOpn";
    private const string HIGH_QUALITY = "HighQua";
    private const string FIRST_START_TIME = "FirstT";
    private const string FREE_AD = "AdFree";
    private const string FACE_BOOK_GETTED = "FaceGet";
    private const string CAMERA_MODE = "CamMode";
    private const string TOTAL_BEST_SCORE = "TotlBstSc";
    private const string CAR_GIFT_STATE = "CarGftSt";
    private const string RANK_DATA = "RankDt";
    private const string FREE_REPAIR_COUNT = "FixFree";
    private const string FREE_COIN_COUNT = "CoinFree";
    private const string FREE_COIN_START_TIME = "TimeFreeC";
    private const string LAST_PLAY_BIG_LV = "LastBLv";
    private const string VERSION_CODE = "VerCode";

    /// <summary>
    /// Static copies loaded by init. The matching update methods set the field and the stored entry
    /// together, so readers can use the field without a PlayerPrefs lookup.
    /// </summary>
    public static int curCarIdx;
    public static int totalStar;
    public static ControlMode controlMode;
    public static bool hasForceGuide;
    public static bool hasLoginReward;
    public static int loginDay;
    public static bool hasFreeAd;
    public static int camMode;
    public static string localRankData;
    public static int freeRepairCount;
    public static int freeCoinCount;
    public static int lastPlayBigLv;
    public static bool isNewUpdatedVersion;

    public static bool musicOn = true,      // if music on.
                        soundOn = true;         // if sound on.

    public static float musicVolume = 1f,   // music volume.
                        soundVolume = 1f;    // sound volume.

    public static bool shockState = true;   // shock state.
    public static bool blurState = true;    // Blur state.
    public static float gold = SALT;
    public static float diamond = SALT;
    public static bool isNewDay = true;
    /// <summary>
    /// -1 means no VIP level; updateVipLevel reports missions only for levels 0 to 4.
    /// </summary>
    public static int vipLv = -1;
    /// <summary>
    /// Smallest time kept by updateLevelBestTime, in thousandths of a second; any run under 3599
    /// seconds goes below this starting value.
    /// </summary>
    public static int totalBestScore = 3599000;
    /// <summary>
    /// Last played big and sub level indices joined as text, e.g. "25" for big level 2, sub level
    /// 5.
    /// </summary>
    public static string lastPlaySubLv = "00";
    /// <summary>
    /// Text form of the free-coin start time in seconds; it stays "0" until startFreeCoinTime runs.
    /// </summary>
    private static string freeCoinStartTime = "0";

    /// <summary>
    /// Guard that lets init run its body once per process; later calls return at once.
    /// </summary>
    static private bool hasInit;

    public static void init()
    {
        if (hasInit)
            return;

        hasInit = true;

        // Screen size is copied into XGlobal once, at init.
        XGlobal.screenW = Screen.width;
        XGlobal.screenH = Screen.height;

        musicVolume = PlayerPrefs.GetFloat(MUSIC_VOL, 1f);
        soundVolume = PlayerPrefs.GetFloat(SOUND_VOL, 1f);
        // Flags are stored as ints and read through intToBool, so any positive value means on.
        // Music, sound and shake default to on, blur to off.
        musicOn = intToBool(PlayerPrefs.GetInt(MUSIC_ON, 1));
        soundOn = intToBool(PlayerPrefs.GetInt(SOUND_ON, 1));
        shockState = intToBool(PlayerPrefs.GetInt(SHAKE_SWITH, 1));
        blurState = intToBool(PlayerPrefs.GetInt(BLUR_SWITH, 0));
        
        curCarIdx = PlayerPrefs.GetInt(CUR_CAR_IDX, 0);
        gold = PlayerPrefs.GetFloat(GOLD, SALT);
        diamond = PlayerPrefs.GetFloat(DIAMOND, SALT);
        totalStar = PlayerPrefs.GetInt(TOTAL_STAR, 0);

        // Only a stored 0 maps to Touch. Any other value, including the 2 that updateControlMode
        // writes for PC, reads back as Tilt.
        controlMode = PlayerPrefs.GetInt(CONTROL_MODE, 0) == 0 ? ControlMode.Touch : ControlMode.Tilt;
        hasForceGuide = intToBool(PlayerPrefs.GetInt(FORCE_GUIDE, 1));

        vipLv = PlayerPrefs.GetInt(VIP_LEVEL, -1);

        // Login days cycle through 1 to 7. updateLoginReward can store 8 after day 7, and that
        // value starts over at 1 here.
        loginDay = PlayerPrefs.GetInt(LOGIN_DAY, 1);
        if (loginDay > 7)
            loginDay = 1;

        DateTime date = DateTime.Today;
        // "firstLogin" is the fallback when no login date is stored, so a first start grants the
        // reward on day 1.
        string logined_last_day = PlayerPrefs.GetString(LOGIN_DATE, "firstLogin");
        
        hasLoginReward = false;
        if (logined_last_day.Equals("firstLogin"))
        {
            hasLoginReward = true;
            loginDay = 1;
        }
        else
        {
            // The stored text comes from DateTime.Today.ToString("s") in updateLoginReward, the same
            // in every culture; a date stored in the culture's own form before is parsed with it.
            DateTime last_date;
            if (!DateTime.TryParseExact(logined_last_day, "s", CultureInfo.InvariantCulture, DateTimeStyles.None, out last_date))
                last_date = DateTime.Parse(logined_last_day);
            // A later calendar year always grants the reward and restarts the cycle at day 1. In
            // the same year only a later day of the year grants it, and loginDay is kept. An
            // earlier stored date, such as after the clock is set back, grants nothing.
            if (date.Year > last_date.Year)
            {
                hasLoginReward = true;
                loginDay = 1;
            }
            else if(date.Year == last_date.Year)
            {
                int today = date.DayOfYear;
                int lastDay = last_date.DayOfYear;
                if (today > lastDay)
                {
                    hasLoginReward = true;
                }
            }
        }

        // checkNewDay must run before the isNewDay test below, because it sets that flag and
        // stores today.
        checkNewDay();

        // Big level 0 is marked unlocked on every start; updateBigLevelUnlocked has no mission
        // case for 0, so nothing is reported.
        updateBigLevelUnlocked(0, true);
        // No stored first start time reads as -1, so only the first start records the current
        // seconds.
        if (getFirstStartTime() < 0)
        {
            updateFirstStartTime();
        }

        // On a new day these calls run before the stored counts are read, while both fields still
        // hold 0. Each call clamps to 0 and writes 0, and the reads further down then load those
        // zeros.
        if (isNewDay)
        {
            updateFreeCoinCount(-10);
            updateFreeRepairCount(-20);
        }
        
        hasFreeAd = intToBool(PlayerPrefs.GetInt(FREE_AD, 0));
        camMode = PlayerPrefs.GetInt(CAMERA_MODE, 0);
        totalBestScore = PlayerPrefs.GetInt(TOTAL_BEST_SCORE, totalBestScore);
        // Null when no rank data has been stored.
        localRankData = PlayerPrefs.GetString(RANK_DATA, null);

        freeRepairCount = PlayerPrefs.GetInt(FREE_REPAIR_COUNT, 0);
        freeCoinCount = PlayerPrefs.GetInt(FREE_COIN_COUNT, 0);
        freeCoinStartTime = PlayerPrefs.GetString(FREE_COIN_START_TIME, "0");
        lastPlaySubLv = PlayerPrefs.GetString(LAST_PLAY_SUB_LV, "00");
        lastPlayBigLv = PlayerPrefs.GetInt(LAST_PLAY_BIG_LV, 0);
        // A stored 0, or no entry at all, marks a newly updated version;
        // updateNewUpdatedVersion(false) stores 1 to clear it.
        isNewUpdatedVersion = PlayerPrefs.GetInt(VERSION_CODE, 0) == 0;

        // Online work is deferred: the cloud sign-in waits 4 on DelayInvoke, then the notice and
        // sale checks wait a further 2.
        DelayInvoke.delayDo(
            () =>
            {
                signInIvyCloud();
                DelayInvoke.delayDo(
                    () =>
                    {
                        checkIvyNotice();
                        checkIvyActiveSale();
                    }, 2f);
            }, 4f);        
    }

    public static void signInIvyCloud()
    {
        // The handler is declared first and assigned afterwards so the lambda can refer to itself
        // and unsubscribe on the first sign-in event, which makes each subscription fire once.
        Action<bool, string> signInResult = null;
        signInResult = (signinState, signinData) =>
        {
            FacadeListener.OnIvySignInEvent -= signInResult;
        };

        FacadeListener.OnIvySignInEvent -= signInResult;
        FacadeListener.OnIvySignInEvent += signInResult;

        // Signs in with the device identifier supplied by Facade.
        Facade.Instance.SignInIvyCloud(Facade.Instance.GetUniqueIdentifier());
    }

    public static void checkIvyNotice()
    {
        Action<bool, string> getNotice = null;
        // With a notice, the dialog is shown with the notice text. Without one, a sale request is
        // sent only while the active-sale car is still locked. Its answer comes back through
        // OnIvyGetSalesEvent, where checkIvyActiveSale attaches its handler.
        getNotice = (noticeState, noticeData) =>
        {
            FacadeListener.OnIvyGetNoticeEvent -= getNotice;
            XGlobal.hasNotice = noticeState;
            if (noticeState)
            {
                MsgFacade.sendMsg(MsgFacade.MsgType.ShowNoticeDlg, noticeData, null);
            }
            else
            {
                if (!isCarUnlocked(XGlobal.XReadOnly.ACTIVE_SALE_CAR_IDX))
                {
                    Facade.Instance.RequestIvySales(1, LANG_CODE.CHINESE, true);
                }
            }
        };

        FacadeListener.OnIvyGetNoticeEvent -= getNotice;
        FacadeListener.OnIvyGetNoticeEvent += getNotice;

        Facade.Instance.RequestIvyNotice();
    }

    public static void checkIvyActiveSale()
    {
        Action<bool, string> getSale = null;
        // Only logs the sales result. Unlike the sign-in and notice handlers, this one does not
        // remove itself, and this method sends no request.
        getSale = (state, data) =>
        {
            Debug.Log("GetSales, state: " + state + ", data: " + data);
        };

        FacadeListener.OnIvyGetSalesEvent -= getSale;
        FacadeListener.OnIvyGetSalesEvent += getSale;
    }

    /// <summary>
    /// Changes only the in-memory volume and on flag; nothing is stored until saveAudioSet runs. A
    /// volume under 0.05, e.g. 0.04, turns music off, and 0.05 or more turns it on.
    /// </summary>
    public static void updateMusicVol(float vol)
    {
        musicVolume = vol;
        if (vol < 0.05)
        {
            musicOn = false;
        }
        else
        {
            musicOn = true;
        }
    }

    /// <summary>
    /// Same rule as updateMusicVol, applied to sound effects.
    /// </summary>
    public static void updateSoundVol(float vol)
    {
        soundVolume = vol;
        if (vol < 0.05)
        {
            soundOn = false;
        }
        else
        {
            soundOn = true;
        }
    }

    /// <summary>
    /// Writes the four audio values to PlayerPrefs and passes the on/off flags to AudioPlayer. Call
    /// it after updateMusicVol or updateSoundVol to store and apply their changes.
    /// </summary>
    public static void saveAudioSet()
    {
        PlayerPrefs.SetFloat(MUSIC_VOL, musicVolume);
        PlayerPrefs.SetFloat(SOUND_VOL, soundVolume);

        PlayerPrefs.SetInt(MUSIC_ON, boolToInt(musicOn));
        PlayerPrefs.SetInt(SOUND_ON, boolToInt(soundOn));

        AudioPlayer.instance.updateMusicState(musicOn);
        AudioPlayer.instance.updateSoundState(soundOn);
    }

    /// <summary>
    /// Values set through PlayerPrefs here and elsewhere stay in memory until this call writes them
    /// to disk.
    /// </summary>
    public static void save()
    {
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Stores time only when it beats the record, and with no record (0) any time is kept. For
    /// Elimination matches a larger time wins; for every other match type a smaller one wins.
    /// Example: a record of 40.5 and a non-Elimination run of 38.2 replaces it and counts one
    /// RewriteRecord; a first clear is stored without that count.
    /// </summary>
    public static void updateLevelBestTime(int bigLv, int subLv, float time)
    {
        float bestTime = getLevelBestTime(bigLv, subLv);
        if (bestTime == 0
            || (time < bestTime && XGlobal.instance.curCfgMatch.type != XGameConfigs.MatchType.Elimination)
            || (time > bestTime && XGlobal.instance.curCfgMatch.type == XGameConfigs.MatchType.Elimination))
        {
            // The overall best score is kept in truncated thousandths, so 38.2 becomes 38200. It
            // is lowered only when the new value is smaller, whatever the match type.
            if ((int)(time * 1000) < totalBestScore)
            {
                totalBestScore = (int)(time * 1000);
                updateTotalBestScore(totalBestScore);
            }            

            if (bestTime > 0)
            {
                XGlobal.instance.updateAchieve(XGameConfigs.MissionType.RewriteRecord, 1);
                XGlobal.instance.updateTask(XGameConfigs.MissionType.RewriteRecord, 1);
            }
            
            // The key joins both indices as text, e.g. big level 2 and sub level 3 give
            // "BestTime23".
            PlayerPrefs.SetFloat(BEST_TIME + bigLv + subLv, time);
        }
    }

    public static float getLevelBestTime(int bigLv, int subLv)
    {
        // A result of 0 means no time has been recorded for that level.
        return PlayerPrefs.GetFloat(BEST_TIME + bigLv + subLv, 0f);
    }

    private static bool intToBool(int value)
    {
        // Any positive int counts as true; 0 and negative values count as false.
        if (value > 0)
            return true;

        return false;
    }

    private static int boolToInt(bool state)
    {
        if (state)
            return 1;

        return 0;
    }

    public static void updateShockState(bool state)
    {
        shockState = state;
        PlayerPrefs.SetInt(SHAKE_SWITH, boolToInt(state));
    }

    public static void updateBlurState(bool state)
    {
        blurState = state;
        PlayerPrefs.SetInt(BLUR_SWITH, boolToInt(state));
    }

    public static void updateCurCarIdx(int idx)
    {
        curCarIdx = idx;
        PlayerPrefs.SetInt(CUR_CAR_IDX, idx);
    }

    /// <summary>
    /// Task and achievement counts, including the one for the car's range, rise only when a locked
    /// car becomes unlocked, so repeated unlocks are not counted twice. Car 0 gets no tip. The
    /// stored flag is written in every case, so passing false locks the car again.
    /// </summary>
    public static void updateCarUnlocked(int idx, bool unlock)
    {
        if (unlock && !isCarUnlocked(idx))
        {
            XGlobal.instance.updateTask(XGameConfigs.MissionType.TotalCar, 1);
            XGlobal.instance.updateAchieve(XGameConfigs.MissionType.TotalCar, 1);

            // idx must be a valid index into the configured cars array.
            switch (XGameConfigs.instance.cars[idx].carRangeId)
            {
                case XGameConfigs.CarRange.A:
                    {
                        XGlobal.instance.updateTask(XGameConfigs.MissionType.ARangeCar, 1);
                        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.ARangeCar, 1);
                        break;
                    }

                case XGameConfigs.CarRange.B:
                    {
                        XGlobal.instance.updateTask(XGameConfigs.MissionType.BRangeCar, 1);
                        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.BRangeCar, 1);
                        break;
                    }

                case XGameConfigs.CarRange.C:
                    {
                        XGlobal.instance.updateTask(XGameConfigs.MissionType.CRangeCar, 1);
                        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.CRangeCar, 1);
                        break;
                    }

                case XGameConfigs.CarRange.D:
                    {
                        XGlobal.instance.updateTask(XGameConfigs.MissionType.DRangeCar, 1);
                        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.DRangeCar, 1);
                        break;
                    }
                case XGameConfigs.CarRange.S:
                    {
                        XGlobal.instance.updateTask(XGameConfigs.MissionType.SRangeCar, 1);
                        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.SRangeCar, 1);
                        break;
                    }
            }

            if (idx != 0)
                TipManager.showTip(TipManager.TipMode.GetCar, idx);
        }

        PlayerPrefs.SetInt(CAR_UNLOCKED + idx, boolToInt(unlock));
    }

    public static bool isCarUnlocked(int idx)
    {
        return intToBool(PlayerPrefs.GetInt(CAR_UNLOCKED + idx, 0));
    }

    /// <summary>
    /// Positive amounts show a tip with the amount in place of {tmp}; negative amounts are spent
    /// without a tip. The balance is then clamped at SALT and stored as a float.
    /// </summary>
    public static void updateGold(float addNum)
    {
        if (addNum > 0f)
            TipManager.showTip(TipManager.TipMode.Normal, XGlobal.XReadOnly.GET_COIN_TIP.Replace("{tmp}", addNum.ToString()));

        gold += addNum;
        if (gold < SALT)
            gold = SALT;

        PlayerPrefs.SetFloat(GOLD, gold);
    }

    /// <summary>
    /// Same flow as updateGold, using the diamond tip text.
    /// </summary>
    public static void updateDiamond(float addNum)
    {
        if (addNum > 0f)
            TipManager.showTip(TipManager.TipMode.Normal, XGlobal.XReadOnly.GET_DIAMOND_TIP.Replace("{tmp}", addNum.ToString()));

        diamond += addNum;
        if (diamond < SALT)
            diamond = SALT;

        PlayerPrefs.SetFloat(DIAMOND, diamond);
    }

    /// <summary>
    /// Upgrade levels are stored per car under separate keys, exactly as given, and read back as 0
    /// when never set.
    /// </summary>
    public static void updateCarTopSpeedLevel(int carIdx, int level)
    {
        PlayerPrefs.SetInt(CAR_TOP_SPEED_LEVEL + carIdx, level);
    }

    public static void updateCarAccLevel(int carIdx, int level)
    {
        PlayerPrefs.SetInt(CAR_ACC_LEVEL + carIdx, level);
    }

    public static void updateCarNosSpeedLevel(int carIdx, int level)
    {
        PlayerPrefs.SetInt(CAR_NOS_SPEED_LEVEL + carIdx, level);
    }

    public static void updateCarHandleLevel(int carIdx, int level)
    {
        PlayerPrefs.SetInt(CAR_HANDLE_LEVEL + carIdx, level);
    }

    public static int getCarTopSpeedLevel(int carIdx)
    {
        return PlayerPrefs.GetInt(CAR_TOP_SPEED_LEVEL + carIdx, 0);
    }

    public static int getCarAccLevel(int carIdx)
    {
        return PlayerPrefs.GetInt(CAR_ACC_LEVEL + carIdx, 0);
    }

    public static int getCarNosSpeedLevel(int carIdx)
    {
        return PlayerPrefs.GetInt(CAR_NOS_SPEED_LEVEL + carIdx, 0);
    }

    public static int getCarHandleLevel(int carIdx)
    {
        return PlayerPrefs.GetInt(CAR_HANDLE_LEVEL + carIdx, 0);
    }

    public static bool isBigLevelUnlocked(int bigLv)
    {
        return intToBool(PlayerPrefs.GetInt(LEVEL_UNLOCK + bigLv, 0));
    }

    /// <summary>
    /// Writes the flag first. An unlock of big level 1 to 4 then reports the matching UnlockLevel2
    /// to UnlockLevel5 mission, whose names count from 1. Other indices, including 0, only store
    /// the flag. Each unlock call reports again, even for a level that is already unlocked.
    /// </summary>
    public static void updateBigLevelUnlocked(int bigLv, bool unlock)
    {
        PlayerPrefs.SetInt(LEVEL_UNLOCK + bigLv, boolToInt(unlock));

        if (unlock)
        {
            switch(bigLv)
            {
                case 1:
                    {
                        XGlobal.instance.updateTask(XGameConfigs.MissionType.UnlockLevel2, 1);
                        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.UnlockLevel2, 1);
                        break;
                    }

                case 2:
                    {
                        XGlobal.instance.updateTask(XGameConfigs.MissionType.UnlockLevel3, 1);
                        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.UnlockLevel3, 1);
                        break;
                    }

                case 3:
                    {
                        XGlobal.instance.updateTask(XGameConfigs.MissionType.UnlockLevel4, 1);
                        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.UnlockLevel4, 1);
                        break;
                    }

                case 4:
                    {
                        XGlobal.instance.updateTask(XGameConfigs.MissionType.UnlockLevel5, 1);
                        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.UnlockLevel5, 1);
                        break;
                    }
            }
        }
    }

    public static void updateCarCurColor(int carIdx, int colorIdx)
    {
        PlayerPrefs.SetInt(CAR_CUR_COLOR + carIdx, colorIdx);
    }

    public static int getCarCurColor(int carIdx)
    {
        // -1 means no colour has been chosen for that car.
        return PlayerPrefs.GetInt(CAR_CUR_COLOR + carIdx, -1);
    }

    /// <summary>
    /// Only a higher star count than the stored one changes anything, so replays that earn fewer
    /// stars are ignored. The gain is added to totalStar and to the big level's total, and is
    /// reported as TotalStar progress.
    /// </summary>
    public static void updateSubLevelStar(int bigLv, int subLv, int starCount)
    {
        int oldStarCount = PlayerPrefs.GetInt(SUB_LEVEL_STAR + bigLv + subLv, 0);
        if (starCount > oldStarCount)
        {
            PlayerPrefs.SetInt(SUB_LEVEL_STAR + bigLv + subLv, starCount);
            totalStar += (starCount - oldStarCount);

            XGameConfigs.MatchLevel[] matchLevels = XGameConfigs.instance.matchLevels;
            int pOldBigLevelStar = getBigLevelStar(bigLv);
            // Each match gives at most 3 stars, so a big level with 5 matches tops out at 15.
            int maxBigLvStar = matchLevels[bigLv].matches.Length * 3;

            // 全部三星
            if (pOldBigLevelStar < maxBigLvStar && pOldBigLevelStar + starCount - oldStarCount >= maxBigLvStar)
            {
                // Fires only on the update that reaches the maximum. Example: with 13 stored, a
                // sub level going from 1 to 3 stars makes 15 of 15 and counts that big level's
                // Perfect mission once.
                switch (bigLv)
                {
                    case 0:
                        {
                            XGlobal.instance.updateTask(XGameConfigs.MissionType.PerfectLevel1, 1);
                            XGlobal.instance.updateAchieve(XGameConfigs.MissionType.PerfectLevel1, 1);
                            break;
                        }

                    case 1:
                        {
                            XGlobal.instance.updateTask(XGameConfigs.MissionType.PerfectLevel2, 1);
                            XGlobal.instance.updateAchieve(XGameConfigs.MissionType.PerfectLevel2, 1);
                            break;
                        }

                    case 2:
                        {
                            XGlobal.instance.updateTask(XGameConfigs.MissionType.PerfectLevel3, 1);
                            XGlobal.instance.updateAchieve(XGameConfigs.MissionType.PerfectLevel3, 1);
                            break;
                        }

                    case 3:
                        {
                            XGlobal.instance.updateTask(XGameConfigs.MissionType.PerfectLevel4, 1);
                            XGlobal.instance.updateAchieve(XGameConfigs.MissionType.PerfectLevel4, 1);
                            break;
                        }

                    case 4:
                        {
                            XGlobal.instance.updateTask(XGameConfigs.MissionType.PerfectLevel5, 1);
                            XGlobal.instance.updateAchieve(XGameConfigs.MissionType.PerfectLevel5, 1);
                            break;
                        }
                }
                
            }

            PlayerPrefs.SetInt(TOTAL_STAR, totalStar);
            PlayerPrefs.SetInt(BIG_LEVEL_STAR + bigLv, pOldBigLevelStar + starCount - oldStarCount);

            // Scans big levels from the last one down, unlocks each locked level whose
            // unlockStarNum has been reached, and raises the stored highest big level when a
            // higher one opens. Example: 30 stars with thresholds 0, 20 and 45 opens level 1 if it
            // is locked and leaves level 2 shut.
            int curMaxBigLevel = getCurMaxBigLv();
            for (int i = matchLevels.Length - 1; i >= 0; --i)
            {
                if (!isBigLevelUnlocked(i) && totalStar >= matchLevels[i].unlockStarNum)
                {
                    updateBigLevelUnlocked(i, true);
                    if (i > curMaxBigLevel)
                    {
                        curMaxBigLevel = i;
                        updateCurMaxBigLv(i);
                    }
                }
            }

            XGlobal.instance.updateTask(XGameConfigs.MissionType.TotalStar, starCount - oldStarCount);
            XGlobal.instance.updateAchieve(XGameConfigs.MissionType.TotalStar, starCount - oldStarCount);
        }
    }

    public static int getSubLevelStar(int bigLv, int subLv)
    {
        return PlayerPrefs.GetInt(SUB_LEVEL_STAR + bigLv + subLv, 0);
    }

    public static int getBigLevelStar(int bigLv)
    {
        return PlayerPrefs.GetInt(BIG_LEVEL_STAR + bigLv, 0);
    }

    public static void updateControlMode(ControlMode mode)
    {
        // Stores the enum as its int, so PC is saved as 2, which init reads back as Tilt.
        controlMode = mode;
        PlayerPrefs.SetInt(CONTROL_MODE, (int)mode);
    }

    public static void updateForceGuide(bool has)
    {
        hasForceGuide = has;
        PlayerPrefs.SetInt(FORCE_GUIDE, boolToInt(has));
    }

    public static int getCurMaxBigLv()
    {
        return PlayerPrefs.GetInt(CUR_MAX_BIG_LV, 0);
    }

    public static void updateCurMaxBigLv(int bigLv)
    {
        PlayerPrefs.SetInt(CUR_MAX_BIG_LV, bigLv);
    }

    public static void updateLastPlaySubLv(int bigLv, int subLv)
    {
        // Joins the two indices as text, e.g. 2 and 5 store "25"; a two-digit index makes a longer
        // string.
        lastPlaySubLv = bigLv.ToString() + subLv.ToString();
        PlayerPrefs.SetString(LAST_PLAY_SUB_LV, lastPlaySubLv);
    }

    public static void updateLastPlayBigLv(int bigLv)
    {
        lastPlayBigLv = bigLv;
        PlayerPrefs.SetInt(LAST_PLAY_BIG_LV, bigLv);
    }

    public static void startMaintainCar(int carIdx)
    {
        // Ticks are 100-nanosecond units, so dividing by 10,000,000 gives whole seconds since the
        // start of 1970 as converted through the current time zone. The value is saved as text
        // because PlayerPrefs has no long type.
        long timeS = (DateTime.Now.Ticks - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0)).Ticks) / 10000000;    // /10000000; 精细到second
        PlayerPrefs.SetString(CAR_MAINTAIN_START_TIME + carIdx, timeS.ToString());
    }

    public static long getCarStartMaintainTime(int carIdx)
    {
        // Returns 0 when maintenance never started; long.Parse throws on text that is not a
        // number.
        return long.Parse(PlayerPrefs.GetString(CAR_MAINTAIN_START_TIME + carIdx, "0"));
    }

    public static void updateCarReducedMaintainNum(int carIdx, int reducedMaintainNum)
    {
        // Adds the change to the stored count and clamps the result to the range 0 to
        // MAX_MAINTAIN_NUM. Reaching 0 also writes 0 under the start-time key.
        reducedMaintainNum += getCarReducedMaintainNum(carIdx);
        if (reducedMaintainNum <= 0)
        {
            reducedMaintainNum = 0;
            PlayerPrefs.SetFloat(CAR_MAINTAIN_START_TIME + carIdx, 0);
        }
        else if (reducedMaintainNum > XGlobal.XReadOnly.MAX_MAINTAIN_NUM)
        {
            reducedMaintainNum = XGlobal.XReadOnly.MAX_MAINTAIN_NUM;
        }
        PlayerPrefs.SetInt(CAR_MAINTAIN_NUM + carIdx, reducedMaintainNum);
    }

    public static int getCarReducedMaintainNum(int carIdx)
    {
        return PlayerPrefs.GetInt(CAR_MAINTAIN_NUM + carIdx, 0);
    }

    public static int getMissionProgress(XGameConfigs.MissionType mission, MissionDlg.ContentType dlgType, int idx)
    {
        // The progress key joins dialog type, mission type and index in that order. Reward keys
        // put the mission type first, so the two kinds of entry are stored under different keys.
        return PlayerPrefs.GetInt(dlgType.ToString() + mission.ToString() + idx, 0);
    }

    public static void updateMissionProgress(XGameConfigs.MissionType mission, MissionDlg.ContentType dlgType, int idx, int addNum)
    {
        int num = getMissionProgress(mission, dlgType, idx) + addNum;
        // Negative changes can lower progress, but never below 0.
        if (num <= 0)
            num = 0;
        PlayerPrefs.SetInt(dlgType.ToString() + mission.ToString() + idx, num);
    }

    public static bool isMissionRewardGetted(XGameConfigs.MissionType mission, MissionDlg.ContentType dlgType, int idx)
    {
        return intToBool(PlayerPrefs.GetInt(mission.ToString() + dlgType.ToString() + idx, 0));
    }

    public static void updateMissionRewardGetted(XGameConfigs.MissionType mission, MissionDlg.ContentType dlgType, int idx, bool state)
    {
        PlayerPrefs.SetInt(mission.ToString() + dlgType.ToString() + idx, boolToInt(state));

        // Marking a reward as taken makes XGlobal recheck mission progress.
        if (state)
        {
            XGlobal.instance.checkMissionProgress();
        }
    }

    public static string getDayTaskIdx()
    {
        // Empty when nothing is stored; callers parse the text they saved through setDayTaskIdx.
        return PlayerPrefs.GetString(DAY_TASK_DATA, string.Empty);
    }

    public static void setDayTaskIdx(string taskData)
    {
        PlayerPrefs.SetString(DAY_TASK_DATA, taskData);
    }

    /// <summary>
    /// Compares today with the stored "year,dayOfYear" pair, and the "0,0" default makes a first
    /// run count as new. A day is new only when it is later in calendar order, e.g. day 40 after a
    /// stored day 39 of the same year. Only then is today stored, so setting the clock back keeps
    /// the old pair.
    /// </summary>
    private static void checkNewDay()
    {
        isNewDay = true;

        string[] strs = PlayerPrefs.GetString(LAST_DAY, "0,0").Split(',');
        int lastYear = int.Parse(strs[0]);
        int lastDayOfYear = int.Parse(strs[1]);

        DateTime today = DateTime.Now;
        int curYear = today.Year;
        int curDayOfYear = today.DayOfYear;
        if (curYear < lastYear || (curYear == lastYear && curDayOfYear <= lastDayOfYear))
        {
            isNewDay = false;
        }

        if (isNewDay)
        {
            PlayerPrefs.SetString(LAST_DAY, curYear + "," + curDayOfYear);
        }
    }

    /// <summary>
    /// Pass false once the reward is claimed: that advances loginDay and stores today, so an init
    /// on a later day grants the reward again. Passing true only sets the flag.
    /// </summary>
    public static void updateLoginReward(bool hasReward)
    {
        hasLoginReward = hasReward;

        // check login day.
        if (!hasReward)
        {
            loginDay++;
            PlayerPrefs.SetInt(LOGIN_DAY, loginDay);
            PlayerPrefs.SetString(LOGIN_DATE, DateTime.Today.ToString("s"));
        }
    }

    public static void updateDriverName(string name)
    {
        PlayerPrefs.SetString(DRIVER_NAME, name);
    }

    public static string getDriverName()
    {
        // Fallback name returned when none has been stored.
        return PlayerPrefs.GetString(DRIVER_NAME, "NoneYsk");
    }

    public static bool isColorUnlocked(int carIdx, int colorIdx)
    {
        // GetInt without a default returns 0, so colours never stored read as locked.
        return intToBool(PlayerPrefs.GetInt(PAINT_COLOR + carIdx + colorIdx));
    }

    public static void updateColorUnlocked(int carIdx, int colorIdx, bool unlock)
    {
        PlayerPrefs.SetInt(PAINT_COLOR + carIdx + colorIdx, boolToInt(unlock));
    }

    /// <summary>
    /// Stores the level and reports the mission numbered one above it: level 0 counts Vip1, through
    /// level 4 counting Vip5. Other values, such as the -1 default, report nothing.
    /// </summary>
    public static void updateVipLevel(int lv)
    {
        vipLv = lv;
        PlayerPrefs.SetInt(VIP_LEVEL, lv);

        switch(lv)
        {
            case 0:
                {
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.Vip1, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Vip1, 1);
                    break;
                }

            case 1:
                {
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.Vip2, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Vip2, 1);
                    break;
                }

            case 2:
                {
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.Vip3, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Vip3, 1);
                    break;
                }

            case 3:
                {
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.Vip4, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Vip4, 1);
                    break;
                }

            case 4:
                {
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.Vip5, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Vip5, 1);
                    break;
                }
        }
    }

    public static void updateCarFullLv(int carIdx, bool full)
    {
        // Each call with full set to true reports the FullLevelCar mission again, because no
        // earlier state is checked.
        PlayerPrefs.SetInt(CAR_FULL_LEVEL + carIdx, boolToInt(full));

        if (full)
        {
            XGlobal.instance.updateAchieve(XGameConfigs.MissionType.FullLevelCar, 1);
            XGlobal.instance.updateTask(XGameConfigs.MissionType.FullLevelCar, 1);
        }
    }

    public static bool isCarFullLv(int carIdx)
    {
        return intToBool(PlayerPrefs.GetInt(CAR_FULL_LEVEL + carIdx, 0));
    }

    public static bool loginRewardCar(int loginDay)
    {
        // Per-login-day flag, false when never stored.
        return intToBool(PlayerPrefs.GetInt(LOGIN_REWARD_CAR + loginDay, 0));
    }

    public static void updateLoginRewardCar(int loginDay, bool rewardCar)
    {
        PlayerPrefs.SetInt(LOGIN_REWARD_CAR + loginDay, boolToInt(rewardCar));
    }

    /// <summary>
    /// 主动解锁
    /// </summary>
    /// <param name="bigLv"></param>
    /// <param name="forceUnlock"></param>
    public static void updateBigLevelForceUnlocked(int bigLv, bool forceUnlock)
    {
        PlayerPrefs.SetInt(BIG_LV_FORCE_UNLOCK + bigLv, boolToInt(forceUnlock));
    }

    public static bool isBigLevelForceUnlocked(int bigLv)
    {
        return intToBool(PlayerPrefs.GetInt(BIG_LV_FORCE_UNLOCK + bigLv, 0));
    }

    public static bool isHightQuality()
    {
        // Defaults to 1, so quality reads as high until it is stored as off.
        return intToBool(PlayerPrefs.GetInt(HIGH_QUALITY, 1));
    }

    public static void updateHighQuality(bool high)
    {
        PlayerPrefs.SetInt(HIGH_QUALITY, boolToInt(high));
    }

    public static void updateFirstStartTime()
    {
        // Same seconds calculation as startMaintainCar. init calls this only when
        // getFirstStartTime returns the -1 default.
        long st = (DateTime.Now.Ticks - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0)).Ticks) / 10000000;    // /10000000; 精细到second
        PlayerPrefs.SetString(FIRST_START_TIME, st.ToString());
    }

    public static long getFirstStartTime()
    {
        return long.Parse(PlayerPrefs.GetString(FIRST_START_TIME, "-1"));
    }

    public static void updateFreeAd(bool state)
    {
        // Hides the rewarded ad only when the flag changes from off to on.
        if (!hasFreeAd && state)
        {
            Facade.Instance.HideAd(AD_MODE.REWARDED_AD);
        }
        hasFreeAd = state;
        PlayerPrefs.SetInt(FREE_AD, boolToInt(state));
    }

    public static bool hasFaceBookReward()
    {
        // Defaults to 1, so the reward counts as available until it is stored otherwise.
        return intToBool(PlayerPrefs.GetInt(FACE_BOOK_GETTED, 1));
    }

    public static void updateFaceBookReward(bool state)
    {
        PlayerPrefs.SetInt(FACE_BOOK_GETTED, boolToInt(state));
    }

    public static void updateCamMode(int mode)
    {
        camMode = mode;
        PlayerPrefs.SetInt(CAMERA_MODE, mode);
    }

    public static void updateTotalBestScore(int time)
    {
        // The caller passes a score in thousandths of a second, as updateLevelBestTime computes
        // it.
        totalBestScore = time;
        PlayerPrefs.SetInt(TOTAL_BEST_SCORE, time);
    }

    public static void updateCarGiftState(int giftIdx, bool has)
    {
        PlayerPrefs.SetInt(CAR_GIFT_STATE + giftIdx, boolToInt(has));
    }

    public static bool getCarGiftState(int giftIdx)
    {
        // The result is recomputed from car unlocks and written back on every call. Gift 0 is
        // available exactly while car 6 is locked, and gift 1 while any of cars 14, 15 and 16 is
        // locked; e.g. 14 and 15 unlocked with 16 still locked leaves gift 1 available. Other
        // indices keep the stored flag, which defaults to available.
        bool has = intToBool(PlayerPrefs.GetInt(CAR_GIFT_STATE + giftIdx, 1));
        if (has)
        {
            switch (giftIdx)
            {
                case 0:
                    {
                        if (isCarUnlocked(6))
                            has = false;
                        break;
                    }

                case 1:
                    {
                        if (isCarUnlocked(14) && isCarUnlocked(15) && isCarUnlocked(16))
                            has = false;
                        break;
                    }
            }
        }
        else
        {
            switch(giftIdx)
            {
                case 0:
                    {
                        if (!isCarUnlocked(6))
                            has = true;
                        break;
                    }

                case 1:
                    {
                        if (!isCarUnlocked(14) || !isCarUnlocked(15) || !isCarUnlocked(16))
                            has = true;
                        break;
                    }
            }
        }

        updateCarGiftState(giftIdx, has);

        return has;
    }
    
    public static void updateLocalRankData(string data)
    {
        localRankData = data;
        PlayerPrefs.SetString(RANK_DATA, data);
    }

    public static void startFreeCoinTime()
    {
        // Records the start time in seconds, caches its text and counts one more use in
        // freeCoinCount.
        long st = (DateTime.Now.Ticks - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0)).Ticks) / 10000000;        // /10000000; 精细到second
        freeCoinStartTime = st.ToString();
        PlayerPrefs.SetString(FREE_COIN_START_TIME, freeCoinStartTime);
        updateFreeCoinCount(1);
    }

    public static long getFreeCoinStartTime()
    {
        // Parses the cached text, not PlayerPrefs, so the value is 0 until the first start.
        return long.Parse(freeCoinStartTime);
    }

    private static void updateFreeCoinCount(int addNum)
    {
        // Changes are clamped at 0 and then stored.
        freeCoinCount += addNum;
        if (freeCoinCount < 0)
            freeCoinCount = 0;

        PlayerPrefs.SetInt(FREE_COIN_COUNT, freeCoinCount);
    }

    public static void updateFreeRepairCount(int addNum)
    {
        // Same clamp-at-0 rule as the free coin count.
        freeRepairCount += addNum;
        if (freeRepairCount < 0)
            freeRepairCount = 0;

        PlayerPrefs.SetInt(FREE_REPAIR_COUNT, freeRepairCount);
    }

    public static void updateNewUpdatedVersion(bool newUpdate)
    {
        isNewUpdatedVersion = newUpdate;
        // Stores the inverse, 0 for a new update and 1 once seen, to match the equals-0 test in
        // init.
        if (newUpdate)
        {
            PlayerPrefs.SetInt(VERSION_CODE, 0);
        }
        else
        {
            PlayerPrefs.SetInt(VERSION_CODE, 1);
        }
    }
}
