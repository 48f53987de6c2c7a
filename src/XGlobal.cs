/*
 * Holds game-wide state: a single MonoBehaviour instance that survives scene loads, plus static
 * flags and counters and nested constant, sound-index and VIP-setting types. On Awake it
 * initialises LocalDB, loads racer names and tips from JSON resources, and picks or restores the
 * day's daily task slots. Mission methods add progress through LocalDB. checkMissionProgress then
 * recounts completed and unclaimed tasks and achievements into static counters and broadcasts UI
 * messages. Static helpers send billing, free-gold, free-repair, driver-name and code-verification
 * requests to Facade and attach handlers on FacadeListener events for the results.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class XGlobal : MonoBehaviour
{
    /// <summary>
    /// 定义游戏声音索引
    /// </summary>
    public enum GameSound
    {
        RaceStart = 0,
        Passby_car_horn = 1,
        Passby_car = 2,
        sfx_result_count = 3,
        sfx_finish_lose = 4,
        sfx_finish_win = 5,
        voice_crash_no_good = 6,
        voice_crash_thatisgonnahur = 7,
        voice_crash_thatisgonnahur2 = 8,
        /// <summary>
        /// No explicit value is given, so this takes 9, the next number after 8.
        /// </summary>
        voice_crash_wipe_our,
        voice_fly = 10,
        voice_good_1 = 11,
        voice_good_2 = 12,
        voice_unbelievebal = 13,
        /// <summary>
        /// Also implicit, so it is 14.
        /// </summary>
        sfx_countdown_warning_loop,
    }

    /// <summary>
    /// 定义游戏常量类
    /// </summary>
    public static class XReadOnly
    {
        public const float KMH2Acc = 27.78f;
        public const float CAR_LIGHT_FRONT_DISTANCE = 150f;
        public const float CAR_LIGHT_FRONT_ANGLE = 75f;
        public const float CAR_LIGHT_REAR_DISTANCE = 100f;
        public const float CAR_LIGHT_REAR_ANGLE = 75f;
        public const float MAX_NITRO = 100f;
        public const int AI_OFFSET_MIN_X = -10;
        public const int AI_OFFSET_MAX_X = 10;
        public const float FLASH_TIME = 2f;
        public const float FLASH_INTERVAL = 0.15f;
        public const string CAR_NORMAL_LAYER = "Vehicle";
        public const string CAR_FLASH_LAYER = "Flash";
        public const string ROAD_LAYER = "Road";
        public const string ITEM_LAYER = "Item";
        public const string REGION_LAYER = "Region";
        public const string ROAD_SIDE_FLAG = "RoadSide";

        /// <summary>
        /// Kph2Mps is 1/3.6 and Mps2Kph is 3.6, so 36 km/h converts to 10 m/s and back.
        /// </summary>
        public const float Kph2Mps = 0.2777778f;
        public const float Mps2Kph = 3.6f;

        public const string GARAGE_SCENE_NAME = "Garage";
        public const float SAFE_DRIVE_TIME = 20f;
        public const float ELIMINATION_TIME = 20f;
        public static Color PLAYER_MAP_COLOR = new Color(0, 0.82f, 1f, 1);
        public static Color RACER_MAP_COLOR = Color.white;
        public const int MAX_MAINTAIN_NUM = 100;
        public const int ONE_DAY_TASK_NUM = 4;
        public const float SORT_CAR_INTERVAL = 0.2f;
        public const float CHECK_REVERSE_INTERVAL = 0.2f;
        /// <summary>
        /// The {tmp} placeholder is filled with string.Replace; updateTask and updateAchieve put
        /// the mission name into the task and achievement tips.
        /// </summary>
        public const string TASK_COMPLETE_TIP = "{tmp} Task Complete!";
        public const string ACHIEVE_COMPLETE_TIP = "{tmp} Achievement Complete!";
        public const string CAR_MAINTAIN_COMPLETE_TIP = "{tmp} Maintenance Complete!";
        public const string GET_COIN_TIP = "Get {tmp} Coins";
        public const string GET_DIAMOND_TIP = "Get {tmp} Diamonds";
        public const int VIP_DISCOUNT_TIME = 259200;
        public const string GUIDE_SCENE = "LV1_01_City_Help";
        public const string FACE_BOOK_URL = "https://www.facebook.com/example-racing-game-page/";
        public const int RANK_LIST_COUNT = 20;
        public const string RANK_TAG = "rank";
        public const string DEFAULT_PLAYER_NAME = "NoneDriver";
        public const int FREE_COIN_INTERVAL = 60 * 10;
        public const int FREE_REPAIR_RATE = 30;
        public const int MAX_FREE_COIN_COUNT = 5;
        public const int MAX_FREE_REPAIR_COUNT = 10;
        public const int ACTIVE_SALE_CAR_IDX = 9;

        public static class Path
        {
            public const string EDITOR_TEXTURES = "Assets/X/EditorTextures/";
            public const string RACE_FIELD_TEXTURES = "RaceFieldTextures/";
        }

        /// <summary>
        /// Purchase ids numbered 1 to 19 without gaps; DoBilling takes an int billing id of this
        /// kind.
        /// </summary>
        public const int BuyDiamond12 = 1;
        public const int BuyDiamond36 = 2;
        public const int BuyDiamond60 = 3;
        public const int BuyDiamond110 = 4;
        public const int BuyDiamond200 = 5;
        public const int BuyDiamond300 = 6;
        public const int BuyVipNormal = 7;
        public const int BuyVipDiscount = 8;
        public const int BuyCarGift1_3_Diamond120 = 9;
        public const int BuyCarGift2_14_15_16 = 10;
        public const int BuyCarGift3_5_6_7 = 11;
        public const int BuyCarGift4_9_10 = 12;
        public const int BuyCarGift5_12_13 = 13;
        public const int BuyActiveCar9 = 14;
        public const int BuyCar3 = 15;
        public const int BuyCar7 = 16;
        public const int BuyCar11 = 17;
        public const int BuyCar16 = 18;
        public const int BuyCar6Diamond100 = 19;
    }

    /// <summary>
    /// Has one field of each of four kinds; nothing here records which of them is in use.
    /// </summary>
    [System.Serializable]
    public class XVariant
    {
        public bool boolValue;
        public int intValue;
        public float floatValue;
        public string stringValue;
    }

    /// <summary>
    /// Set by the first XGlobal to wake; later copies destroy themselves in Awake, so once set it
    /// points to the surviving object.
    /// </summary>
    public static XGlobal instance;

    public static int curBigLv;
    public static int curSubLv;

    public string[] matchModeInfo;
    public Color[] carColors;
    public Sprite[] carRangeImg;

    [System.Serializable]
    public class VipSet
    {
        /// <summary>
        /// 任务奖励提升
        /// </summary>
        public float taskReward;
        /// <summary>
        /// 涂色免费
        /// </summary>
        public bool paintForFree;
        /// <summary>
        /// 成就奖励提升
        /// </summary>
        public float achievementReward;
        /// <summary>
        /// 升级金币提升(level/100)
        /// </summary>
        public float levelReward = 0.4f;
        /// <summary>
        /// 汽车升级费用折扣(-0.1==0.9)
        /// </summary>
        public float upgradeFeeOff = -0.2f;
        /// <summary>
        /// 汽车购买折扣(-0.1==0.9)
        /// </summary>
        public float carBuyOff = -0.1f;
        /// <summary>
        /// 车辆修理价格下降(-0.1==0.9)
        /// </summary>
        public float carDamageOff = -0.2f;
        /// <summary>
        /// 价格
        /// </summary>
        public float price = 3;
        /// <summary>
        /// 额外获取Diamond
        /// </summary>
        public int extraGetDiamond = 50;
    }

    /// <summary>
    /// Five VIP tiers by default; the serialized array can be resized in the inspector.
    /// </summary>
    public VipSet[] vipSet = new VipSet[5];
    public static int missionRewardNoGettedCount;
    public static int curCompleteAchieveCount;
    /// <summary>
    /// -1 means no unclaimed achievement. checkMissionProgress sets it to the lowest index of an
    /// achievement that is complete but unclaimed.
    /// </summary>
    public static int firstAchieveRewardNoGettedIdx=-1;
    public static int curCompleteTaskCount;

    public static bool rankGetting;
    public static bool isPlayerHappy;
    /// <summary>
    /// -1 means no car is waiting on a free repair; getFreeRepair sets it to the chosen car.
    /// </summary>
    public static int curFreeRepairCarIdx=-1;
    public static bool rankUploaded=true;
    public static bool canFreeRepair = true;
    public XGameConfigs.Match guideMatch;
    public static bool hasNotice;

    [HideInInspector]
    public XGameConfigs.Match curCfgMatch;

    private string[] firstNames;
    private string[] lastNames;

    private string[] tips;

    public static int screenW;
    public static int screenH;

    public static int beforeBillingDiamond;

    public static bool hasActiveSale;

    [HideInInspector]
    public AsyncOperation loadingOperation;

    /// <summary>
    /// Daily task slots, each an index into XGameConfigs.instance.dailyTasks; Awake creates
    /// ONE_DAY_TASK_NUM of them.
    /// </summary>
    [HideInInspector]
    public int[] taskIdxes;

    private void Awake()
    {
        // LocalDB.init runs before the duplicate check, so it runs on every XGlobal that wakes,
        // including copies that are then destroyed.
        LocalDB.init();
        // Keeps one XGlobal across scene loads: a second one logs a warning and destroys its own
        // GameObject before touching any data.
        if (instance != null)
        {
            Debug.LogWarning("Already has XGlobal object.");
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        if (XUser.instance == null)
        {
            new XUser();
        }

        // Name and tip lists come from JSON text assets under Resources/Data. NameDict holds
        // FirstName and LastName arrays; Tips holds a Tip array.
        LitJson.JsonData nameDict = LitJson.JsonMapper.ToObject<LitJson.JsonData>(Resources.Load<TextAsset>("Data/NameDict").text);
        firstNames = LitJson.JsonMapper.ToObject<string[]>(nameDict["FirstName"].ToJson());
        lastNames = LitJson.JsonMapper.ToObject<string[]>(nameDict["LastName"].ToJson());
        tips = LitJson.JsonMapper.ToObject<string[]>(LitJson.JsonMapper.ToObject<LitJson.JsonData>(Resources.Load<TextAsset>("Data/Tips").text)["Tip"].ToJson());
        string dayTaskIdxStr = string.Empty;
        taskIdxes = new int[XReadOnly.ONE_DAY_TASK_NUM];
        // On a new day or after an update, a fresh set of daily tasks is drawn and their progress
        // and claimed flags are reset. Otherwise the saved set is reloaded.
        if (LocalDB.isNewDay || LocalDB.isNewUpdatedVersion)
        {
            // Needs at least ONE_DAY_TASK_NUM entries in dailyTasks: two fixed picks plus random
            // draws from what remains.
            System.Collections.Generic.List<int> allTasks = new System.Collections.Generic.List<int>();
            for (int i = 0, curCount = XGameConfigs.instance.dailyTasks.Length; i < curCount; i++)
            {
                allTasks.Add(i);
            }

            // Slots 0 and 1 are always tasks 0 and 1. They are removed from the pool so the random
            // draws cannot repeat them.
            taskIdxes[0] = allTasks[0];
            taskIdxes[1] = allTasks[1];
            allTasks.RemoveAt(0);
            allTasks.RemoveAt(0);
            dayTaskIdxStr += 0 + ",";
            dayTaskIdxStr += 1 + ",";

            // Each chosen task gets a progress change of -9999999 to push its progress back down,
            // and its reward is marked unclaimed.
            LocalDB.updateMissionProgress(XGameConfigs.instance.dailyTasks[0].type, MissionDlg.ContentType.Task, 0, -9999999);
            LocalDB.updateMissionRewardGetted(XGameConfigs.instance.dailyTasks[0].type, MissionDlg.ContentType.Task, 0, false);

            LocalDB.updateMissionProgress(XGameConfigs.instance.dailyTasks[1].type, MissionDlg.ContentType.Task, 1, -9999999);
            LocalDB.updateMissionRewardGetted(XGameConfigs.instance.dailyTasks[1].type, MissionDlg.ContentType.Task, 1, false);

            // The remaining slots are drawn at random without repeats: Random.Range(int, int)
            // excludes its upper bound, and each drawn value is removed from the pool. With four
            // slots and tasks 0 to 9, a result could be {0,1,7,3}.
            for (int i = 2; i < XReadOnly.ONE_DAY_TASK_NUM; i++)
            {
                int idx = allTasks[Random.Range(0, allTasks.Count)];
                taskIdxes[i] = idx;
                allTasks.Remove(idx);
                dayTaskIdxStr += idx + ",";

                XGameConfigs.MissionType type = XGameConfigs.instance.dailyTasks[idx].type;

                LocalDB.updateMissionProgress(type, MissionDlg.ContentType.Task, idx, -9999999);
                LocalDB.updateMissionRewardGetted(type, MissionDlg.ContentType.Task, idx, false);
            }
            // Drops the trailing comma, so "0,1,7,3," becomes "0,1,7,3".
            dayTaskIdxStr = dayTaskIdxStr.Remove(dayTaskIdxStr.Length - 1);
            LocalDB.setDayTaskIdx(dayTaskIdxStr);

            // The version flag is cleared so that a later launch on the same day takes the reload
            // branch.
            if (LocalDB.isNewUpdatedVersion)
            {
                LocalDB.updateNewUpdatedVersion(false);
            }
        }
        else
        {
            // Parses the saved comma list. If it has fewer than ONE_DAY_TASK_NUM entries, the
            // remaining slots stay 0; extra entries are ignored.
            dayTaskIdxStr = LocalDB.getDayTaskIdx();
            string[] idxStr = dayTaskIdxStr.Split(',');
            for (int i = 0, count = idxStr.Length; i < XReadOnly.ONE_DAY_TASK_NUM; i++)
            {
                if (i < count)
                {
                    taskIdxes[i] = int.Parse(idxStr[i]);
                }
            }
        }
    }

    /// <summary>
    /// Coroutine, so it must be run with StartCoroutine. The operation is stored in the public
    /// loadingOperation field, where its progress can be read during the load. completeAction runs
    /// only if progress is above 0.9 once the yield returns.
    /// </summary>
    public IEnumerator CoLoadLevel(string levelName, System.Action completeAction = null)
    {
        loadingOperation = Application.LoadLevelAsync(levelName);
        yield return loadingOperation;
        if (loadingOperation.progress > 0.9f)
        {
            if (completeAction != null)
                completeAction();
        }
    }

    /// <summary>
    /// Picks one random first name and one random last name. An empty list gives an empty part, so
    /// two empty lists give a single space.
    /// </summary>
    public string generateRacerName()
    {
        string firstName = string.Empty;
        if (firstNames.Length > 0)
        {
            firstName = firstNames[Random.Range(0, firstNames.Length)];
        }
        string lastName = string.Empty;
        if (lastNames.Length > 0)
        {
            lastName = lastNames[Random.Range(0, lastNames.Length)];
        }
        return firstName + " " + lastName;
    }

    /// <summary>
    /// Expects at least one tip: with an empty array, Random.Range(0, 0) returns 0 and the indexing
    /// throws.
    /// </summary>
    public string generateTips()
    {
        return tips[Random.Range(0, tips.Length)];
    }

    /// <summary>
    /// Unloads unused assets first, then forces a managed garbage collection; both are costly
    /// calls.
    /// </summary>
    public static void gc()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// A car counts as fully upgraded only when all four stat levels (top speed, acceleration,
    /// nitro speed, handling) have reached the number of entries in its upgradePrices. Any one
    /// level below that returns false.
    /// </summary>
    public bool isCarUpgradeFull(int carIdx)
    {
        int count = XGameConfigs.instance.cars[carIdx].upgradePrices.Length;
        if (LocalDB.getCarTopSpeedLevel(carIdx) < count)
            return false;

        if (LocalDB.getCarAccLevel(carIdx) < count)
            return false;

        if (LocalDB.getCarNosSpeedLevel(carIdx) < count)
            return false;

        if (LocalDB.getCarHandleLevel(carIdx) < count)
            return false;

        return true;
    }

    /// <summary>
    /// Stores a value derived from the current diamond count in beforeBillingDiamond, reports a
    /// StartBilling event with the id, then passes the id to Facade.DoBilling.
    /// </summary>
    public static void DoBilling(int billingId)
    {
        beforeBillingDiamond = (int)(LocalDB.diamond + 928746f);
        Facade.Instance.onEvent("StartBilling", "State", "billingId," + billingId);
        Facade.Instance.DoBilling(billingId);
    }

    /// <summary>
    /// Recounts completed daily tasks, completed achievements and completed-but-unclaimed rewards
    /// from LocalDB, then broadcasts so the UI can refresh. The static counters are reset first, so
    /// results never build up across calls.
    /// </summary>
    public void checkMissionProgress()
    {
        curCompleteTaskCount = 0;
        curCompleteAchieveCount = 0;
        missionRewardNoGettedCount = 0;
        firstAchieveRewardNoGettedIdx = -1;

        //task
        XGameConfigs.MissionSet set;
        // A task counts as complete when its progress is at or above completeNum; only complete
        // tasks can add to the unclaimed count.
        for (int i = 0, count = taskIdxes.Length; i < count; i++)
        {
            set = XGameConfigs.instance.dailyTasks[taskIdxes[i]];
            if (LocalDB.getMissionProgress(set.type, MissionDlg.ContentType.Task, taskIdxes[i]) >= set.completeNum)
            {
                ++curCompleteTaskCount;

                if (!LocalDB.isMissionRewardGetted(set.type, MissionDlg.ContentType.Task, taskIdxes[i]))
                {
                    ++missionRewardNoGettedCount;
                }
            }
        }

        //achievement
        for (int i = 0, count = XGameConfigs.instance.achievements.Length; i < count; i++)
        {
            set = XGameConfigs.instance.achievements[i];
            if (LocalDB.getMissionProgress(set.type, MissionDlg.ContentType.Achieve, i) >= set.completeNum)
            {
                ++curCompleteAchieveCount;

                if (!LocalDB.isMissionRewardGetted(set.type, MissionDlg.ContentType.Achieve, i))
                {
                    ++missionRewardNoGettedCount;
                    // The loop runs in ascending order, so this keeps the lowest index of a
                    // completed achievement that is still unclaimed.
                    if (firstAchieveRewardNoGettedIdx == -1)
                    {
                        firstAchieveRewardNoGettedIdx = i;
                    }
                }

            }
        }

        MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNewMissionRewardTip);
        MsgFacade.sendMsg(MsgFacade.MsgType.MissionDlgScrollToReward);

        // Writes the completed-task count into the CompleteTask progress kept under slot 0's task
        // index. The -999 change first pulls that progress down, then curCompleteTaskCount is
        // added; for example, 3 completed tasks add 3 after the drop.
        LocalDB.updateMissionProgress(XGameConfigs.MissionType.CompleteTask, MissionDlg.ContentType.Task, taskIdxes[0], -999);
        LocalDB.updateMissionProgress(XGameConfigs.MissionType.CompleteTask, MissionDlg.ContentType.Task, taskIdxes[0], curCompleteTaskCount);
    }

    /// <summary>
    /// Adds addNum to every daily slot whose task has this type. A slot at or past completeNum
    /// afterwards triggers a full recount and, while its reward is unclaimed, a completion tip. The
    /// tip shows on each such call, not only when the threshold is first crossed.
    /// </summary>
    public void updateTask(XGameConfigs.MissionType type, int addNum)
    {

        for (int i = 0; i < XReadOnly.ONE_DAY_TASK_NUM; i++)
        {
            if (XGameConfigs.instance.dailyTasks[taskIdxes[i]].type == type)
            {
                LocalDB.updateMissionProgress(type, MissionDlg.ContentType.Task, taskIdxes[i], addNum);

                if (LocalDB.getMissionProgress(type, MissionDlg.ContentType.Task, taskIdxes[i]) >= XGameConfigs.instance.dailyTasks[taskIdxes[i]].completeNum)
                {
                    checkMissionProgress();

                    if (!LocalDB.isMissionRewardGetted(type, MissionDlg.ContentType.Task, taskIdxes[i]))
                    {
                        TipManager.showTip(TipManager.TipMode.Normal, XReadOnly.TASK_COMPLETE_TIP.Replace("{tmp}", XGameConfigs.instance.dailyTasks[taskIdxes[i]].missionName));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds addNum to each achievement of this type and recounts after every one. The tip shows
    /// whenever that achievement is complete and unclaimed.
    /// </summary>
    public void updateAchieve(XGameConfigs.MissionType type, int addNum)
    {
        for (int i = 0, count = XGameConfigs.instance.achievements.Length; i < count; i++)
        {
            if (XGameConfigs.instance.achievements[i].type == type)
            {
                LocalDB.updateMissionProgress(type, MissionDlg.ContentType.Achieve, i, addNum);
                checkMissionProgress();

                if (!LocalDB.isMissionRewardGetted(type, MissionDlg.ContentType.Achieve, i) && 
                    LocalDB.getMissionProgress(type, MissionDlg.ContentType.Achieve, i) >= XGameConfigs.instance.achievements[i].completeNum)
                {
                    TipManager.showTip(TipManager.TipMode.Normal, XReadOnly.ACHIEVE_COMPLETE_TIP.Replace("{tmp}", XGameConfigs.instance.achievements[i].missionName));
                }
            }
        }
    }

    /// <summary>
    /// Returns the index of the first achievement with this type. With no match it returns 0, the
    /// same result as a match at index 0.
    /// </summary>
    public int getAchieveMissionTypeIdx(XGameConfigs.MissionType type)
    {
        for (int i = 0, count = XGameConfigs.instance.achievements.Length; i < count; i++)
        {
            if (XGameConfigs.instance.achievements[i].type == type)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// One car upgrade counts as one step toward matching daily tasks and achievements.
    /// </summary>
    public void updateUpgradeCarMission()
    {
        updateTask(XGameConfigs.MissionType.UpgradeCar, 1);
        updateAchieve(XGameConfigs.MissionType.UpgradeCar, 1);
    }

    /// <summary>
    /// Raw sum of the four base stats, with no upgrade levels applied.
    /// </summary>
    public float getCarBasePerformance(int carIdx)
    {
        float performance = 0;
        XGameConfigs.Car car = XGameConfigs.instance.cars[carIdx];
        performance += car.topSpeed;
        performance += car.acc;
        performance += car.nosSpeed;
        performance += car.handle;
        return performance;
    }

    /// <summary>
    /// Finds the lowest level from 0 to 29 whose estimated performance reaches the given value; if
    /// none does, the loop ends and 30 is returned. Each level adds topSpeedPerLevel, (3 -
    /// accPerLevel), 3 × nosSpeedPerLevel and 3 × handlePerLevel to the base sum. Example: base
    /// 100, topSpeedPerLevel 2, accPerLevel 1 and the other two 1 give 100 + 10L at level L. A
    /// target of 125 then returns 3, since level 2 gives only 120.
    /// </summary>
    public int getCarPerformanceLevel(int carIdx, float performance)
    {
        int level = 0;
        float basePerformance = getCarBasePerformance(carIdx);
        float tmpPerformance = basePerformance;

        for (level = 0; level < 30; level++)
        {
            tmpPerformance = basePerformance;
            tmpPerformance += (level * XGameConfigs.instance.topSpeedPerLevel);
            tmpPerformance += (level * (3 - XGameConfigs.instance.accPerLevel));
            tmpPerformance += (level * 3 * XGameConfigs.instance.nosSpeedPerLevel);
            tmpPerformance += (level * 3 * XGameConfigs.instance.handlePerLevel);

            if (tmpPerformance >= performance)
            {
                break;
            }
        }

        return level;
    }

    /// <summary>
    /// One-shot handler: it unsubscribes first, so later free-gold results do not reach it. A zero
    /// or negative amount changes nothing.
    /// </summary>
    private static void onFreeGoldSuccess(int gold)
    {
        FacadeListener.GetFreeGoldSuccessEvent -= onFreeGoldSuccess;

        if (gold > 0)
        {
            LocalDB.updateGold(gold);
            LocalDB.startFreeCoinTime();

            MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNums);
        }
    }

    /// <summary>
    /// Both handlers are removed before one is added, so only this one of the two is attached and
    /// repeated calls never stack it. Removing a handler that is not attached has no effect on a C#
    /// event.
    /// </summary>
    public static void getFreeGold()
    {
        FacadeListener.GetFreeGoldSuccessEvent -= onFreeGoldSuccess;
        FacadeListener.GetFreeGoldSuccessEvent -= onFreeRepairSuccess;

        FacadeListener.GetFreeGoldSuccessEvent += onFreeGoldSuccess;
        Facade.Instance.ShowFreeCoin();
    }

    /// <summary>
    /// Any positive amount counts as a successful repair for the car stored by getFreeRepair, and
    /// the amount itself is not added as gold. canFreeRepair is cleared and the free-repair count
    /// goes up by one.
    /// </summary>
    private static void onFreeRepairSuccess(int gold)
    {
        FacadeListener.GetFreeGoldSuccessEvent -= onFreeRepairSuccess;

        if (gold > 0)
        {
            if (curFreeRepairCarIdx >= 0)
            {
                canFreeRepair = false;
                LocalDB.updateFreeRepairCount(1);
                MsgFacade.sendMsg(MsgFacade.MsgType.FreeRepairSuccess, curFreeRepairCarIdx);
            }
            else
            {
                curFreeRepairCarIdx = -1;
            }
        }
    }

    /// <summary>
    /// The car index is stored first so the success handler knows which car to report. This shares
    /// GetFreeGoldSuccessEvent with getFreeGold, hence the same remove-then-add step.
    /// </summary>
    public static void getFreeRepair(int carIdx)
    {
        curFreeRepairCarIdx = carIdx;

        FacadeListener.GetFreeGoldSuccessEvent -= onFreeGoldSuccess;
        FacadeListener.GetFreeGoldSuccessEvent -= onFreeRepairSuccess;

        FacadeListener.GetFreeGoldSuccessEvent += onFreeRepairSuccess;
        Facade.Instance.ShowFreeCoin();
    }

    /// <summary>
    /// The local variable is declared before the lambda so the lambda can remove itself after the
    /// first result. The name is saved to LocalDB right away, whatever the server result.
    /// </summary>
    public static void submitDriverName(string nameStr)
    {
        System.Action<bool, string> SubmitNameResult=null;
        SubmitNameResult = (bool success, string data) => {
            FacadeListener.OnIvySubmitNameEvent -= SubmitNameResult;
        };
        FacadeListener.OnIvySubmitNameEvent -= SubmitNameResult;
        FacadeListener.OnIvySubmitNameEvent += SubmitNameResult;
        Facade.Instance.SubmitIvyName(nameStr);

        LocalDB.updateDriverName(nameStr);
    }

    /// <summary>
    /// The same remove-then-add step keeps a single cdKeyResult attached. cdKeyResult does not
    /// remove itself, so it stays attached after the answer.
    /// </summary>
    public static void getCDKeyReward(string key)
    {
        FacadeListener.OnIvyVerifiedEvent -= cdKeyResult;
        FacadeListener.OnIvyVerifiedEvent += cdKeyResult;
        Facade.Instance.VerifyIvyCode(key);
    }

    private static void cdKeyResult(bool state)
    {
        // A verified code grants 20 diamonds and 10000 gold; a failed one only shows a toast.
        if (state)
        {
            LocalDB.updateDiamond(20);
            LocalDB.updateGold(10000);
        }
        else
        {
            Facade.Instance.Toast("Verification failed, please make sure the code is valid!", false);
        }
    }

    /// <summary>
    /// The pattern needs one or more ASCII letters or digits from start to end. An empty string
    /// returns false, as do spaces, punctuation and non-ASCII letters; "abc123" returns true.
    /// </summary>
    public static bool IsNumAndEnCh(string input)
    {
        string pattern = "^[A-Za-z0-9]+$";
        Regex regex = new Regex(pattern);
        //判断输入的字符串是否只包含数字和英文字母 
        return regex.IsMatch(input);
    }
}
