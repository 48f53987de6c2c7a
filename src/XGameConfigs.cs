using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's configuration: cars, match levels and missions, with the stat limits and the gain
/// per upgrade level. The values are set in the scene.
/// </summary>
public class XGameConfigs : MonoBehaviour
{
    public enum PriceType
    {
        Gold,
        Diamond,
        Money,
        Other,
    }

    public enum CarRange
    {
        None,
        D,
        C,
        B,
        A,
        S,
    }

    public enum MatchType
    {
        Classic,
        Elimination,
        OneVsOne,
        TimeTrail,
        TestDrive,
    }

    public enum MissionType
    {
        TotalCar,
        ARangeCar,
        BRangeCar,
        CRangeCar,
        DRangeCar,
        SRangeCar,
        PaintCar,
        UpgradeCar,
        FullLevelCar,
        TotalMatch,
        TotalStar,
        Rank1st,
        RewriteRecord,
        Classic,
        Elimination,
        Vs,
        TestDrive,
        Timer,
        DriftDistance,
        FlyTime,
        BrushPast,
        SafeDrive,
        CompleteTask,
        PerfectLevel1,
        PerfectLevel2,
        PerfectLevel3,
        PerfectLevel4,
        PerfectLevel5,
        UnlockLevel2,
        UnlockLevel3,
        UnlockLevel4,
        UnlockLevel5,
        Vip1,
        Vip2,
        Vip3,
        Vip4,
        Vip5,
    }

    /// <summary>
    /// 一级升级价格, one price per stat
    /// </summary>
    [Serializable]
    public class Price
    {
        public PriceType priceType;
        public int topSpeed;
        public int acc;
        public int nosSpeed;
        public int handle;
    }

    [Serializable]
    public class CarPrice
    {
        public PriceType priceType;
        public int price;
    }

    [Serializable]
    public class Car
    {
        public string name;
        public GameObject standard;
        public Color color = Color.white;
        public Sprite carRange;
        public CarRange carRangeId;
        public float topSpeed;
        /// <summary>
        /// 百公里加速时间(s), lower is better
        /// </summary>
        public float acc;
        public float nosSpeed;
        public float handle;
        public CarPrice unlockPrice;
        public Price[] upgradePrices;
        public CarPrice fullUpgradePrice;
    }

    [Serializable]
    public class Match
    {
        public MatchType type;
        public string scene;
        /// <summary>
        /// -1 when any car of needCarRange may race
        /// </summary>
        public int needCarIdx = -1;
        public CarRange needCarRange;
        /// <summary>
        /// Time limits for 3, 2 and 1 stars in a time trial, shortest last
        /// </summary>
        public float[] timeStar;
        public float[] disStar;
    }

    [Serializable]
    public class MatchLevel
    {
        public Match[] matches;
        public int unlockStarNum;
        public int saleCarIdx;
        public float saleCarOldPrice;
        public float saleCarNewPrice;
    }

    [Serializable]
    public class MissionSet
    {
        public MissionType type;
        public string missionName;
        public int completeNum;
        public int rewardGold;
    }

    public static XGameConfigs instance;

    public List<Car> cars = new List<Car>();
    public MatchLevel[] matchLevels;
    public MissionSet[] dailyTasks;
    public MissionSet[] achievements;

    public float maxTopSpeed;
    public float maxAcc;
    public float maxNosSpeed;
    public float maxHandle;
    public float topSpeedPerLevel;
    public float accPerLevel;
    public float nosSpeedPerLevel;
    public float handlePerLevel;

    private void Awake()
    {
        // The scene's copy that comes back with every garage load leaves the first one in place.
        if (instance == null)
        {
            instance = this;
        }
    }
}
