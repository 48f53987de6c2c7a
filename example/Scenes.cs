/*
 * Builds every scene in code. register maps the garage, guide and match scene names to builder
 * callbacks on EngineLoop, and each builder creates the objects, components, field values and
 * button listeners the game scripts are given. node underlies every helper: it walks a slash path,
 * reuses existing children, creates missing ones with RectTransforms and sets only the last
 * object's active state, so later calls can hang more objects under earlier ones. The garage
 * builder first makes the Global object with configuration and shared templates, then the Garage
 * hierarchy. The race builder makes the Race hierarchy whose paths Host's finish command uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Car = XGameConfigs.Car;
using CarRange = XGameConfigs.CarRange;
using Match = XGameConfigs.Match;
using MatchType = XGameConfigs.MatchType;
using MissionType = XGameConfigs.MissionType;
using PriceType = XGameConfigs.PriceType;

/// <summary>
/// What the game's scenes hold: the objects, components, field values and button wiring of the
/// garage, the race levels and the guide level, and the configuration set in them.
/// </summary>
public static class Scenes
{
    public static void register()
    {
        // Loading the garage scene runs buildGarage.
        EngineLoop.registerScene(XGlobal.XReadOnly.GARAGE_SCENE_NAME, buildGarage);
        // The guide scene gets the race layout with its guide panel turned on.
        EngineLoop.registerScene(XGlobal.XReadOnly.GUIDE_SCENE, () => buildRace(true));
        // matchLevels builds a fresh copy here. Its scene names match the ones configure stores:
        // 20 names from LV1_01_City to LV4_05_City, each built as a plain race.
        foreach (XGameConfigs.MatchLevel level in matchLevels())
        {
            foreach (Match match in level.matches)
                EngineLoop.registerScene(match.scene, () => buildRace(false));
        }
    }

    // ---- building blocks ----

    /// <summary>The object at PATH under parent, made with any missing parts.</summary>
    public static GameObject node(Transform parent, string path, bool active = true)
    {
        GameObject go = null;
        // Each part is searched among the current parent's children and made only when absent, so
        // node(r, "UI") after node(r, "UI/DragRegion") returns the same UI object.
        foreach (string part in path.Split('/'))
        {
            // With no parent nothing is searched, so a path at the root always creates a new
            // object.
            Transform found = parent != null ? parent.Find(part) : null;
            if (found == null)
            {
                go = new GameObject(part, typeof(RectTransform));
                // false keeps the new object's local position, rotation and scale as created
                // instead of adjusting them to the parent.
                go.transform.SetParent(parent, false);
                found = go.transform;
            }
            parent = found;
        }
        go = parent.gameObject;
        // Only the last object's active state is set, and it is set even when that object already
        // existed. node(ui, "RatingDlg/Rank") leaves RatingDlg inactive while Rank is active, but
        // calling node again on an inactive object's own path with the default would turn it on.
        go.SetActive(active);
        return go;
    }

    public static Text text(Transform parent, string path, string value = "")
    {
        // Each call adds a new Text to the node.
        Text t = node(parent, path).AddComponent<Text>();
        t.text = value;
        return t;
    }

    public static GameObject button(Transform parent, string path, Action<GameObject> onClick)
    {
        GameObject go = node(parent, path);
        // The listener passes the button's own object, so a handler shared by several buttons
        // receives the one that was clicked.
        go.AddComponent<Button>().onClick.AddListener(() => onClick(go));
        return go;
    }

    private static GameObject button(Transform parent, string path, Action onClick)
    {
        // Lets parameterless handlers be wired through the same overload.
        return button(parent, path, go => onClick());
    }

    /// <summary>
    /// active applies to the node at path; the component is added either way.
    /// </summary>
    private static T component<T>(Transform parent, string path, bool active = true) where T : Component, new()
    {
        return node(parent, path, active).AddComponent<T>();
    }

    // ---- configuration ----

    private static readonly string[] carNames =
    {
        "Falcon GT", "Comet R", "Vortex S", "Hornet", "Blaze RS", "Nova X", "Raptor",
        "Phantom", "Eclipse", "Tempest", "Spectre", "Titan GT", "Viper Z", "Cyclone",
        "Inferno", "Zenith", "Apex One",
    };

    /// <summary>
    /// Builds one car per name. ranges, types and prices are parallel arrays of 17 entries, indexed
    /// like carNames.
    /// </summary>
    public static List<Car> cars(GameObject standard, Color[] colors)
    {
        // range, price type, price: car 8 is the login reward, 9, 13 and 16 are sold for money.
        var ranges = new[] { CarRange.D, CarRange.D, CarRange.D, CarRange.C, CarRange.C, CarRange.C, CarRange.C, CarRange.B, CarRange.B,
            CarRange.B, CarRange.B, CarRange.A, CarRange.A, CarRange.A, CarRange.S, CarRange.S, CarRange.S };
        var types = new[] { PriceType.Gold, PriceType.Gold, PriceType.Diamond, PriceType.Gold, PriceType.Gold, PriceType.Diamond, PriceType.Diamond,
            PriceType.Gold, PriceType.Other, PriceType.Money, PriceType.Diamond, PriceType.Gold, PriceType.Diamond, PriceType.Money,
            PriceType.Gold, PriceType.Diamond, PriceType.Money };
        var prices = new[] { 0, 5000, 30, 12000, 15000, 60, 100, 30000, 0, 0, 150, 60000, 200, 0, 120000, 400, 0 };
        var list = new List<Car>();
        for (int i = 0; i < carNames.Length; i++)
        {
            // Five upgrade price levels. The first four cost gold that rises with the level, and
            // the fifth costs a small fixed diamond amount. Level index 2 gives 3000, 2400, 1800
            // and 1500 gold for top speed, acceleration, nitro speed and handling; index 4 gives
            // 10, 8, 6 and 5 diamonds.
            var upgrades = new XGameConfigs.Price[5];
            for (int l = 0; l < upgrades.Length; l++)
            {
                upgrades[l] = new XGameConfigs.Price
                {
                    priceType = l < 4 ? PriceType.Gold : PriceType.Diamond,
                    topSpeed = l < 4 ? 1000 * (l + 1) : 10,
                    acc = l < 4 ? 800 * (l + 1) : 8,
                    nosSpeed = l < 4 ? 600 * (l + 1) : 6,
                    handle = l < 4 ? 500 * (l + 1) : 5,
                };
            }
            // Colors repeat once cars outnumber them, so with six colors car 7 gets colors[1]. The
            // range sprite carries only the range's name. Stats move linearly with the index: car
            // 0 has top speed 180, acc 7.5, nitro speed 20 and handling 50, and car 16 has 308,
            // 3.5, 52 and 82. The full upgrade costs 8000 gold for car 0 and 24000 for car 16.
            list.Add(new Car
            {
                name = carNames[i],
                standard = standard,
                color = colors[i % colors.Length],
                carRange = new Sprite { name = ranges[i].ToString() },
                carRangeId = ranges[i],
                topSpeed = 180 + i * 8,
                acc = 7.5f - i * 0.25f,
                nosSpeed = 20 + i * 2,
                handle = 50 + i * 2,
                unlockPrice = new XGameConfigs.CarPrice { priceType = types[i], price = prices[i] },
                upgradePrices = upgrades,
                fullUpgradePrice = new XGameConfigs.CarPrice { priceType = PriceType.Gold, price = 8000 + 1000 * i },
            });
        }
        return list;
    }

    public static XGameConfigs.MatchLevel[] matchLevels()
    {
        // Each of the four levels holds one match of each of these five types, in this order.
        var types = new[] { MatchType.Classic, MatchType.Elimination, MatchType.OneVsOne, MatchType.TimeTrail, MatchType.TestDrive };
        var needRanges = new[] { CarRange.D, CarRange.C, CarRange.B, CarRange.A };
        // Per level, the car a test drive requires and the car put on sale: cars 3, 7, 11 and 16.
        var testCars = new[] { 3, 7, 11, 16 };
        // Stars needed to open each level.
        var unlockStars = new[] { 0, 6, 15, 30 };
        var levels = new XGameConfigs.MatchLevel[4];
        for (int big = 0; big < levels.Length; big++)
        {
            var matches = new Match[types.Length];
            for (int sub = 0; sub < matches.Length; sub++)
            {
                // Scene names count levels and matches from 1, so big 1 and sub 2 give
                // LV2_03_City. Only the TestDrive match requires a specific car, and -1 means
                // none. Only the first match of each level, the Classic one, requires a car range,
                // from D to A by level. Star times drop by 5 per level, so level index 2 gives 80,
                // 65 and 50.
                matches[sub] = new Match
                {
                    type = types[sub],
                    scene = "LV" + (big + 1) + "_0" + (sub + 1) + "_City",
                    needCarIdx = types[sub] == MatchType.TestDrive ? testCars[big] : -1,
                    needCarRange = sub == 0 ? needRanges[big] : CarRange.None,
                    timeStar = new[] { 90f - big * 5, 75f - big * 5, 60f - big * 5 },
                    disStar = new[] { 1000f, 2000f, 3000f },
                };
            }
            // Sale prices rise with the level: index 0 goes from 4.99 to 1.99, and index 3 from
            // 19.99 to 7.99.
            levels[big] = new XGameConfigs.MatchLevel
            {
                matches = matches,
                unlockStarNum = unlockStars[big],
                saleCarIdx = testCars[big],
                saleCarOldPrice = 4.99f + big * 5,
                saleCarNewPrice = 1.99f + big * 2,
            };
        }
        return levels;
    }

    private static XGameConfigs.MissionSet mission(MissionType type, string name, int completeNum, int rewardGold)
    {
        return new XGameConfigs.MissionSet { type = type, missionName = name, completeNum = completeNum, rewardGold = rewardGold };
    }

    private static void configure(XGameConfigs cfg, GameObject carPrefab, Color[] colors)
    {
        // Every car gets the car prefab as its standard model, along with the shared palette.
        cfg.cars = cars(carPrefab, colors);
        cfg.matchLevels = matchLevels();
        // completeNum is each mission's target count and rewardGold its gold payout.
        cfg.dailyTasks = new[]
        {
            mission(MissionType.CompleteTask, "Complete 3 tasks", 3, 1000),
            mission(MissionType.TotalMatch, "Race 3 times", 3, 500),
            mission(MissionType.PaintCar, "Paint a car", 1, 300),
            mission(MissionType.UpgradeCar, "Upgrade 3 times", 3, 500),
            mission(MissionType.Rank1st, "Win a race", 1, 800),
            mission(MissionType.DriftDistance, "Drift 500 m", 500, 600),
            mission(MissionType.BrushPast, "Brush past 5 cars", 5, 400),
            mission(MissionType.Classic, "Finish a classic race", 1, 400),
        };
        cfg.achievements = new[]
        {
            mission(MissionType.TotalCar, "Own 3 cars", 3, 3000),
            mission(MissionType.PaintCar, "First paint", 1, 500),
            mission(MissionType.UpgradeCar, "Upgrade 10 times", 10, 2000),
            mission(MissionType.FullLevelCar, "Fully upgrade a car", 1, 5000),
            mission(MissionType.TotalMatch, "Race 10 times", 10, 2000),
            mission(MissionType.TotalStar, "Collect 10 stars", 10, 3000),
            mission(MissionType.Rank1st, "Win 5 races", 5, 3000),
            mission(MissionType.RewriteRecord, "Beat a record", 1, 1000),
            mission(MissionType.PerfectLevel1, "Three stars in all of level 1", 1, 5000),
            mission(MissionType.UnlockLevel2, "Open level 2", 1, 2000),
            mission(MissionType.Vip1, "Become VIP 1", 1, 2000),
        };
        // Stat ceilings and per-upgrade-level steps. Acceleration steps by -0.1, the same sign as
        // the per-car acc values, which fall as the car index rises.
        cfg.maxTopSpeed = 400;
        cfg.maxAcc = 2.5f;
        cfg.maxNosSpeed = 100;
        cfg.maxHandle = 120;
        cfg.topSpeedPerLevel = 6;
        cfg.accPerLevel = -0.1f;
        cfg.nosSpeedPerLevel = 2;
        cfg.handlePerLevel = 3;
    }

    private static XGlobal.VipSet[] vipSets()
    {
        // Five VIP tiers whose bonuses scale with the tier. Index 2 gives 0.3 rewards, -0.15 off
        // upgrades and purchases, -0.3 off damage, a price of 12 and 50 << 2 = 200 extra diamonds.
        // Free painting starts at index 1.
        var sets = new XGlobal.VipSet[5];
        var prices = new[] { 3f, 6f, 12f, 24f, 48f };
        for (int i = 0; i < sets.Length; i++)
        {
            sets[i] = new XGlobal.VipSet
            {
                taskReward = 0.1f * (i + 1),
                paintForFree = i >= 1,
                achievementReward = 0.1f * (i + 1),
                levelReward = 0.1f * (i + 1),
                upgradeFeeOff = -0.05f * (i + 1),
                carBuyOff = -0.05f * (i + 1),
                carDamageOff = -0.1f * (i + 1),
                price = prices[i],
                extraGetDiamond = 50 << i,
            };
        }
        return sets;
    }

    // ---- the garage ----

    private static void buildPersistent()
    {
        // Six colors, shared by the car configuration and XGlobal.carColors so both read the same
        // palette.
        var colors = new[] { new Color(0.9f, 0.1f, 0.1f), new Color(0.1f, 0.3f, 0.9f), new Color(1, 1, 1), new Color(0.1f, 0.1f, 0.1f), new Color(1f, 0.8f, 0f), new Color(0.2f, 0.8f, 0.3f) };
        // Global is a root of its own, outside Garage, and carries the configuration, templates
        // and managers.
        var global = new GameObject("Global");
        Transform g = global.transform;

        // Assets is inactive, so CarPrefab and PaintItem exist only as templates that are not
        // active in the hierarchy while they stay under it.
        GameObject assets = node(g, "Assets", false);
        GameObject car = node(assets.transform, "CarPrefab");
        CarInGarage carInGarage = car.AddComponent<CarInGarage>();
        carInGarage.bodyRenderer = component<MeshRenderer>(car.transform, "Body");
        carInGarage.frontLightGlass = component<MeshRenderer>(car.transform, "FrontLightGlass");
        carInGarage.centerAxis = node(car.transform, "CenterAxis").transform;
        // Pivot 0.4 forward of the car's origin.
        carInGarage.centerAxis.localPosition = new Vector3(0, 0, 0.4f);
        carInGarage.frontLightL = component<LensFlare>(car.transform, "FrontLightL");
        carInGarage.frontLightR = component<LensFlare>(car.transform, "FrontLightR");
        carInGarage.tailLightL = component<LensFlare>(car.transform, "TailLightL");
        carInGarage.tailLightR = component<LensFlare>(car.transform, "TailLightR");
        GameObject paintItem = node(assets.transform, "PaintItem");
        paintItem.AddComponent<Image>();
        paintItem.AddComponent<UIButton>();
        // Lock icon inside the paint list item template.
        node(paintItem.transform, "Icon-Lock");

        // Configuration is filled in after the car prefab exists, because every car refers to that
        // prefab.
        configure(global.AddComponent<XGameConfigs>(), car, colors);
        global.AddComponent<XGamePrefabs>().uiPaintListItem = paintItem;
        global.AddComponent<AudioPlayer>();
        TipManager tips = global.AddComponent<TipManager>();
        // Each tip starts hidden; the manager holds both the panel and its text.
        tips.normalTip = node(g, "Tips/Normal", false);
        tips.normalTipTxt = text(tips.normalTip.transform, "Text");
        tips.getCarTip = node(g, "Tips/GetCar", false);
        tips.getCarTipTxt = text(tips.getCarTip.transform, "Name");
        tips.ratePushTip = node(g, "Tips/RatePush", false);
        text(tips.ratePushTip.transform, "Text", "Enjoying the game? Rate us!");

        XGlobal xGlobal = global.AddComponent<XGlobal>();
        xGlobal.matchModeInfo = new[] { "Classic", "Elimination", "1 VS 1", "Time Trial", "Test Drive" };
        xGlobal.carColors = colors;
        xGlobal.carRangeImg = new Sprite[5];
        xGlobal.vipSet = vipSets();
        // The guide race is a Classic match on the guide scene with no required car and no
        // distance stars.
        xGlobal.guideMatch = new Match { type = MatchType.Classic, scene = XGlobal.XReadOnly.GUIDE_SCENE, needCarIdx = -1, timeStar = new[] { 90f, 75f, 60f }, disStar = new float[0] };
    }

    private static void buildGarage()
    {
        // Global is built before any garage object.
        buildPersistent();

        var cam = new GameObject("Main Camera");
        cam.AddComponent<Camera>();
        cam.AddComponent<Animator>();
        cam.transform.position = new Vector3(0, 2, -8);

        // Garage is the first part of every typed garage path and is found through
        // GameObject.Find.
        var root = new GameObject("Garage", typeof(RectTransform));
        Transform r = root.transform;
        GarageScene garage = root.AddComponent<GarageScene>();

        garage.sceneRoot = node(r, "SceneRoot");
        garage.carRoot = node(r, "SceneRoot/CarRoot").transform;
        // DragRotate on the car root takes UI/DragRegion as its drag area.
        DragRotate drag = garage.carRoot.gameObject.AddComponent<DragRotate>();
        drag.dragRegion = node(r, "UI/DragRegion").transform;

        // top bar
        button(r, "TOP/Btn-Back", garage.OnBack);
        // Eight top-bar buttons share commonClick, which receives the clicked object.
        foreach (string name in new[] { "BtnMission", "BtnShop", "Btn-AD2", "vip", "GIFTS", "Btn-MoneyAdd", "Btn-DiamondAdd", "Btn-CDKEY" })
            button(r, "TOP/BG/" + name, garage.commonClick);
        // The mission badge starts hidden.
        node(r, "TOP/BG/BtnMission/New", false);
        button(r, "TOP/BG/Btn-Driver", garage.onDriverInfo);
        button(r, "TOP/BG/Btn-FreeGold", garage.onFreeGold);
        garage.goldNum = text(r, "TOP/BG/Gold");
        garage.diamondNum = text(r, "TOP/BG/Diamond");
        garage.totalStar = text(r, "TOP/BG/Star");
        // Buy-car tip with both currency icons, a price and two buttons that share commonClick.
        Transform tip = node(r, "TOP/BuyCarTip").transform;
        node(tip, "Diamond");
        node(tip, "Gold");
        text(tip, "Price");
        button(tip, "GetNow", garage.commonClick);
        button(tip, "Later", garage.commonClick);

        // car list
        Transform ui = node(r, "UI").transform;
        // UI is the parent of the car list, the stats, the menus and the paint and upgrade panels.
        garage.uiGarage = ui.gameObject;
        garage.uiCarTitle = node(ui, "CarTitle");
        text(ui, "CarTitle/Name");
        garage.uiCarIndex = text(ui, "CarTitle/Index");
        garage.carRange = component<Image>(ui, "CarTitle/Range");
        button(ui, "Btn-Left", garage.OnLeft);
        button(ui, "Btn-Right", garage.OnRight);

        garage.uiCarArgument = node(ui, "CarArgument");
        garage.uiCarArgument.AddComponent<Animator>();
        text(ui, "CarArgument/BG-CarValue/Lab-Value");
        // Each stat bar gets a Fill image child.
        garage.uiTopSpd = progressBar(ui, "CarArgument/TopSpeed");
        garage.uiAcc = progressBar(ui, "CarArgument/Acc");
        garage.uiNosSpd = progressBar(ui, "CarArgument/NosSpeed");
        garage.uiHandle = progressBar(ui, "CarArgument/Handle");

        Transform menu = node(ui, "OperateMenu").transform;
        garage.uiOperateMenu = menu.gameObject;
        button(menu, "MenuList/Btn-Paint", garage.OnOperateColor);
        button(menu, "MenuList/Btn-Upgrade", garage.OnOperateUpgrade);
        node(menu, "MenuList/Btn-Upgrade/New");
        button(menu, "MenuList/Btn-Maintain", garage.OnOperateMaintain);
        node(menu, "MenuList/Btn-Maintain/New");
        node(menu, "CarLocked/Icon-Gold");
        node(menu, "CarLocked/Icon-Diamond");
        text(menu, "CarLocked/Text");
        button(menu, "CarLocked/Btn-Buy", garage.onBuyCar);
        node(menu, "Others/Icon-Lock");
        button(menu, "Btn-Next", garage.OnNext);
        text(menu, "NeedsMaintain", "Needs maintenance");

        // The paint and upgrade panels start hidden under UI.
        Transform color = node(ui, "OperateColor", false).transform;
        garage.uiOperateColor = color.gameObject;
        garage.uiCarColors = node(color, "Colors");
        text(color, "Icon/Price");
        button(color, "Btn-Painting", garage.onPaintColor);

        Transform upgrade = node(ui, "OperateUpgrade", false).transform;
        garage.uiOperateUpgrade = upgrade.gameObject;
        string[] stats = { "Btn-TopSpeed", "Btn-Acc", "Btn-NosSpeed", "Btn-Handle" };
        for (int i = 0; i < stats.Length; i++)
        {
            // A copy is made on each iteration because the for variable is shared; capturing i
            // would hand every button 4 once the loop ends.
            int itemType = i;
            Transform stat = button(upgrade, "UpgradeList/" + stats[i], () => garage.onUpgradeCar(itemType)).transform;
            // Per-stat labels. Names with spaces can still be tapped, since tap takes the rest of
            // the line as the path.
            text(stat, "Lab-Level");
            text(stat, "Lab- After");
            text(stat, "Icon-Gold/Lab-Price");
            text(stat, "Icon-Diamond/Lab-Price");
            text(stat, "Max/Lab-Before");
            // Hidden upgrade marker under each stat.
            node(stat, "upgrade", false);
        }
        text(upgrade, "Icon/Price");
        button(upgrade, "Btn-FullUpgrade", garage.onUpgradeFull);

        // screens and dialogs
        Transform dlg = node(r, "Dialogs").transform;
        // Dialogs and screens start inactive. The texts and buttons inside them are created
        // active, so they show once their dialog does.
        garage.uiMainMenu = component<UIMainMenu>(dlg, "MainMenu", false);
        foreach (string name in new[] { "Btn-Garage", "Btn-Play", "Btn-Setting", "Btn-Rank" })
            button(dlg, "MainMenu/" + name, garage.uiMainMenu.commonClick);
        garage.uiSelectMatch = component<UISelectMatch>(dlg, "SelectMatch", false);
        garage.uiSelectLevel = buildSelectLevel(dlg, garage);
        // The loading screen and the input mask start hidden.
        garage.uiLoadingCanvas = node(dlg, "Loading", false);
        text(garage.uiLoadingCanvas.transform, "Text", "Loading...");
        garage.waitMask = node(dlg, "WaitMask", false);

        garage.driverInfo = component<DriverInfo>(dlg, "DriverInfo", false);
        garage.driverInfo.nameTxt = text(dlg, "DriverInfo/Name");
        garage.driverInfo.vipTxt = text(dlg, "DriverInfo/Vip");
        button(dlg, "DriverInfo/Btn-ChangeName", garage.driverInfo.commonClick);

        garage.maintainTimerDlg = component<MaintainTimerDlg>(dlg, "MaintainTimer", false);
        garage.maintainTimerDlg.timeTxt = text(dlg, "MaintainTimer/Time");
        button(dlg, "MaintainTimer/Btn-FreeRepair", garage.maintainTimerDlg.commonClick);

        garage.maintainDlg = component<MaintainDlg>(dlg, "Maintain", false);
        garage.maintainDlg.wearTxt = text(dlg, "Maintain/Wear");
        garage.maintainDlg.freeRepairBtn = button(dlg, "Maintain/Btn-FreeRepair", garage.maintainDlg.commonClick).GetComponent<Button>();
        button(dlg, "Maintain/Btn-Repair", garage.maintainDlg.commonClick);
        button(dlg, "Maintain/Btn-Close", garage.maintainDlg.commonClick);

        garage.missionDlg = component<MissionDlg>(dlg, "Mission", false);
        // Both lists get an inactive Item row. The Btn-Get nodes below are added to that row and
        // leave it inactive, since node sets only the last part's state.
        garage.missionDlg.taskContent = listTemplate(dlg, "Mission/Tasks", "Name", "Progress", "Done");
        garage.missionDlg.achieveContent = listTemplate(dlg, "Mission/Achievements", "Name", "Progress", "Done");
        node(dlg, "Mission/Tasks/Item/Btn-Get").AddComponent<Button>();
        node(dlg, "Mission/Achievements/Item/Btn-Get").AddComponent<Button>();
        // Closing missions goes through garage.OnBack.
        button(dlg, "Mission/Btn-Close", garage.OnBack);

        garage.shopDlg = buildShop(dlg, garage);

        garage.loginRewardDlg = component<LoginRewardDlg>(dlg, "LoginReward", false);
        // Seven rewards, one per day and matching the Day1 to Day7 slots made below; the last
        // grants car 8.
        garage.loginRewardDlg.rewardSet = new[]
        {
            reward(LoginRewardDlg.RewardType.Gold, 1000), reward(LoginRewardDlg.RewardType.Gold, 2000),
            reward(LoginRewardDlg.RewardType.Diamond, 5), reward(LoginRewardDlg.RewardType.Gold, 5000),
            reward(LoginRewardDlg.RewardType.Diamond, 10), reward(LoginRewardDlg.RewardType.Gold, 10000),
            reward(LoginRewardDlg.RewardType.Car, 8),
        };
        // Each day shows a number and a claimed mark that starts hidden.
        for (int i = 1; i <= 7; i++)
        {
            text(dlg, "LoginReward/Day" + i + "/Num");
            node(dlg, "LoginReward/Day" + i + "/Got", false);
        }
        // The dialog keeps the Button component taken from the object that button returns.
        garage.loginRewardDlg.getBtn = button(dlg, "LoginReward/Btn-Get", garage.loginRewardDlg.commonClick).GetComponent<Button>();
        button(dlg, "LoginReward/Btn-Close", garage.loginRewardDlg.commonClick);

        garage.freeCoinDlg = component<FreeCoinDlg>(dlg, "FreeCoin", false);
        garage.freeCoinDlg.freeCoinBtn = button(dlg, "FreeCoin/Watch", garage.freeCoinDlg.commonClick).GetComponent<Button>();
        text(dlg, "FreeCoin/Watch/Time");
        text(dlg, "FreeCoin/Watch/Text", "Watch a video for coins");
        button(dlg, "FreeCoin/Like", garage.freeCoinDlg.commonClick);
        node(dlg, "FreeCoin/Like/Image");
        button(dlg, "FreeCoin/Btn-Close", garage.freeCoinDlg.commonClick);

        garage.setting = buildSetting(dlg);

        garage.rankDlg = buildRank(dlg);

        garage.changeNameDlg = component<ChangeNameDlg>(dlg, "ChangeName", false);
        garage.changeNameDlg.inputTxt = component<InputField>(dlg, "ChangeName/Input");
        button(dlg, "ChangeName/Submit", garage.changeNameDlg.commonClick);
        // ChangeName closes by calling hide directly rather than through commonClick.
        button(dlg, "ChangeName/Btn-Close", () => garage.changeNameDlg.hide());

        garage.noticeDlg = component<NoticeDlg>(dlg, "Notice", false);
        garage.noticeDlg.noticeTxt = text(dlg, "Notice/Text");
        button(dlg, "Notice/Btn-Close", garage.noticeDlg.commonClick);

        garage.cdKeyDlg = component<CDKeyDlg>(dlg, "CDKey", false);
        garage.cdKeyDlg.inputTxt = component<InputField>(dlg, "CDKey/Input");
        // All three CDKey buttons share commonClick.
        foreach (string name in new[] { "Confirm", "FaceBook", "Btn-Close" })
            button(dlg, "CDKey/" + name, garage.cdKeyDlg.commonClick);

        garage.activeSaleDlg = component<ActiveSaleDlg>(dlg, "ActiveSale", false);
        button(dlg, "ActiveSale/Btn-Buy", garage.activeSaleDlg.commonClick);
        button(dlg, "ActiveSale/Btn-Close", garage.activeSaleDlg.commonClick);

        CarSaleDlg carSale = component<CarSaleDlg>(dlg, "CarSale", false);
        garage.carSaleDlg = carSale;
        // Three panels share one layout through salePanel and differ only in the name of their buy
        // button.
        carSale.onlyCarPanel = salePanel(dlg, "CarSale/OnlyCarPanel", "OnlyCar", carSale);
        carSale.testDrivePanel = salePanel(dlg, "CarSale/TestDrivePanel", "TestCar", carSale);
        carSale.levelCarPanel = salePanel(dlg, "CarSale/LevelCarPanel", "LevelCar", carSale);
        button(dlg, "CarSale/Btn-NotBuy", carSale.commonClick);
    }

    private static UIProgressBar progressBar(Transform parent, string path)
    {
        UIProgressBar bar = component<UIProgressBar>(parent, path);
        bar.fill = component<Image>(parent, path + "/Fill");
        return bar;
    }

    private static LoginRewardDlg.RewardSet reward(LoginRewardDlg.RewardType type, int num)
    {
        return new LoginRewardDlg.RewardSet { reward1Type = type, reward1Num = num };
    }

    /// <summary>A list whose inactive "Item" row holds the named texts.</summary>
    private static RectTransform listTemplate(Transform parent, string path, params string[] texts)
    {
        // The cast holds because node gives every object it creates a RectTransform. The texts are
        // made under Item first, and Item is deactivated afterwards.
        RectTransform list = (RectTransform)node(parent, path).transform;
        foreach (string t in texts)
            text(list, "Item/" + t);
        list.Find("Item").gameObject.SetActive(false);
        return list;
    }

    private static Transform salePanel(Transform parent, string path, string buttonName, CarSaleDlg carSale)
    {
        // Panels start hidden; CarSaleDlg.commonClick handles every buy button.
        Transform panel = node(parent, path, false).transform;
        node(panel, "IconDiamond");
        node(panel, "IconGold");
        text(panel, "PriceBefore");
        text(panel, "PriceAfter");
        button(panel, buttonName, carSale.commonClick);
        return panel;
    }

    private static UISelectLevel buildSelectLevel(Transform dlg, GarageScene garage)
    {
        UISelectLevel select = component<UISelectLevel>(dlg, "SelectLevel", false);
        select.levelList = node(dlg, "SelectLevel/Levels").transform;
        select.matchList = node(dlg, "SelectLevel/Matches").transform;
        select.matchInfoTxt = text(dlg, "SelectLevel/Info");
        // Four level buttons, one per match level, and five match buttons, one per match type,
        // each with lock and star marks; all are wired to select.commonClick.
        for (int i = 1; i <= 4; i++)
        {
            Transform lv = button(select.levelList, "Lv" + i, select.commonClick).transform;
            node(lv, "Lock");
            text(lv, "Star");
        }
        for (int i = 1; i <= 5; i++)
        {
            Transform match = button(select.matchList, "Match" + i, select.commonClick).transform;
            node(match, "Lock");
            text(match, "Mode");
            text(match, "Star");
        }
        // Race Now and Back are handled by the garage.
        button(dlg, "SelectLevel/Btn-RaceNow", garage.OnRaceNow);
        button(dlg, "SelectLevel/Btn-Back", garage.OnBack);
        return select;
    }

    private static ShopDlg buildShop(Transform dlg, GarageScene garage)
    {
        ShopDlg shop = component<ShopDlg>(dlg, "Shop", false);
        Transform s = shop.transform;
        // The three tabs share one ToggleGroup.
        ToggleGroup group = component<ToggleGroup>(s, "Tabs");
        shop.diamondTg = tab(s, "Tabs/Diamond", group, shop.onDiamondTab);
        shop.vipTg = tab(s, "Tabs/Vip", group, shop.onVipTab);
        shop.carGiftTg = tab(s, "Tabs/CarGift", group, shop.onCarGiftTab);

        shop.diamondContent = node(s, "DiamondContent", false).transform;
        // Box 1 to Box 8 have spaces in their names, which tap's rest-of-line path allows.
        for (int i = 1; i <= 8; i++)
            button(shop.diamondContent, "Box " + i, shop.commonClick);

        Transform vip = node(s, "VipContent", false).transform;
        shop.vipContent = vip;
        // Five privilege texts, one per VIP tier from vipSets.
        for (int i = 1; i <= 5; i++)
            text(vip, "BG/Vip" + i + "/Text", "VIP " + i + " privileges");
        text(vip, "Card/Text");
        text(vip, "LimitTimeVip/Time");
        text(vip, "NO.X");
        node(vip, "BG/Btn/DiscountPrice");
        node(vip, "BG/Btn/NormalPrice");
        button(vip, "BG/Btn/VipBuy", shop.commonClick);
        shop.vipLeftBtn = button(vip, "Btn-ArrowL", shop.commonClick);
        shop.vipRightBtn = button(vip, "Btn-ArrowR", shop.commonClick);
        shop.vipOldPriceTxt = text(vip, "BG/Btn/OldPrice");
        shop.vipNewPriceTxt = text(vip, "BG/Btn/NewPrice");
        shop.vipExtraGetDiamondTxt = text(vip, "BG/Btn/ExtraDiamond");
        shop.curVipLvTxt = text(vip, "CurVip");

        // Five car gift entries under MatchList/Content.
        shop.carGiftContent = node(s, "CarGiftContent", false).transform;
        for (int i = 1; i <= 5; i++)
            button(shop.carGiftContent, "MatchList/Content/Car" + i, shop.commonClick);
        button(s, "Btn-Close", garage.OnBack);
        return shop;
    }

    private static Toggle tab(Transform parent, string path, ToggleGroup group, Action<bool> onChange)
    {
        // Each tab gets a hidden Arrow child and forwards its on/off state to the dialog's
        // handler.
        Toggle toggle = component<Toggle>(parent, path);
        toggle.group = group;
        node(toggle.transform, "Arrow", false);
        toggle.onValueChanged.AddListener(state => onChange(state));
        return toggle;
    }

    private static SettingDlg buildSetting(Transform dlg)
    {
        SettingDlg setting = component<SettingDlg>(dlg, "Setting", false);
        Transform s = setting.transform;
        // Each slider and toggle forwards its new value to the matching SettingDlg handler.
        setting.musicSlider = component<Slider>(s, "Music");
        setting.musicSlider.onValueChanged.AddListener(setting.musicValueChange);
        setting.soundSlider = component<Slider>(s, "Sound");
        setting.soundSlider.onValueChanged.AddListener(setting.soundValueChange);
        setting.musicHandle = (RectTransform)node(s, "Music/Handle").transform;
        setting.soundHandle = (RectTransform)node(s, "Sound/Handle").transform;
        setting.blurToggle = component<Toggle>(s, "Blur");
        setting.blurToggle.onValueChanged.AddListener(setting.blurValueChange);
        setting.shockToggle = component<Toggle>(s, "Shake");
        setting.shockToggle.onValueChanged.AddListener(setting.shockValueChange);
        // High and Medium share a ToggleGroup.
        ToggleGroup quality = component<ToggleGroup>(s, "Quality");
        setting.highQualityToggle = component<Toggle>(s, "Quality/High");
        setting.highQualityToggle.group = quality;
        setting.highQualityToggle.onValueChanged.AddListener(setting.highQualityValueChange);
        setting.mediumQualityToggle = component<Toggle>(s, "Quality/Medium");
        setting.mediumQualityToggle.group = quality;
        setting.mediumQualityToggle.onValueChanged.AddListener(setting.mediumQualityValueChange);
        button(s, "Btn-Close", setting.onClick);
        return setting;
    }

    private static RankDlg buildRank(Transform parent)
    {
        // Used both under the garage's Dialogs and under the race UI. The Content list's Item row
        // holds rank, name and score texts and starts hidden.
        RankDlg rank = component<RankDlg>(parent, "Rank", false);
        rank.content = listTemplate(parent, "Rank/Content", "Rank", "Name", "Score");
        button(parent, "Rank/Btn-Close", rank.commonClick);
        return rank;
    }

    // ---- a race level ----

    private static void buildRace(bool guide)
    {
        var cam = new GameObject("Main Camera");
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 3, -6);

        // Race is the root that Host.finish reaches through Race/UI/RatingDlg.
        var root = new GameObject("Race", typeof(RectTransform));
        Transform r = root.transform;
        RaceScene race = root.AddComponent<RaceScene>();

        XCar car = component<XCar>(r, "PlayerCar");
        car.inputSteerL = component<XCarInput>(r, "PlayerCar/SteerL");
        car.inputSteerR = component<XCarInput>(r, "PlayerCar/SteerR");
        XCarTiltInput tilt = component<XCarTiltInput>(r, "PlayerCar/Tilt");
        // The tilt input receives the same two steering inputs the car holds.
        tilt.leftInput = car.inputSteerL;
        tilt.rightInput = car.inputSteerR;
        // Host.finish reads the player car through race.playerCar.
        race.playerCar = car;

        CarLightRay ray = component<CarLightRay>(r, "PlayerCar/LightRay");
        ray.meshRenderer = ray.gameObject.AddComponent<MeshRenderer>();
        // The curve falls linearly from 1 at time 0 to 0 at time 1.
        ray.curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        component<XAICarInput>(r, "AICar");

        MeshLightmapSetting lightmap = component<MeshLightmapSetting>(r, "Track");
        lightmap.gameObject.AddComponent<MeshRenderer>();
        // Lightmap slot 2, with half scale and a 0.5 offset in w.
        lightmap.lightmapIndex = 2;
        lightmap.lightmapScaleOffset = new Vector4(0.5f, 0.5f, 0, 0.5f);
        component<XNodeHandle>(r, "Track/Node1");

        Transform ui = node(r, "UI").transform;
        GameUI gameUI = ui.gameObject.AddComponent<GameUI>();
        // The race time text, which Host.finish overwrites in mm:ss.ff form.
        gameUI.totalTime = text(ui, "Time");
        // The guide panel is active only for the guide scene. The static GuideItem.forceGuiding
        // follows the same flag and is reset on every race build.
        gameUI.guide = node(ui, "Guide", guide);
        text(gameUI.guide.transform, "Text", "Follow the guide");
        GuideItem.forceGuiding = guide;
        // Each race build sets the guide type to Nitro.
        GuideItem.curGuideType = GuideItem.GuideType.Nitro;

        XCarButtonInput brake = component<XCarButtonInput>(ui, "Controls/Btn-Brake");
        brake.gameObject.AddComponent<Button>();
        // A negative limit ramps down towards it.
        brake.maxValue = -1;
        // The Down arrow key is bound to the brake object.
        brake.gameObject.AddComponent<XInputDevice>().keycode = KeyCode.DownArrow;
        car.inputBrake = brake;
        XCarButtonInput nitro = component<XCarButtonInput>(ui, "Controls/Btn-Nitro");
        nitro.gameObject.AddComponent<Button>();

        // The race has its own rank dialog under UI.
        race.rankDlg = buildRank(ui);

        RatingDlg rating = component<RatingDlg>(ui, "RatingDlg", false);
        rating.rankIdx = text(ui, "RatingDlg/Rank");
        rating.totalTime = text(ui, "RatingDlg/Time");
        rating.totalScore = text(ui, "RatingDlg/Score");
        rating.totalCoin = text(ui, "RatingDlg/Coin");
        // Three star slots, in order.
        rating.stars = new[] { node(ui, "RatingDlg/Star1").transform, node(ui, "RatingDlg/Star2").transform, node(ui, "RatingDlg/Star3").transform };
        // The Item row holds label, value and added-score texts and is hidden as a template.
        rating.itemPanel = listTemplate(ui, "RatingDlg/Items", "Lab-ShowItems", "Lab-ShowItemsValue", "Lab-ShowAddScore");
        // All four result buttons share rating.onClick.
        foreach (string name in new[] { "BtnRestart", "BtnUpload", "BtnRank", "BtnNext" })
            button(ui, "RatingDlg/" + name, rating.onClick);
    }
}
