/*
 * Runs the garage front end of a racing game: it picks which top-level screen is visible, shows
 * and switches the displayed car, and handles buying, painting, upgrading and maintenance of cars
 * with gold or diamonds. Screen changes go through three state machines: SetState for the
 * top-level screen, SetGarageState for the garage sub-screen, and setPopupState for a single
 * popup. Each one calls its leave method, stores the new state, then calls its enter method. Other
 * parts of the program reach this object through MsgFacade messages handled in handleMsg, and
 * payment callbacks come back the same way. Persistent progress lives in LocalDB. The car model
 * and its stat panels are rebuilt by updateCurCar, which most actions call after they change a
 * car.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using XUtils;
using Car = XGameConfigs.Car;
using CarRange = XGameConfigs.CarRange;
using CarPrice = XGameConfigs.CarPrice;
using Price = XGameConfigs.Price;
using PriceType = XGameConfigs.PriceType;
using MatchType = XGameConfigs.MatchType;
using MissionType = XGameConfigs.MissionType;

/// <summary>
/// Registers itself as a MsgFacade mediator in Awake, so it receives messages in handleMsg until
/// the Loading state removes it.
/// </summary>
public class GarageScene : MonoBehaviour, MsgMediator {

	/// <summary>
	/// Top-level screens. Only one is active at a time, and SetState moves between them.
	/// </summary>
	public enum State
	{
		Garage,
		SelectMatch,	//弃用
		Loading,
		SelectLevel,
		MainMenu,
	}

	/// <summary>
	/// Sub-screens inside the Garage state. The previous value is passed to enterGarageState so
	/// that camera and panel animations can depend on where the player came from.
	/// </summary>
	public enum GarageState
	{
		CarList,
		Painting,
		Upgrade,
		Maintain,
		CarSale,
	}

	/// <summary>
	/// At most one popup is open at a time. OnBack closes any open popup before it does anything
	/// else.
	/// </summary>
	public enum PopupState
	{
		None,
		Mission,
		Shop,
		DriverInfo,
		LoginReward,
		FreeCoin,
		BuyCarTip,
		CDKey,
	}

	public enum AntiAliasingLevel
	{
		X0,
		X2,
		X4,
		X8,
	}

	/// <summary>
	/// 抗锯齿等级，可在Inspecter窗口中编辑
	/// </summary>
	public AntiAliasingLevel antiLevel = AntiAliasingLevel.X0;  
	
	public bool testGuide = false;	//测试指引

	/// <summary>
	/// 记录当前抗锯齿等级
	/// </summary>
	public static AntiAliasingLevel curAntiLevel;

	public GameObject sceneRoot;
	
	public Transform carRoot;

	/// <summary>
	/// Car instance now shown under carRoot. updateCurCar replaces it each time the displayed car
	/// changes.
	/// </summary>
	[NonSerialized()]
	private Transform currentCarTrans;
	public GameObject uiGarage;
	public UISelectMatch uiSelectMatch;
	public UISelectLevel uiSelectLevel;
	public GameObject uiLoadingCanvas;
	public UIMainMenu uiMainMenu;
	public string bgMusicName = "BGM-Garage";
	public DriverInfo driverInfo;
	public MaintainTimerDlg maintainTimerDlg;
	public MissionDlg missionDlg;
	public ShopDlg shopDlg;
	public LoginRewardDlg loginRewardDlg;
	public FreeCoinDlg freeCoinDlg;
	public SettingDlg setting;
	public RankDlg rankDlg;
	public ChangeNameDlg changeNameDlg;
	public MaintainDlg maintainDlg;
	public NoticeDlg noticeDlg;
	public CDKeyDlg cdKeyDlg;
	public ActiveSaleDlg activeSaleDlg;
	public CarSaleDlg carSaleDlg;

	public GameObject uiOperateMenu;
	public GameObject uiOperateColor;
	public GameObject uiCarColors;
	public GameObject uiOperateUpgrade;
	public GameObject uiCarArgument;
	public GameObject uiCarTitle;
	public Text uiCarIndex;
	public UIProgressBar uiTopSpd;
	public UIProgressBar uiAcc;
	public UIProgressBar uiNosSpd;
	public UIProgressBar uiHandle;
	public Image carRange;
	public Text goldNum;
	public Text diamondNum;
	public Text totalStar;
	public GameObject carUnlockEffect;
	public GameObject waitMask;

	/// <summary>
	/// Static, so the PlayerState analytics event is sent only once per run, however many times the
	/// scene is reloaded.
	/// </summary>
	private static bool playerStateSent = false;

	/// <summary>
	/// -1 means no car has been shown yet. enterGarageState then falls back to LocalDB.curCarIdx.
	/// </summary>
	private int curCarIdx = -1;
	/// <summary>
	/// Colour picked in the painting panel but not yet applied. It stays -1 until a swatch is
	/// clicked, and onPaintColor ignores -1.
	/// </summary>
	private int curColorIdx = -1;
	private CarInGarage currentCar;

	private State curState;
	private GarageState curGarageState;
	
	/// <summary>
	/// Previous car instance, kept alive while it slides out. It is destroyed when its tween
	/// completes or when the next switch begins.
	/// </summary>
	private Transform lastCarTrans;
	/// <summary>
	/// True while the slide tween runs. Non-forced updateCurCar calls are ignored while it is set,
	/// so rapid left/right taps cannot stack cars.
	/// </summary>
	private bool carTweening = false;

	private PopupState curPopupState = PopupState.None;
	private Transform[] colorItems;
	private GameObject buyCarTip;

	private Transform topUiPanel;		//顶部UI面板
	/// <summary>
	/// Static across scene loads. The first load opens the main menu, and later loads (coming back
	/// from a race) open the garage directly.
	/// </summary>
	private static bool firstStart = true;

	/// <summary>
	/// LocalDB must be initialised here, before Start, because Start and init read saved values
	/// straight away.
	/// </summary>
	private void Awake()
	{
		LocalDB.init();

		MsgFacade.registorMediator(this);
	}

	// Use this for initialization
	void Start () {

		// Forces 30 fps, no MSAA and normal time scale each time the scene starts, whatever a race
		// scene may have set.
		Application.runInBackground = false;

		// Only on reloads, the resolution is set to 90% of the stored screen size. For example,
		// 1920x1080 becomes 1728x972.
		if (!firstStart)
		{
			Screen.SetResolution((int)(XGlobal.screenW * 0.9f), (int)(XGlobal.screenH*0.9f), true);
		}

		Application.targetFrameRate = 30;
		QualitySettings.antiAliasing = 0;
		Time.timeScale = 1;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// Car 0 is unlocked on every start, so the player always owns at least one car.
		LocalDB.updateCarUnlocked (0, true);

		init ();


        //设置购买验证回调
		FacadeListener.OnPaymentSuccessEvent -= onPaymentSuccess;
		// Each handler is removed before it is added, so every static payment handler stays
		// subscribed exactly once even after the scene loads again.
		FacadeListener.OnPaymentSuccessEvent += onPaymentSuccess;
		FacadeListener.OnPaymentCancelEvent -= onPaymentFailed;
		FacadeListener.OnPaymentCancelEvent += onPaymentFailed;
		FacadeListener.OnPaymentFailureEvent -= onPaymentFailed;
		FacadeListener.OnPaymentFailureEvent += onPaymentFailed;
		FacadeListener.OnPaymentTimesOutEvent -= onPaymentFailed;
		FacadeListener.OnPaymentTimesOutEvent += onPaymentFailed;

        //关闭闪屏页Banner
		Facade.Instance.CloseBanner();

        //服务器获取名字
		if (LocalDB.getDriverName ().Equals ("NoneYsk")) {
			// A name is requested from the server only while the stored driver name is still the
			// placeholder string. The handler uses the same remove-then-add pattern.
			FacadeListener.OnIvyGetNameEvent -= getNameAction;
			FacadeListener.OnIvyGetNameEvent += getNameAction;
			Facade.Instance.RequestIvyName ();
		}
        // Logs the TotalCar achievement progress at warning level, for inspection during
        // development.
        Debug.LogWarning("totalCar: "+ LocalDB.getMissionProgress(XGameConfigs.MissionType.TotalCar, MissionDlg.ContentType.Achieve, XGlobal.instance.getAchieveMissionTypeIdx(XGameConfigs.MissionType.TotalCar)));
	}

    /// <summary>
    /// Turns the SDK payment callback into a PaySuccess message, so handleMsg and paySuccess run on
    /// this scene's mediator.
    /// </summary>
    public static void onPaymentSuccess(int billingId, string data)
    {
        MsgFacade.sendMsg(MsgFacade.MsgType.PaySuccess, billingId);
    }

    /// <summary>
    /// Cancel, failure and timeout all route here, so payFailed cannot tell them apart.
    /// </summary>
    public static void onPaymentFailed(int billingId, string data)
    {
		MsgFacade.sendMsg(MsgFacade.MsgType.PayFailed, billingId);
    }

	/// <summary>
	/// The placeholder name is checked again, so a name the player chose while the request was
	/// pending is not overwritten.
	/// </summary>
	public static void getNameAction(bool state, string nameData){
		if (state) {
			if (LocalDB.getDriverName ().Equals ("NoneYsk")) {
				LocalDB.updateDriverName (nameData);
			} 
		} else {
		}
	}
	
	/// <summary>
	/// Setup run once per scene load from Start: audio from saved settings, colour swatches, saved
	/// car colours, stat bar scales, currency labels, then the first state.
	/// </summary>
	private void init()
	{
		AudioPlayer.instance.updateMusicState(LocalDB.musicOn);
		AudioPlayer.instance.updateSoundState(LocalDB.soundOn);
		AudioPlayer.instance.setMusicVolume(LocalDB.musicVolume);
		AudioPlayer.instance.setSoundVolume(LocalDB.soundVolume);
		AudioPlayer.instance.playMusic(bgMusicName);
		
		Transform item = null;
		// One swatch is created per entry in carColors. colorItems keeps them so that their lock
		// icons can be toggled later.
		colorItems = new Transform[XGlobal.instance.carColors.Length];
		for (int i = 0, size = XGlobal.instance.carColors.Length; i < size; ++i)
		{
			// Swatches sit 80 units apart starting at x = 40, so swatch 0 is at 40, swatch 1 at
			// 120 and swatch 2 at 200.
			item = Tools.instantiateUI(XGamePrefabs.instance.uiPaintListItem, uiCarColors.transform,
			                           new Vector3(i*80+40, 0, 0)).transform;
			item.GetComponent<Image>().color = XGlobal.instance.carColors[i];
			colorItems[i] = item;

			UIButton btn = item.GetComponent<UIButton>();
			// The swatch index is stored on the button, so OnColorSelected can tell which colour
			// was clicked.
			btn.bindData.intValue = i;
			btn.onClick += OnColorSelected;
		}

		List<XUser.CarData> carDataList = XUser.instance.getCarDataList();
		int selectIdx = 0;
		int colorSize = XGlobal.instance.carColors.Length;
		// Each car's saved colour index is applied to its runtime data. Indices outside carColors,
		// such as -1, are skipped and the car keeps its existing colour.
		for (int i = carDataList.Count - 1; i >= 0; --i)
		{
			selectIdx = LocalDB.getCarCurColor(i);
			if (selectIdx >= 0 && selectIdx < colorSize)
			{
				carDataList[i].color = XGlobal.instance.carColors[selectIdx];
			}
		}


		uiTopSpd.MaxValue = XGameConfigs.instance.maxTopSpeed;
		// The acceleration bar shows KMH2Acc divided by the acceleration value, so a smaller value
		// fills more of the bar. updateCarProperty uses the same inversion.
		uiAcc.MaxValue = XGlobal.XReadOnly.KMH2Acc / XGameConfigs.instance.maxAcc;
		uiNosSpd.MaxValue = XGameConfigs.instance.maxNosSpeed;
		uiHandle.MaxValue = XGameConfigs.instance.maxHandle;

		updateNums();

		uiLoadingCanvas.SetActive(false);

		totalStar.text = LocalDB.totalStar.ToString();

		// The first load in a run shows the main menu. Every later load goes straight to the
		// garage car list.
		if (firstStart)
		{
			firstStart = false;
			SetState(State.MainMenu);
		}
		else
		{
			// While a forced guide is pending, the displayed car is reset to car 0 and the guide
			// flag is cleared.
			if (LocalDB.hasForceGuide)
			{
				LocalDB.updateCurCarIdx(0);

				LocalDB.updateForceGuide(false);
			}

			// Both calls force the state, so the enter logic runs even when the stored state
			// already equals the target.
			SetState(State.Garage, true);
			SetGarageState(GarageState.CarList, true);

			long firstStartTime = LocalDB.getFirstStartTime ();
			// Ticks since 1970-01-01 local time, divided by 10,000,000 ticks per second, gives a
			// timestamp in seconds that is compared with the saved first-start time.
			long timeStamp = (DateTime.Now.Ticks - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).Ticks)/10000000;

			// The car named by the last login-reward entry is unlocked once at least 7 days have
			// passed since first start. For example, a gap of 604800 seconds divided by 86400
			// gives 7, which qualifies.
			if (!LocalDB.isCarUnlocked(loginRewardDlg.rewardSet [loginRewardDlg.rewardSet.Length - 1].reward1Num)) {
				if ((int)((timeStamp - firstStartTime) / 86400) >= 7) {
						LocalDB.updateCarUnlocked (loginRewardDlg.rewardSet [loginRewardDlg.rewardSet.Length - 1].reward1Num, true);
				}
			}
		}

		// The buy-car tip is looked up under TOP and hidden at start. It is only shown through
		// PopupState.BuyCarTip.
		buyCarTip = transform.Find("TOP/BuyCarTip").gameObject;
		buyCarTip.gameObject.SetActive(false);

		topUiPanel = transform.Find("TOP");
	}

	/// <summary>
	/// Passing curCarIdx-1 here (and curCarIdx+1 in OnRight) relies on updateCurCar to wrap past
	/// either end of the car list.
	/// </summary>
	public void OnLeft()
	{
		updateCurCar(curCarIdx-1, false, true, true);
	}

	public void OnRight()
	{
		updateCurCar(curCarIdx+1, false, false, true);
	}

	public void OnBack()
	{
		// An open popup takes priority: the first back press closes it and changes nothing else.
		if (curPopupState != PopupState.None)
		{
			setPopupState(PopupState.None);
			return;
		}
		switch (curState)
		{
		case State.Garage:
			
			// In the garage, any sub-screen returns to the car list, and the car list itself
			// returns to the main menu.
			switch (curGarageState)
			{
			case GarageState.CarList:
				SetState(State.MainMenu);
				break;
			default:
				SetGarageState(GarageState.CarList);
				break;
			}

			break;
			
		case State.SelectMatch:
			SetState(State.SelectLevel);
			break;
			
		case State.SelectLevel:
			SetState(State.Garage);
			break;
		}
	}

	public void OnOperateColor()
	{
		SetGarageState(GarageState.Painting);
	}

	public void OnOperateUpgrade()
	{
		SetGarageState(GarageState.Upgrade);
	}

	public void OnOperateMaintain()
	{
		SetGarageState(GarageState.Maintain);
	}

	private void OnColorSelected(UIButton button)
	{
		// Previews the colour on the car body's material only. Nothing is saved until onPaintColor
		// runs.
		int colorIdx = button.bindData.intValue;
		curColorIdx = colorIdx;
		Color color = XGlobal.instance.carColors[colorIdx];
		currentCar.bodyRenderer.material.color = color;

		if (LocalDB.isColorUnlocked(curCarIdx, colorIdx)) {
			uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text = "0";
		} else {
			// The price label is 0 when the colour is already unlocked or the VIP level paints for
			// free, and 2 otherwise, which matches the 2 diamonds onPaintColor charges.
			if (LocalDB.vipLv >= 0 && XGlobal.instance.vipSet [LocalDB.vipLv].paintForFree) {
				uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text = "0";
			} else {
				uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text = "2";
			}
		}
		// The paint button starts disabled on entering Painting and becomes usable once any swatch
		// is chosen.
		uiOperateColor.transform.Find("Btn-Painting").GetComponent<Button>().interactable = true;
	}

	public void OnNext()
	{
		// Moves on to level selection only for an unlocked car, and saves progress first.
		if (LocalDB.isCarUnlocked(curCarIdx)) {
			SetState (State.SelectLevel);
			LocalDB.save ();
		}  else {
		}
	}

	public void OnRaceNow()
	{
		// Chooses the car to race with for the selected match, starts the level if that car is
		// usable, and otherwise sends the player back to the garage showing that car.
		XGameConfigs.Match match = XGameConfigs.instance.matchLevels[XGlobal.curBigLv].matches[XGlobal.curSubLv];

		//计算进入比赛的car Idx
		int targetCarIdx = LocalDB.curCarIdx;
		// A match that names a specific car always uses it. Otherwise a required car range narrows
		// the choice.
		if (match.needCarIdx >= 0)
		{
			targetCarIdx = match.needCarIdx;
		}
		else if (match.needCarRange != CarRange.None)
		{
			List<Car> carCfg = XGameConfigs.instance.cars;
			int maxRangeCarIdx = -1, minRangeCarIdx = carCfg.Count, unlockedCarIdx = -1;
			// The scan runs from the highest index down, so the first in-range match is the
			// highest index. The loop stops at the first in-range car that is unlocked, not under
			// maintenance, and below the maintenance threshold.
			for (int i = carCfg.Count - 1; i >= 0; --i)
			{
				if (carCfg[i].carRangeId == match.needCarRange)
				{
					if (i > maxRangeCarIdx)
					{
						maxRangeCarIdx = i;
					}
					if (i < minRangeCarIdx)
					{
						minRangeCarIdx = i;
					}
					if (LocalDB.isCarUnlocked(i) && (LocalDB.getCarStartMaintainTime(i) <= 0) && ((LocalDB.getCarReducedMaintainNum(i) < XGlobal.XReadOnly.MAX_MAINTAIN_NUM)))
					{
						unlockedCarIdx = i;
						break;
					}
				}
			}

			// The current car wins if it is in range and usable. Next comes the highest-index
			// usable car in range, and last the highest-index car in range, even if it cannot be
			// used.
			bool curCarMaintainNeeded = LocalDB.getCarReducedMaintainNum(LocalDB.curCarIdx) >= XGlobal.XReadOnly.MAX_MAINTAIN_NUM;
			bool curCarMaintaining = LocalDB.getCarStartMaintainTime(LocalDB.curCarIdx) > 0;
			if (XGameConfigs.instance.cars[LocalDB.curCarIdx].carRangeId == match.needCarRange && !curCarMaintainNeeded && !curCarMaintaining)
			{
				targetCarIdx = LocalDB.curCarIdx;
			}
			else if (unlockedCarIdx >= 0)
			{
				targetCarIdx = unlockedCarIdx;
			}
			else
			{
				targetCarIdx = maxRangeCarIdx;
			}
		}

		bool carMaintainNeeded = LocalDB.getCarReducedMaintainNum(targetCarIdx) >= XGlobal.XReadOnly.MAX_MAINTAIN_NUM;
		bool carMaintaining = LocalDB.getCarStartMaintainTime(targetCarIdx) > 0;
		// A test-drive match starts regardless of lock or maintenance state. Any other match needs
		// the chosen car to be unlocked and free of maintenance.
		if ((LocalDB.isCarUnlocked(targetCarIdx) && !carMaintainNeeded && !carMaintaining) || match.type == MatchType.TestDrive)
		{
			LocalDB.updateCurCarIdx (targetCarIdx);
		}
		else
		{
			SetState(State.Garage);
			// Unlocked cars, or cars unlocked by other means, are only shown. Cars sold for gold
			// or diamonds also open the car-sale dialog.
			if (LocalDB.isCarUnlocked(targetCarIdx) || (XGameConfigs.instance.cars[targetCarIdx].unlockPrice.priceType == PriceType.Other))
			{
				updateCurCar(targetCarIdx, true, false, false);
			}
			else
			{
				MsgFacade.sendMsg(MsgFacade.MsgType.ShowCarSaleDlg, CarSaleDlg.CarSaleFrom.SelectMatch);
				updateCurCar(targetCarIdx, true, false, false);
				carSaleDlg.updateContent(CarSaleDlg.CarSaleFrom.SelectMatch, targetCarIdx);
			}
			return;
		}

		// The level key is "big_sub". For example, curBigLv 2 and curSubLv 5 give "2_5". The match
		// config is stored before Loading reads its scene.
		Facade.Instance.startLevel(string.Concat(XGlobal.curBigLv, "_", XGlobal.curSubLv));
		XGlobal.instance.curCfgMatch = match;
		SetState(State.Loading);
	}

	public void onBuyCar()
	{
		// Buys the displayed car if it is locked. The path taken depends on how the car is priced.
		if (!LocalDB.isCarUnlocked(curCarIdx))
		{
			CarPrice price = XGameConfigs.instance.cars[curCarIdx].unlockPrice;

			// Money-priced cars are not handled here, so the method returns without doing
			// anything.
			if (price.priceType == PriceType.Money)
			{
				return;
			}

			// Cars unlocked by other means open the login reward popup instead of taking a
			// payment.
			if (price.priceType == PriceType.Other)
			{
				setPopupState(PopupState.LoginReward);
			}
			else
			{
				// The VIP discount is applied as a multiplier of (1 + carBuyOff). For example, a
				// price of 1000 with carBuyOff -0.2 becomes 800.
				float carBuyOff = 0;
				if (LocalDB.vipLv >= 0)
				{
					carBuyOff = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
				}
				doBuy(price.priceType, (int)((price.price) * (1+carBuyOff)), delegate {
					showCarEffect();
					LocalDB.updateCarUnlocked(curCarIdx, true);
					updateCurCar(curCarIdx, true, false, false);
				});
			}
		}
	}

	public void onPaintColor()
	{
		// Does nothing when no swatch is selected or the chosen colour is already the saved one.
		if (curColorIdx < 0 || curColorIdx == LocalDB.getCarCurColor(curCarIdx))
		{
			return;
		}

		// A locked colour is unlocked for free at a VIP level with paintForFree, otherwise for 2
		// diamonds. Without 2 diamonds the shop opens on the diamond tab and the colour is not
		// applied.
		if (!LocalDB.isColorUnlocked(curCarIdx, curColorIdx)) {
			if (LocalDB.vipLv >= 0 && XGlobal.instance.vipSet [LocalDB.vipLv].paintForFree) {
				LocalDB.updateColorUnlocked (curCarIdx, curColorIdx, true);
				colorItems [curColorIdx].Find ("Icon-Lock").gameObject.SetActive (false);
				uiOperateColor.transform.Find ("Icon/Price").GetComponent<Text> ().text = "0";
			} else if (LocalDB.diamond >= 2) {
				LocalDB.updateDiamond (-2);
				LocalDB.updateColorUnlocked (curCarIdx, curColorIdx, true);
				colorItems [curColorIdx].Find ("Icon-Lock").gameObject.SetActive (false);
				uiOperateColor.transform.Find ("Icon/Price").GetComponent<Text> ().text = "0";
				updateNums ();
			} else {
				setPopupState (PopupState.Shop, ShopDlg.ShopTabState.Diamond);
				return;
			}
		}
		
		// The runtime colour and the saved index are updated together, so the colour survives a
		// reload, and each paint job counts once toward the daily task and the achievement.
		XUser.instance.GetCarData(curCarIdx).color = XGlobal.instance.carColors[curColorIdx];
		LocalDB.updateCarCurColor(curCarIdx, curColorIdx);
		
		XGlobal.instance.updateTask(MissionType.PaintCar, 1);
		XGlobal.instance.updateAchieve(MissionType.PaintCar, 1);
	}

	public void onDriverInfo()
	{
		// Acts as a toggle: pressing again while driver info is shown closes it.
		if (curPopupState == PopupState.DriverInfo)
		{
			setPopupState(PopupState.None);
		}
		else
		{
			setPopupState(PopupState.DriverInfo);
		}
	}

	/// <summary>
	/// itemType 0 is top speed, 1 acceleration, 2 nitro speed and 3 handling, which matches the
	/// UpgradeType order. The price is the upgradePrices entry at the current level for that stat,
	/// times the VIP multiplier.
	/// </summary>
	public void onUpgradeCar(int itemType)
	{
		float carBuyOff = 0;
		if (LocalDB.vipLv >= 0)
		{
			carBuyOff = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
		}

		// The number of upgradePrices entries is the level cap for all four stats. A stat whose
		// level has reached it returns before any charge.
		int curLevel = 0, maxLevel = XGameConfigs.instance.cars[curCarIdx].upgradePrices.Length;
		Price price = XGameConfigs.instance.cars[curCarIdx].upgradePrices[curLevel];
		int priceValue = 0;
		Action onSuccess = null;

		switch (itemType)
		{
		case 1:	//Acc
			curLevel = LocalDB.getCarAccLevel(curCarIdx);
			if (curLevel >= maxLevel)
			{
				return;
			}
			price = XGameConfigs.instance.cars[curCarIdx].upgradePrices[curLevel];
			priceValue = (int)(price.acc*(1+carBuyOff));
			// The closure captures curLevel, so on success the stat is saved as the level it was
			// bought at plus one, even if the closure runs later.
			onSuccess = delegate {
				showCarEffect();
				LocalDB.updateCarAccLevel(curCarIdx, curLevel + 1);
				updateUpgradeLabs();
				XGlobal.instance.updateUpgradeCarMission();
				resetUpgradeAnim(UpgradeType.Acc, true);
			};
			break;
		case 3:	//Handle
			curLevel = LocalDB.getCarHandleLevel(curCarIdx);
			if (curLevel >= maxLevel)
			{
				return;
			}
			price = XGameConfigs.instance.cars[curCarIdx].upgradePrices[curLevel];
			priceValue = (int)(price.handle*(1+carBuyOff));
			onSuccess = delegate {
				showCarEffect();
				LocalDB.updateCarHandleLevel(curCarIdx, curLevel+1);
				updateUpgradeLabs();
				XGlobal.instance.updateUpgradeCarMission();
				resetUpgradeAnim(UpgradeType.Handle, true);
			};
			break;
		case 2:	//NosSpeed
			curLevel = LocalDB.getCarNosSpeedLevel(curCarIdx);
			if (curLevel >= maxLevel)
			{
				return;
			}
			price = XGameConfigs.instance.cars[curCarIdx].upgradePrices[curLevel];
			priceValue = (int)(price.nosSpeed*(1+carBuyOff));
			onSuccess = delegate {
				showCarEffect();
				LocalDB.updateCarNosSpeedLevel(curCarIdx, curLevel+1);
				updateUpgradeLabs();
				XGlobal.instance.updateUpgradeCarMission();
				resetUpgradeAnim(UpgradeType.NosSpeed, true);
			};
			break;
		case 0:	//TopSpeed
			curLevel = LocalDB.getCarTopSpeedLevel(curCarIdx);
			if (curLevel >= maxLevel)
			{
				return;
			}
			price = XGameConfigs.instance.cars[curCarIdx].upgradePrices[curLevel];
			priceValue = (int)(price.topSpeed*(1+carBuyOff));
			onSuccess = delegate {
				showCarEffect();
				LocalDB.updateCarTopSpeedLevel(curCarIdx, curLevel+1);
				updateUpgradeLabs();
				XGlobal.instance.updateUpgradeCarMission();
				resetUpgradeAnim(UpgradeType.TopSpeed, true);
			};
			break;
		}

		doBuy(price.priceType, priceValue, onSuccess);
	}

	/// <summary>
	/// Sets all four stats to the cap in a single purchase of fullUpgradePrice, with the VIP
	/// multiplier, then replays the upgrade effect on every stat.
	/// </summary>
	public void onUpgradeFull()
	{
		float carBuyOff = 0;
		if (LocalDB.vipLv >= 0)
		{
			carBuyOff = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
		}
		// The full level equals the upgradePrices length, the same value the per-stat checks treat
		// as maximum.
		int fullLevel = XGameConfigs.instance.cars[curCarIdx].upgradePrices.Length;
		CarPrice fullPrice = XGameConfigs.instance.cars[curCarIdx].fullUpgradePrice;
		doBuy(fullPrice.priceType, (int)(fullPrice.price*(1+carBuyOff)), delegate {
			LocalDB.updateCarAccLevel(curCarIdx, fullLevel);
			LocalDB.updateCarHandleLevel(curCarIdx, fullLevel);
			LocalDB.updateCarNosSpeedLevel(curCarIdx, fullLevel);
			LocalDB.updateCarTopSpeedLevel(curCarIdx, fullLevel);
			updateUpgradeLabs();
			
			showCarEffect();
			resetUpgradeAnim(UpgradeType.Acc, true);
			resetUpgradeAnim(UpgradeType.Handle, true);
			resetUpgradeAnim(UpgradeType.NosSpeed, true);
			resetUpgradeAnim(UpgradeType.TopSpeed, true);
		});
	}

	public void onCommingSoon()
	{
		Facade.Instance.Toast("Comming Soon");
	}

	public void onFreeGold()
	{
		setPopupState(PopupState.FreeCoin);
	}

	public void commonClick(GameObject btn)
	{
		// Routes buttons that share this handler by their GameObject name. Unknown names are
		// ignored.
		switch (btn.name)
		{
		case "BtnMission":
			// While mission rewards are unclaimed and the mission popup is not already open, a
			// video ad is shown first, unless the player has the ad-free flag.
			if (XGlobal.missionRewardNoGettedCount > 0 && curPopupState != PopupState.Mission) {
				if(!LocalDB.hasFreeAd)
				{
					Facade.Instance.ShowAd(AD_MODE.VIDEO, AD_POS.PosMissionIcon);
				}
			}

			setPopupState(PopupState.Mission);
			break;

		case "BtnShop":
			setPopupState(PopupState.Shop);
			break;

		case "Btn-AD2":
			setPopupState(PopupState.LoginReward);
			break;

		case "vip":
			setPopupState(PopupState.Shop, ShopDlg.ShopTabState.Vip);
			break;

		case "GIFTS":
			setPopupState(PopupState.Shop, ShopDlg.ShopTabState.CarGift);
			break;

		case "GetNow":
			float carBuyOff = 0;
			if (LocalDB.vipLv >= 0)
			{
				carBuyOff = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
			}
			CarPrice price = XGameConfigs.instance.cars[LocalDB.curCarIdx].unlockPrice;
			// The quick-buy price is the VIP-adjusted unlock price of the saved current car, then
			// cut to 80%. For example, 1000 with no discount becomes 800.
			int finalPrice = (int)((price.price) * (1+carBuyOff));
			finalPrice = (int)(finalPrice * 0.8f);
			doBuy(price.priceType, finalPrice, delegate {
				showCarEffect();
				LocalDB.updateCarUnlocked(LocalDB.curCarIdx, true);
				updateCurCar(curCarIdx, true, false, false);

				setPopupState(PopupState.None);
			}, delegate {
				shopDlg.setHideEvent(delegate {
					DelayInvoke.delayDo(delegate {
						setPopupState(PopupState.BuyCarTip);
					}, 0.1f);
				});
			});
			break;

		case "Later":
			setPopupState(PopupState.None);
			break;

		case "Btn-MoneyAdd":
		case "Btn-DiamondAdd":
			setPopupState(PopupState.Shop);
			break;
		case "Btn-CDKEY":
			setPopupState(PopupState.CDKey);
			break;
		}
	}

	/// <summary>
	/// Ignores a repeat of the current state unless force is set. The force flag is how init and
	/// ShowGarage rerun the Garage enter logic.
	/// </summary>
	private void SetState(State st, bool force = false)
	{
		if (curState == st && !force)
		{
			return;
		}
		leaveState();
		curState = st;
		enterState();
	}
	
	/// <summary>
	/// 初始化，进入时被调
	/// </summary>
	private void enterState()
	{
		// Activates the new top-level screen. Garage also runs mission checks, notices, login
		// rewards and analytics.
		switch (curState)
		{
		
		case State.Garage:
			uiGarage.SetActive(true);
			sceneRoot.SetActive(true);

			// Mission progress is re-checked each time the garage opens, for example after coming
			// back from a race.
			XGlobal.instance.checkMissionProgress();

			if (XGlobal.hasNotice)
			{
				MsgFacade.sendMsg(MsgFacade.MsgType.ShowNoticeDlg);
			}

			// The login reward opens after a 0.2 s delay. If the driver still has the placeholder
			// name, the change-name dialog is chained to open 0.2 s after the reward dialog hides.
			if (LocalDB.hasLoginReward)
			{
				StartCoroutine(DelayInvoke.start(delegate {
					setPopupState(PopupState.LoginReward);
					if (LocalDB.getDriverName().Equals("NoneYsk")) {
						loginRewardDlg.setHideEvent(delegate {
							DelayInvoke.delayDo(delegate {
								changeNameDlg.show();
							}, 0.2f);
						});
					}
				}, 0.2f));
			}
			else
			{
				// isPlayerHappy is cleared whether or not the prompt shows, so each happy event
				// gives one 50% chance of the rating prompt.
				if (XGlobal.isPlayerHappy)
				{
					XGlobal.isPlayerHappy = false;
					if (UnityEngine.Random.Range(0, 100) < 50)
					{
						TipManager.showTip(TipManager.TipMode.RatePush);
					}
				}

				if (!playerStateSent)
				{
					playerStateSent = true;
					DelayInvoke.delayDo(delegate {
						XGlobal.instance.checkMissionProgress();
						// Values are bucketed before sending. For example, 25000 gold is sent as 2
						// and 120 diamonds as 2.
						Facade.Instance.onEvent("PlayerState", "PlayerState", string.Concat(
							"gold/10000,", (int)LocalDB.gold / 10000,
							",diamond/50,", (int)LocalDB.diamond / 50,
							",vipLevel,", LocalDB.vipLv,
							",totalCar,", LocalDB.getMissionProgress(MissionType.TotalCar, MissionDlg.ContentType.Achieve, XGlobal.instance.getAchieveMissionTypeIdx(MissionType.TotalCar)),
							",totalStar,", LocalDB.getMissionProgress(MissionType.TotalStar, MissionDlg.ContentType.Achieve, XGlobal.instance.getAchieveMissionTypeIdx(MissionType.TotalStar)),
							",totalMatch,", LocalDB.getMissionProgress(MissionType.TotalMatch, MissionDlg.ContentType.Achieve, XGlobal.instance.getAchieveMissionTypeIdx(MissionType.TotalMatch)),
							",completeAchieve,", XGlobal.curCompleteAchieveCount));
					}, 5f);
				}
			}
			break;
		
		case State.SelectMatch:
			uiSelectMatch.show();
			break;
		
		case State.Loading:
			// Progress is saved and the mediator removed before this object deactivates, so no
			// message reaches a scene that is about to unload.
			LocalDB.save();
			MsgFacade.removeMediator(this);
			uiLoadingCanvas.SetActive(true);
			gameObject.SetActive(false);
			// A pending forced guide loads the guide scene in place of the selected match's scene.
			if (LocalDB.hasForceGuide)
			{
				UILoading.LoadGameLevel(XGlobal.XReadOnly.GUIDE_SCENE);
			}
			else
			{
				UILoading.LoadGameLevel(XGlobal.instance.curCfgMatch.scene);
			}
			break;
		
		case State.MainMenu:
			uiMainMenu.show();
			break;
		
		case State.SelectLevel:
			uiSelectLevel.show();
			break;
		}
	}
	
	/// <summary>
	/// 离开状态时被调
	/// </summary>
	private void leaveState()
	{
		// Loading has no case because entering it deactivates the whole object.
		switch (curState)
		{
		
		case State.Garage:
			uiGarage.SetActive(false);
			sceneRoot.SetActive(false);
			break;
		
		case State.SelectMatch:
			uiSelectMatch.hide();
			break;
			
		case State.MainMenu:
			uiMainMenu.hide();
			break;
		
		case State.SelectLevel:
			uiSelectLevel.hide();
			break;
		}
	}

	/// <summary>
	/// The previous sub-state is passed to enterGarageState so the car list can play the panel-down
	/// animation only after Upgrade or CarSale.
	/// </summary>
	private void SetGarageState(GarageState st, bool force = false)
	{
		if (curGarageState == st && !force)
		{
			return;
		}
		leaveGarageState();
		GarageState last = curGarageState;
		curGarageState = st;
		enterGarageState(last);
	}

	private void leaveGarageState()
	{
		switch (curGarageState)
		{
		// The stats panel is hidden on leaving CarList, Upgrade and CarSale, and the next enter
		// turns it back on where needed.
		case GarageState.CarList:
			uiOperateMenu.SetActive(false);
			uiCarArgument.SetActive(false);
			break;

		case GarageState.Painting:
			uiOperateColor.SetActive(false);
			break;

		case GarageState.Upgrade:
			uiOperateUpgrade.SetActive(false);
			uiCarArgument.SetActive(false);
			// Upgrade and CarSale lower the camera and lock drag rotation. Leaving them restores
			// the camera and gives drag control back.
			Camera.main.GetComponent<Animator>().Play("CameraUpgradeUp");

			carRoot.GetComponent<DragRotate>().manualRot = false;
			carRoot.GetComponent<DragRotate>().dragRegion.gameObject.SetActive(true);
			break;

		case GarageState.Maintain:
			maintainDlg.hide();
			break;

		case GarageState.CarSale:
			carSaleDlg.hide();
			uiCarArgument.SetActive(false);
			topUiPanel.gameObject.SetActive(true);
			Camera.main.GetComponent<Animator>().Play("CameraUpgradeUp");
			carRoot.GetComponent<DragRotate>().manualRot = false;
			carRoot.GetComponent<DragRotate>().dragRegion.gameObject.SetActive(true);
			break;
		}
	}

	private void enterGarageState(GarageState from)
	{
		switch (curGarageState)
		{
		case GarageState.CarList:
			uiOperateMenu.SetActive(true);
			uiCarArgument.SetActive(true);
			if (from == GarageState.Upgrade || from == GarageState.CarSale)
			{
				uiCarArgument.GetComponent<Animator>().Play("CarArgMoveDown");
			}
			// Forces a rebuild of the displayed car, using the saved car when none has been shown
			// yet, so the lock, price and maintenance widgets reflect any purchase made in a
			// sub-screen.
			updateCurCar(curCarIdx<0?LocalDB.curCarIdx:curCarIdx, true, false, false);

			XGlobal.instance.checkMissionProgress();
			break;

		case GarageState.Painting:
			// Lock icons are hidden for every swatch at a VIP level that paints for free.
			// Otherwise a swatch shows its lock only if that colour is still locked for the
			// current car.
			bool paintForFree = (LocalDB.vipLv >= 0 && XGlobal.instance.vipSet [LocalDB.vipLv].paintForFree);
			for (int i = 0, len = colorItems.Length; i < len; ++i) {
				colorItems[i].Find("Icon-Lock").gameObject.SetActive(!paintForFree && !LocalDB.isColorUnlocked(curCarIdx, i));
			}
			uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text = "0";
			uiOperateColor.transform.Find("Btn-Painting").GetComponent<Button>().interactable = false;
			uiOperateColor.SetActive(true);
			maintainTimerDlg.hide();
			break;

		case GarageState.Upgrade:
			uiOperateUpgrade.SetActive(true);
			uiCarArgument.SetActive(true);
			uiCarArgument.GetComponent<Animator>().Play("CarArgMoveUp");
			Camera.main.GetComponent<Animator>().Play("CameraUpgradeDown");
			// The car is turned to 145 degrees and the drag region is disabled, so the player
			// cannot rotate it while the upgrade view is open.
			carRoot.GetComponent<DragRotate>().RotateToEulerAngle(145);
			carRoot.GetComponent<DragRotate>().dragRegion.gameObject.SetActive(false);
			
			updateUpgradeLabs();
			maintainTimerDlg.hide();
			resetUpgradeAnim(UpgradeType.Acc, false);
			resetUpgradeAnim(UpgradeType.Handle, false);
			resetUpgradeAnim(UpgradeType.NosSpeed, false);
			resetUpgradeAnim(UpgradeType.TopSpeed, false);
			break;

		case GarageState.Maintain:
			maintainDlg.show();
			maintainTimerDlg.hide();
			break;

		// The sale view hides the top bar. Leaving CarSale turns it back on.
		case GarageState.CarSale:
			carSaleDlg.show();
			topUiPanel.gameObject.SetActive(false);
			uiCarArgument.SetActive(true);
			uiCarArgument.GetComponent<Animator>().Play("CarArgMoveUp");
			maintainTimerDlg.hide();
			Camera.main.GetComponent<Animator>().Play("CameraUpgradeDown");
			carRoot.GetComponent<DragRotate>().RotateToEulerAngle(145);
			carRoot.GetComponent<DragRotate>().dragRegion.gameObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// Does nothing if the requested popup is already open. shopState is only used when the new
	/// popup is Shop.
	/// </summary>
	private void setPopupState(PopupState popupSt, ShopDlg.ShopTabState shopState = ShopDlg.ShopTabState.Diamond)
	{
		if (curPopupState == popupSt)
		{
			return;
		}
		leavePopupState();
		curPopupState = popupSt;
		enterPopupState(shopState);
	}

	private void leavePopupState()
	{
		switch (curPopupState)
		{
		case PopupState.DriverInfo:
			driverInfo.hide();
			break;

		case PopupState.Mission:
			missionDlg.hide();
			break;

		case PopupState.None:
			break;

		case PopupState.Shop:
			shopDlg.hide();
			break;

		case PopupState.LoginReward:
			loginRewardDlg.hide();
			break;

		case PopupState.FreeCoin:
			freeCoinDlg.hide();
			break;

		case PopupState.BuyCarTip:
			buyCarTip.SetActive(false);
			break;

		case PopupState.CDKey:
			cdKeyDlg.hide();
			break;
		}
	}

	private void enterPopupState(ShopDlg.ShopTabState shopState)
	{
		switch (curPopupState)
		{
		case PopupState.DriverInfo:
			driverInfo.show();
			break;
		
		case PopupState.Mission:
			missionDlg.show();
			break;

		case PopupState.None:
			break;

		case PopupState.Shop:
			shopDlg.show();
			shopDlg.setShopTab(shopState);
			break;

		case PopupState.LoginReward:
			loginRewardDlg.show();
			break;

		case PopupState.FreeCoin:
			freeCoinDlg.show();
			break;

		// Shows the same 80% quick-buy price as the GetNow button, with the gold or diamond icon
		// matching the car's price type.
		case PopupState.BuyCarTip:
			buyCarTip.SetActive(true);
			float carBuyOff = 0;
			if (LocalDB.vipLv >= 0)
			{
				carBuyOff = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
			}
			CarPrice price = XGameConfigs.instance.cars[LocalDB.curCarIdx].unlockPrice;
			int finalPrice = (int)((price.price) * (1+carBuyOff));
			finalPrice = (int)(finalPrice * 0.8f);
			buyCarTip.transform.Find("Diamond").gameObject.SetActive(price.priceType == PriceType.Diamond);
			buyCarTip.transform.Find("Gold").gameObject.SetActive(price.priceType == PriceType.Gold);
			buyCarTip.transform.Find("Price").GetComponent<Text>().text = finalPrice.ToString();
			break;

		case PopupState.CDKey:
			cdKeyDlg.show();
			break;
		}
	}

	/// <summary>
	/// Fills the four stat bars from the car data and writes a one-decimal performance value. A
	/// negative performance means it is computed here from saved upgrade levels.
	/// </summary>
	private void updateCarProperty(XUser.CarData data, float performance = -1)
	{
		uiTopSpd.Value = data.TopSpeed;
		uiAcc.Value = XGlobal.XReadOnly.KMH2Acc / data.Acc;
		uiNosSpd.Value = data.NosSpeed;
		uiHandle.Value = data.Handle;

		if (performance < 0)
		{
			performance = XGlobal.instance.getCarBasePerformance(curCarIdx);
			performance += XGameConfigs.instance.topSpeedPerLevel * LocalDB.getCarTopSpeedLevel(curCarIdx);
			// Each stat level adds a weighted amount to the base performance: top speed once,
			// acceleration by (3 - accPerLevel), nitro speed three times and handling six times
			// its per-level gain. updateUpgradeLabs uses the same weights.
			performance += (3 - XGameConfigs.instance.accPerLevel) * LocalDB.getCarAccLevel(curCarIdx);
			performance += 3 * XGameConfigs.instance.nosSpeedPerLevel * LocalDB.getCarNosSpeedLevel(curCarIdx);
			performance += 6 * XGameConfigs.instance.handlePerLevel * LocalDB.getCarHandleLevel(curCarIdx);
		}

		uiCarArgument.transform.Find ("BG-CarValue/Lab-Value").GetComponent<Text> ().text = string.Format ("{0:f1}", performance);
	}

	private void ShowCarTitle(Car cfg)
	{
		// Turning the title off and on restarts its activation, so it replays whenever the shown
		// car changes.
		uiCarTitle.gameObject.SetActive(false);
		uiCarTitle.gameObject.SetActive(true);
		uiCarTitle.transform.Find("Name").GetComponent<Text>().text = cfg.name;
		carRange.sprite = cfg.carRange;
	}

	/// <summary>
	/// Creates the model for car idx under carRoot, optionally sliding it in, and refreshes title,
	/// index label, colour, stats, lock and price widgets and maintenance state. Unlocked cars also
	/// become the saved current car.
	/// </summary>
	public void updateCurCar(int idx, bool force, bool leftBtn, bool tweenMove)
	{
		// Without force, reselecting the shown car or switching mid-tween is ignored. Forced calls
		// always rebuild the car.
		if (!force)
		{
			if (idx == curCarIdx || carTweening)
			{
				return;
			}
		}

		// Indices wrap at both ends. With 20 cars, -1 becomes 19 and 20 becomes 0.
		if (idx < 0)
		{
			idx = XGameConfigs.instance.cars.Count-1;
		}
		else if (idx > XGameConfigs.instance.cars.Count-1)
		{
			idx = 0;
		}

		Car cfgCar = XGameConfigs.instance.cars[idx];
		UnityEngine.Object prefabCar = cfgCar.standard;
		
		// The new car spawns at carRoot's origin, and that position is the tween target when
		// sliding.
		Transform newCarTrans = Tools.Instantiate(prefabCar, carRoot, Vector3.zero).transform;
		
		Vector3 newCarPos = newCarTrans.position;
		
		carTweening = false;
		
		// Only one previous car is kept: any car still left from an earlier slide is destroyed
		// before the current one becomes the outgoing car.
		if(currentCarTrans != null)
		{
			if(lastCarTrans != null)
			{
				UnityEngine.Object.DestroyImmediate(lastCarTrans.gameObject);
			}
			
			lastCarTrans = currentCarTrans;
			
			// When the same index is rebuilt, the old instance is removed at once with no slide.
			if(curCarIdx == idx)
			{
				if(lastCarTrans != null)
					UnityEngine.Object.DestroyImmediate(lastCarTrans.gameObject);
			}
			else if(tweenMove)
			{
				carTweening = true;
				
				Vector3 lastCarPos = lastCarTrans.position;

				Vector3 newStandby = newCarTrans.position;
				// The old car moves 15 units toward the pressed side, and the new one starts 15
				// units on the opposite side, so both travel the same way. A left press sends the
				// old car to +15 and brings the new one in from -15.
				if (leftBtn) {
					lastCarPos.x += 15;
					newStandby.x -= 15;
				} else {
					lastCarPos.x -= 15;
					newStandby.x += 15;
				}
				newCarTrans.position = newStandby;

				// Both tweens last 0.5 s. The outgoing car is destroyed when its tween completes,
				// and either completion clears carTweening.
				Go.to (lastCarTrans, 0.5f, new GoTweenConfig().position(lastCarPos))
					.setOnCompleteHandler(c =>
					{
						carTweening = false;
						if (lastCarTrans != null)
						{
							UnityEngine.Object.DestroyImmediate(lastCarTrans.gameObject);
						}
					});

				Go.to (newCarTrans, 0.5f, new GoTweenConfig().position(newCarPos))
					.setOnCompleteHandler(c =>
					{
						carTweening = false;
					});
			}
			else if(lastCarTrans != null)
			{
				// With no slide requested, the old car is removed immediately.
				UnityEngine.Object.DestroyImmediate(lastCarTrans.gameObject);
			}
		}
		
		currentCarTrans = newCarTrans;
		curCarIdx = idx;
		currentCar = currentCarTrans.GetComponent<CarInGarage>();

		ShowCarTitle(cfgCar);

		uiCarIndex.text = (idx + 1) + "/" + XGameConfigs.instance.cars.Count;

		XUser.CarData data = XUser.instance.GetCarData(idx);
		
		currentCar.bodyRenderer.material.color = data.color;

		bool unlocked = LocalDB.isCarUnlocked(idx);
		uiOperateMenu.transform.Find("MenuList").gameObject.SetActive(unlocked);
		uiOperateMenu.transform.Find("CarLocked").gameObject.SetActive(!unlocked);
		uiOperateMenu.transform.Find("Others/Icon-Lock").gameObject.SetActive(!unlocked);

		updateCarProperty(data, -1);

		// The car's default config colour is unlocked for free, so repainting it back never costs
		// diamonds.
		if (unlocked) {
			LocalDB.updateCurCarIdx (idx);

			int colorIdx = getColorIdx(cfgCar.color);
			if (!LocalDB.isColorUnlocked(idx, colorIdx))
			{
				LocalDB.updateColorUnlocked(idx, colorIdx, true);
			}
		} else {
			float carBuyOff = 0;
			if (LocalDB.vipLv >= 0)
			{
				carBuyOff = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
			}
			CarPrice price = XGameConfigs.instance.cars[idx].unlockPrice;
			uiOperateMenu.transform.Find("CarLocked/Icon-Gold").gameObject.SetActive(price.priceType == PriceType.Gold);
			uiOperateMenu.transform.Find("CarLocked/Icon-Diamond").gameObject.SetActive(price.priceType == PriceType.Diamond);
			uiOperateMenu.transform.Find("CarLocked/Text").gameObject.SetActive(price.priceType != PriceType.Other);
			// Locked cars show the VIP-adjusted unlock price and the matching currency icon. The
			// price text is hidden for cars unlocked by other means.
			uiOperateMenu.transform.Find("CarLocked/Text").GetComponent<Text>().text = ((int)((price.price) * (1+carBuyOff))).ToString();
		}

		// A car under maintenance shows the timer dialog and hides both the Next button and the
		// needs-maintenance notice.
		if (LocalDB.getCarStartMaintainTime(idx) > 0)
		{
			maintainTimerDlg.show();
			uiOperateMenu.transform.Find("Btn-Next").gameObject.SetActive(false);
			uiOperateMenu.transform.Find("NeedsMaintain").gameObject.SetActive(false);
		}
		else
		{
			maintainTimerDlg.hide();
			// A car not under maintenance needs it once its reduced-maintenance count reaches
			// MAX_MAINTAIN_NUM. That hides Next and shows the notice.
			bool maintainNeeded = LocalDB.getCarReducedMaintainNum(idx) >= XGlobal.XReadOnly.MAX_MAINTAIN_NUM;
			uiOperateMenu.transform.Find("Btn-Next").gameObject.SetActive(!maintainNeeded);
			uiOperateMenu.transform.Find("NeedsMaintain").gameObject.SetActive(maintainNeeded);
		}

		// The maintain badge appears at a count of 50. The upgrade badge shows while any stat is
		// still below full.
		uiOperateMenu.transform.Find("MenuList/Btn-Maintain/New").gameObject.SetActive(LocalDB.getCarReducedMaintainNum(idx) >= 50);
		uiOperateMenu.transform.Find("MenuList/Btn-Upgrade/New").gameObject.SetActive(!XGlobal.instance.isCarUpgradeFull(idx));
	}

	/// <summary>
	/// Returns the index of the first palette colour whose red, green and blue each lie within 0.02
	/// of the given colour, ignoring alpha. It returns -1 if none match.
	/// </summary>
	private int getColorIdx(Color color)
	{
		int idx = -1;
		Color targetColor;
		for (int i = 0, size = XGlobal.instance.carColors.Length; i < size; ++i)
		{
			targetColor = XGlobal.instance.carColors[i];
			if (Mathf.Abs(color.r - targetColor.r) < 0.02f && Mathf.Abs(color.g - targetColor.g) < 0.02f && Mathf.Abs(color.b - targetColor.b) < 0.02f)
			{
				idx = i;
				break;
			}
		}
		return idx;
	}

	public void updateNums()
	{
		goldNum.text = LocalDB.gold.ToString();
		diamondNum.text = LocalDB.diamond.ToString();
	}

	/// <summary>
	/// Dispatches MsgFacade messages. body carries an int, string or enum value depending on the
	/// message, and action is a callback passed on to some dialogs.
	/// </summary>
	public void handleMsg(MsgFacade.MsgType msgId, object body, Action action)
	{
		switch (msgId)
		{
		case MsgFacade.MsgType.ShowMainMenu:
			SetState(State.MainMenu);
			break;

		case MsgFacade.MsgType.ShowSelectLevel:
			SetState(State.SelectLevel);
			break;

		case MsgFacade.MsgType.ShowSelectMatch:
			SetState(State.SelectMatch);
			break;

		case MsgFacade.MsgType.ShowGarage:
			SetState(State.Garage);
			SetGarageState(GarageState.CarList, true);
			break;

		case MsgFacade.MsgType.ShowMaintainTimerDlg:
			maintainTimerDlg.show(action);
			break;

		case MsgFacade.MsgType.HideMaintainTimerDlg:
			maintainTimerDlg.hide();
			break;

		case MsgFacade.MsgType.UpdateNums:
			updateNums();
			break;

		case MsgFacade.MsgType.UpdateCurCar:
			updateCurCar(curCarIdx, true, false, false);
			break;

		case MsgFacade.MsgType.PaySuccess:
			paySuccess((int) body);
			break;

		case MsgFacade.MsgType.PayFailed:
			payFailed((int) body);
			break;

		case MsgFacade.MsgType.ShowLoginRewardDlg:
			setPopupState(PopupState.LoginReward);
			break;

		case MsgFacade.MsgType.HideLoginRewardDlg:
			setPopupState(PopupState.None);
			break;

		case MsgFacade.MsgType.ShowShopDlg:
			// Leaves the car-sale view before opening the shop. A non-null body is read as the
			// shop tab index.
			if (curGarageState == GarageState.CarSale)
			{
				SetGarageState(GarageState.CarList);
			}
			if (body == null)
			{
				setPopupState(PopupState.Shop);
			}
			else
			{
				setPopupState(PopupState.Shop, (ShopDlg.ShopTabState)(int)body);
			}
			break;

		case MsgFacade.MsgType.ShowFreeCoinDlg:
			setPopupState(PopupState.FreeCoin);
			break;

		case MsgFacade.MsgType.HideFreeCoinDlg:
			setPopupState(PopupState.None);
			break;

		case MsgFacade.MsgType.ShowBuyCarTip:
			setPopupState(PopupState.BuyCarTip);
			break;

		case MsgFacade.MsgType.ShowGuideScene:
			XGlobal.instance.curCfgMatch = XGlobal.instance.guideMatch;
			int carIdx = XGlobal.instance.guideMatch.needCarIdx;
			// The guide match's car is stored only when its index is above 0. Otherwise the saved
			// current car stays as it is.
			if (carIdx > 0)
			{
				LocalDB.updateCurCarIdx(carIdx);
			}
			SetState(State.Loading);
			break;
		case MsgFacade.MsgType.ShowSettingDlg:
			setting.show ();
			break;

       //显示排名对话框
		case MsgFacade.MsgType.ShowRankDlg:
			// Fresh leaderboard data is requested only after a new score upload. Otherwise the
			// locally saved rank data is shown immediately.
			if (XGlobal.rankUploaded)
			{
				waitMask.SetActive(true);
				XGlobal.rankGetting = true;
                //请求排行榜数据
				Action<bool, string> onResult = null;
				// The handler unsubscribes itself on completion. When the request fails it shows
				// local data with an error toast.
				onResult = delegate(bool success, string json) {
					XGlobal.rankGetting = false;
					waitMask.SetActive(false);
					if (success)
					{
						XGlobal.rankUploaded = false;
						rankDlg.setRankInfo(json);
						rankDlg.show();
					}
					else
					{
						rankDlg.setRankInfo(LocalDB.localRankData);
						rankDlg.show();
						Facade.Instance.Toast("Connect Server Failed!");
					}
					FacadeListener.OnIvyGetLeaderBoardsEvent -= onResult;
				};
				// Removing before adding keeps only one subscription of this handler.
				FacadeListener.OnIvyGetLeaderBoardsEvent -= onResult;
				FacadeListener.OnIvyGetLeaderBoardsEvent += onResult;
				Facade.Instance.RequestIvyLeaderBoardsData(XGlobal.XReadOnly.RANK_TAG, 0, XGlobal.XReadOnly.RANK_LIST_COUNT);

				// After 5 s, if the reply has not arrived, rankGetting is still true. The timeout
				// then shows local data and unsubscribes, and the flag makes sure only one of the
				// two paths does so.
				DelayInvoke.delayDo(delegate {
					if (XGlobal.rankGetting)
					{
						XGlobal.rankGetting = false;
						waitMask.SetActive(false);
						rankDlg.setRankInfo(LocalDB.localRankData);
						rankDlg.show();
						Facade.Instance.Toast("Connect Server Failed!");
						FacadeListener.OnIvyGetLeaderBoardsEvent -= onResult;
					}
				}, 5f);
			}
			else
			{
				XGlobal.rankGetting = false;
				rankDlg.setRankInfo(LocalDB.localRankData);
				rankDlg.show();
			}
			break;

		case MsgFacade.MsgType.HideRankDlg:
			rankDlg.hide();
			break;

		case MsgFacade.MsgType.ShowChangeNameDlg:
			changeNameDlg.show();
			break;

		case MsgFacade.MsgType.FreeRepairSuccess:
			maintainTimerDlg.repairComplete((int)body);
			maintainDlg.repairComplete((int)body);
			break;

		case MsgFacade.MsgType.ShowNoticeDlg:
			noticeDlg.show();
			noticeDlg.setNoticeData((string)body);
			break;

		case MsgFacade.MsgType.UpdateNewMissionRewardTip:
			transform.Find("TOP/BG/BtnMission/New").gameObject.SetActive(XGlobal.missionRewardNoGettedCount > 0);
			break;

		case MsgFacade.MsgType.HideCDKeyDlg:
			setPopupState(PopupState.None);
			break;

		case MsgFacade.MsgType.MissionDlgScrollToReward:
			missionDlg.scrollToRewardItem();
			break;

		case MsgFacade.MsgType.ShowActiveSaleDlg:
			activeSaleDlg.show(action);
			break;

		case MsgFacade.MsgType.ShowCarSaleDlg:
			int saleCarIdx = 0;
			// The car shown with the sale dialog depends on where the request came from: the
			// current big level's sale car, car 0 for SelectMatch, or the test-drive match's
			// required car.
			switch ((CarSaleDlg.CarSaleFrom)(int)body)
			{
			case CarSaleDlg.CarSaleFrom.LastLevel:
				saleCarIdx = XGameConfigs.instance.matchLevels[XGlobal.curBigLv].saleCarIdx;
				break;
			case CarSaleDlg.CarSaleFrom.SelectMatch:
				saleCarIdx = 0;
				break;
			case CarSaleDlg.CarSaleFrom.TestDrive:
				saleCarIdx = XGlobal.instance.curCfgMatch.needCarIdx;
				break;
			}

			// The car is rebuilt before entering CarSale so the stats panel shows the right car.
			// updateContent is always passed 0 as its car index here.
			updateCurCar(saleCarIdx, true, false, false);
			SetGarageState(GarageState.CarSale);
			carSaleDlg.updateContent((CarSaleDlg.CarSaleFrom)(int)body, 0);
			break;
		}

	}

	/// <summary>
	/// Charges gold or diamonds when the balance covers the price truncated to an int, refreshes
	/// the labels and runs buySuccess. Any other price type, or too little currency, runs
	/// buyFailed.
	/// </summary>
	private void doBuy(PriceType priceType, float price, Action buySuccess, Action buyFailed = null)
	{
		bool ret = false;
		if (priceType == PriceType.Gold)
		{
			if (LocalDB.gold >= (int)price)
			{
				ret = true;
				LocalDB.updateGold(-(int)price);
				updateNums();
			}
			else
			{
				// A gold shortage also opens the shop on the diamond tab.
				setPopupState(PopupState.Shop, ShopDlg.ShopTabState.Diamond);
			}
		}
		else if (priceType == PriceType.Diamond)
		{
			if (LocalDB.diamond >= (int)price)
			{
				ret = true;
				LocalDB.updateDiamond(-(int)price);
				updateNums();
			}
			else
			{
				setPopupState(PopupState.Shop, ShopDlg.ShopTabState.Diamond);
			}
		}

		if (ret)
		{
			if (buySuccess != null)
			{
				buySuccess();
			}
		}
		else
		{
			if (buyFailed != null)
			{
				buyFailed();
			}
		}
	}

	/// <summary>
	/// Fills the four upgrade buttons with level, price, current and next value. It builds the
	/// performance value the same way updateCarProperty does and records the car as fully upgraded
	/// once all four stats reach the cap.
	/// </summary>
	private void updateUpgradeLabs()
	{
		float carBuyOff = 0;
		if (LocalDB.vipLv >= 0)
		{
			carBuyOff = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
		}

		Transform trans = uiOperateUpgrade.transform;
		// maxLevel comes from the upgradePrices length and is shared by all four stats. The level
		// label shows level + 1, so level 0 displays as 1.
		int level = LocalDB.getCarTopSpeedLevel(curCarIdx), maxLevel = XGameConfigs.instance.cars[curCarIdx].upgradePrices.Length;
		bool isMaxLevel = (level >= maxLevel);
		bool levelUpFull = true;
		float curVal = 0, nextVal = 0;

		float curPerformance = XGlobal.instance.getCarBasePerformance(curCarIdx);
		curPerformance += XGameConfigs.instance.topSpeedPerLevel * level;

		trans.Find("UpgradeList/Btn-TopSpeed/Lab-Level").GetComponent<Text>().text = (level + 1).ToString();

		PriceType pt = PriceType.Gold;
		if (isMaxLevel) {
			trans.Find("UpgradeList/Btn-TopSpeed/Lab- After").GetComponent<Text>().text = "Max";
		} else {
			levelUpFull = false;
			pt = XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].priceType;
			if (pt == PriceType.Gold) {
				trans.Find("UpgradeList/Btn-TopSpeed/Icon-Gold/Lab-Price").GetComponent<Text>().text = ((int)((XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].topSpeed) * (1+carBuyOff))).ToString();
			}
			else if (pt == PriceType.Diamond)
			{
				trans.Find("UpgradeList/Btn-TopSpeed/Icon-Diamond/Lab-Price").GetComponent<Text>().text = ((int)((XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].topSpeed) * (1+carBuyOff))).ToString();
			}
			// Current and next values are the base stat plus level times the per-level gain. For
			// example, base 200 with +5 per level at level 2 shows 210 and then 215.
			curVal = XGameConfigs.instance.cars[curCarIdx].topSpeed + level * XGameConfigs.instance.topSpeedPerLevel;
			trans.Find("UpgradeList/Btn-TopSpeed/Icon-Gold").gameObject.SetActive(pt == PriceType.Gold);
			trans.Find("UpgradeList/Btn-TopSpeed/Icon-Diamond").gameObject.SetActive(pt == PriceType.Diamond);
			nextVal = XGameConfigs.instance.cars[curCarIdx].topSpeed + (level+1) * XGameConfigs.instance.topSpeedPerLevel;
			trans.Find("UpgradeList/Btn-TopSpeed/Max/Lab-Before").GetComponent<Text>().text = curVal.ToString();
			trans.Find("UpgradeList/Btn-TopSpeed/Lab- After").GetComponent<Text>().text = nextVal.ToString();
		}

		if (isMaxLevel)
		{
			trans.Find("UpgradeList/Btn-TopSpeed/Icon-Gold").gameObject.SetActive(false);
			trans.Find("UpgradeList/Btn-TopSpeed/Icon-Diamond").gameObject.SetActive(false);
		}
		trans.Find("UpgradeList/Btn-TopSpeed/Max").gameObject.SetActive(!isMaxLevel);

		
		level = LocalDB.getCarAccLevel(curCarIdx);

		curPerformance += (3 - XGameConfigs.instance.accPerLevel) * level;

		trans.Find("UpgradeList/Btn-Acc/Lab-Level").GetComponent<Text>().text = (level + 1).ToString();
		isMaxLevel = (level >= maxLevel);
		if (isMaxLevel) {
			trans.Find("UpgradeList/Btn-Acc/Lab- After").GetComponent<Text>().text = "Max";
		} else {
			levelUpFull = false;
			pt = XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].priceType;
			if (pt == PriceType.Gold) {
				trans.Find("UpgradeList/Btn-Acc/Icon-Gold/Lab-Price").GetComponent<Text>().text = ((int)((XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].acc) * (1+carBuyOff))).ToString();
			}
			else if (pt == PriceType.Diamond)
			{
				trans.Find("UpgradeList/Btn-Acc/Icon-Diamond/Lab-Price").GetComponent<Text>().text = ((int)((XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].acc) * (1+carBuyOff))).ToString();
			}
			trans.Find("UpgradeList/Btn-Acc/Icon-Gold").gameObject.SetActive(pt == PriceType.Gold);
			trans.Find("UpgradeList/Btn-Acc/Icon-Diamond").gameObject.SetActive(pt == PriceType.Diamond);
			curVal = XGameConfigs.instance.cars[curCarIdx].acc + level * XGameConfigs.instance.accPerLevel;
			nextVal = XGameConfigs.instance.cars[curCarIdx].acc + (level+1) * XGameConfigs.instance.accPerLevel;
			trans.Find("UpgradeList/Btn-Acc/Max/Lab-Before").GetComponent<Text>().text = curVal.ToString();
			trans.Find("UpgradeList/Btn-Acc/Lab- After").GetComponent<Text>().text = nextVal.ToString();
		}
		if (isMaxLevel)
		{
			trans.Find("UpgradeList/Btn-Acc/Icon-Gold").gameObject.SetActive(false);
			trans.Find("UpgradeList/Btn-Acc/Icon-Diamond").gameObject.SetActive(false);
		}
		trans.Find("UpgradeList/Btn-Acc/Max").gameObject.SetActive(!isMaxLevel);

		
		level = LocalDB.getCarNosSpeedLevel(curCarIdx);

		curPerformance += 3 * XGameConfigs.instance.nosSpeedPerLevel * level;

		trans.Find("UpgradeList/Btn-NosSpeed/Lab-Level").GetComponent<Text>().text = (level + 1).ToString();
		isMaxLevel = (level >= maxLevel);
		if (isMaxLevel) {
			trans.Find("UpgradeList/Btn-NosSpeed/Lab- After").GetComponent<Text>().text = "Max";
		} else {
			levelUpFull = false;
			pt = XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].priceType;
			if (pt == PriceType.Gold) {
				trans.Find("UpgradeList/Btn-NosSpeed/Icon-Gold/Lab-Price").GetComponent<Text>().text = ((int)((XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].nosSpeed) * (1+carBuyOff))).ToString();
			}
			else if (pt == PriceType.Diamond)
			{
				trans.Find("UpgradeList/Btn-NosSpeed/Icon-Diamond/Lab-Price").GetComponent<Text>().text = ((int)((XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].nosSpeed) * (1+carBuyOff))).ToString();
			}
			trans.Find("UpgradeList/Btn-NosSpeed/Icon-Gold").gameObject.SetActive(pt == PriceType.Gold);
			trans.Find("UpgradeList/Btn-NosSpeed/Icon-Diamond").gameObject.SetActive(pt == PriceType.Diamond);
			curVal = XGameConfigs.instance.cars[curCarIdx].nosSpeed + level * XGameConfigs.instance.nosSpeedPerLevel;
			nextVal = XGameConfigs.instance.cars[curCarIdx].nosSpeed + (level+1) * XGameConfigs.instance.nosSpeedPerLevel;
			trans.Find("UpgradeList/Btn-NosSpeed/Max/Lab-Before").GetComponent<Text>().text = curVal.ToString();
			trans.Find("UpgradeList/Btn-NosSpeed/Lab- After").GetComponent<Text>().text = nextVal.ToString();
		}
		if (isMaxLevel)
		{
			trans.Find("UpgradeList/Btn-NosSpeed/Icon-Gold").gameObject.SetActive(false);
			trans.Find("UpgradeList/Btn-NosSpeed/Icon-Diamond").gameObject.SetActive(false);
		}
		trans.Find("UpgradeList/Btn-NosSpeed/Max").gameObject.SetActive(!isMaxLevel);

		
		level = LocalDB.getCarHandleLevel(curCarIdx);

		curPerformance += 6 * XGameConfigs.instance.handlePerLevel * level;

		trans.Find("UpgradeList/Btn-Handle/Lab-Level").GetComponent<Text>().text = (level + 1).ToString();
		isMaxLevel = (level >= maxLevel);
		if (isMaxLevel) {
			trans.Find("UpgradeList/Btn-Handle/Lab- After").GetComponent<Text>().text = "Max";
		} else {
			levelUpFull = false;
			pt = XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].priceType;
			if (pt == PriceType.Gold) {
				trans.Find("UpgradeList/Btn-Handle/Icon-Gold/Lab-Price").GetComponent<Text>().text = ((int)((XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].handle) * (1+carBuyOff))).ToString();
			}
			else if (pt == PriceType.Diamond)
			{
				trans.Find("UpgradeList/Btn-Handle/Icon-Diamond/Lab-Price").GetComponent<Text>().text = ((int)((XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].handle) * (1+carBuyOff))).ToString();
			}
			trans.Find("UpgradeList/Btn-Handle/Icon-Gold").gameObject.SetActive(pt == PriceType.Gold);
			trans.Find("UpgradeList/Btn-Handle/Icon-Diamond").gameObject.SetActive(pt == PriceType.Diamond);
			curVal = XGameConfigs.instance.cars[curCarIdx].handle + level * XGameConfigs.instance.handlePerLevel;
			nextVal = XGameConfigs.instance.cars[curCarIdx].handle + (level+1) * XGameConfigs.instance.handlePerLevel;
			trans.Find("UpgradeList/Btn-Handle/Max/Lab-Before").GetComponent<Text>().text = curVal.ToString();
			trans.Find("UpgradeList/Btn-Handle/Lab- After").GetComponent<Text>().text = nextVal.ToString();
		}
		if (isMaxLevel)
		{
			trans.Find("UpgradeList/Btn-Handle/Icon-Gold").gameObject.SetActive(false);
			trans.Find("UpgradeList/Btn-Handle/Icon-Diamond").gameObject.SetActive(false);
		}
		trans.Find("UpgradeList/Btn-Handle/Max").gameObject.SetActive(!isMaxLevel);

		// levelUpFull stays true only if no stat took the not-max branch. The full-level flag is
		// then stored for LocalDB.curCarIdx, and the full-upgrade button and price are hidden.
		if (levelUpFull)
		{
			if (!LocalDB.isCarFullLv(LocalDB.curCarIdx))
			{
				LocalDB.updateCarFullLv(LocalDB.curCarIdx, true);
			}
		}
		else
		{
			trans.Find("Icon/Price").GetComponent<Text>().text = ((int)((XGameConfigs.instance.cars[curCarIdx].fullUpgradePrice.price) * (1+carBuyOff))).ToString();
		}

		trans.Find("Btn-FullUpgrade").gameObject.SetActive(!levelUpFull);
		trans.Find("Icon").gameObject.SetActive(!levelUpFull);

		// The car data is recomputed from the new levels before the bars are redrawn with the
		// performance total built above.
		XUser.CarData data = XUser.instance.GetCarData(curCarIdx);
		data.updateCarProperty();
		updateCarProperty(data, curPerformance);
	}

	/// <summary>
	/// Order matches the itemType numbers used by onUpgradeCar: 0 top speed, 1 acceleration, 2
	/// nitro, 3 handling.
	/// </summary>
	private enum UpgradeType
	{
		TopSpeed,
		Acc,
		NosSpeed,
		Handle,
	}

	/// <summary>
	/// Plays or clears the upgrade effect on one stat button. Any running tween on it is stopped
	/// first so repeated purchases restart the effect cleanly.
	/// </summary>
	private void resetUpgradeAnim(UpgradeType type, bool show)
	{
		GameObject obj = null;

		switch (type)
		{
		case UpgradeType.Acc:
			obj = uiOperateUpgrade.transform.Find("UpgradeList/Btn-Acc/upgrade").gameObject;
			break;
		case UpgradeType.Handle:
			obj = uiOperateUpgrade.transform.Find("UpgradeList/Btn-Handle/upgrade").gameObject;
			break;
		case UpgradeType.NosSpeed:
			obj = uiOperateUpgrade.transform.Find("UpgradeList/Btn-NosSpeed/upgrade").gameObject;
			break;
		case UpgradeType.TopSpeed:
			obj = uiOperateUpgrade.transform.Find("UpgradeList/Btn-TopSpeed/upgrade").gameObject;
			break;
		}

		Go.killAllTweensWithTarget (obj);
		if (show) {
			// Deactivating and reactivating restarts the effect. The empty 1-second tween only
			// acts as a timer that hides it again.
			obj.SetActive (false);
			obj.SetActive (true);
			Go.to (obj, 1, new GoTweenConfig ())
				.setOnCompleteHandler (c => {
				obj.SetActive (false);
			});
		} else {
			obj.SetActive(false);
		}
	}


	private void showCarEffect()
	{
		if (carUnlockEffect != null)
		{
			// Spawns the effect at carRoot's origin. It does nothing if no effect prefab is
			// assigned.
			Tools.Instantiate(carUnlockEffect, carRoot, Vector3.zero, Quaternion.identity, Vector3.one);
		}
	}

	/// <summary>
	/// Grants what was bought for a billing id. Ids 1 to 6 add diamonds, 7 and 8 raise the VIP
	/// level, and the rest unlock the listed cars, some with bonus diamonds.
	/// </summary>
	private void paySuccess(int billingId)
	{
		switch (billingId)
		{
		case 1:
			LocalDB.updateDiamond(12);
			break;
		case 4:
			LocalDB.updateDiamond(110);
			break;
		case 6:
			LocalDB.updateDiamond(300);
			break;
		case 2:		//36
			LocalDB.updateDiamond(36);
			break;
		case 5:		//200
			LocalDB.updateDiamond(200);
			break;
		case 3:		//60
			LocalDB.updateDiamond(60);
			break;

		case 7:
		case 8:
			// The level is raised before the lookup, so the bonus diamonds come from the newly
			// reached VIP level's entry.
			LocalDB.updateVipLevel(LocalDB.vipLv+1);
			LocalDB.updateDiamond(XGlobal.instance.vipSet[LocalDB.vipLv].extraGetDiamond);
			MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNums);
			if (shopDlg != null)
			{
				shopDlg.buyVipSuccess();
			}
			break;
		case 9:
			LocalDB.updateCarUnlocked(3, true);
			LocalDB.updateDiamond(100);
			shopDlg.checkCarGiftState();
			// The display switches to the granted car after 0.2 s. Gift cases also refresh the
			// shop's car-gift buttons.
			DelayInvoke.delayDo(delegate {
				updateCurCar(3, true, false, false);
			}, 0.2f);
			break;
		case 10:
			LocalDB.updateCarUnlocked(14, true);
			LocalDB.updateCarUnlocked(15, true);
			LocalDB.updateCarUnlocked(16, true);
			shopDlg.checkCarGiftState();
			DelayInvoke.delayDo(delegate {
				updateCurCar(16, true, false, false);
			}, 0.2f);
			break;
		case 11:
			LocalDB.updateCarUnlocked(5, true);
			LocalDB.updateCarUnlocked(6, true);
			LocalDB.updateCarUnlocked(7, true);
			shopDlg.checkCarGiftState();
			DelayInvoke.delayDo(delegate {
				updateCurCar(7, true, false, false);
			}, 0.2f);
			break;
		case 12:
			LocalDB.updateCarUnlocked(9, true);
			LocalDB.updateCarUnlocked(10, true);
			shopDlg.checkCarGiftState();
			DelayInvoke.delayDo(delegate {
				updateCurCar(10, true, false, false);
			}, 0.2f);
			break;
		case 13:
			LocalDB.updateCarUnlocked(12, true);
			LocalDB.updateCarUnlocked(13, true);
			shopDlg.checkCarGiftState();
			DelayInvoke.delayDo(delegate {
				updateCurCar(13, true, false, false);
			}, 0.2f);
			break;
		case 14:
			LocalDB.updateCarUnlocked(9, true);
			DelayInvoke.delayDo(delegate {
				updateCurCar(9, true, false, false);
			}, 0.2f);
			break;
		case 15:
			LocalDB.updateCarUnlocked(3, true);
			DelayInvoke.delayDo(delegate {
				updateCurCar(3, true, false, false);
			}, 0.2f);
			break;
		case 16:
			LocalDB.updateCarUnlocked(7, true);
			DelayInvoke.delayDo(delegate {
				updateCurCar(7, true, false, false);
			}, 0.2f);
			break;
		case 17:
			LocalDB.updateCarUnlocked(11, true);
			DelayInvoke.delayDo(delegate {
				updateCurCar(11, true, false, false);
			}, 0.2f);
			break;
		case 18:
			LocalDB.updateCarUnlocked(16, true);
			DelayInvoke.delayDo(delegate {
				updateCurCar(16, true, false, false);
			}, 0.2f);
			break;
		case 19:
			LocalDB.updateCarUnlocked(6, true);
			LocalDB.updateDiamond(100);
			shopDlg.checkCarGiftState();
			DelayInvoke.delayDo(delegate {
				updateCurCar(6, true, false, false);
			}, 0.2f);
			break;
		}

		// Every completed purchase turns on the ad-free flag and closes the banner. The currency
		// labels are then refreshed through a message.
		if (billingId >= 0)
		{
			LocalDB.updateFreeAd(true);
			Facade.Instance.CloseBanner();
		}

		MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNums);

		Facade.Instance.onEvent("SuccessBilling", "State", "billingId," + billingId);
	}

	/// <summary>
	/// Waits 0.1 s, then logs the failure. If diamonds rose above the amount recorded before
	/// billing, the surplus is logged as well.
	/// </summary>
	private void payFailed(int billingId)
	{
		DelayInvoke.delayDo(delegate {
			if (LocalDB.diamond > XGlobal.beforeBillingDiamond) {
				Facade.Instance.onEvent("FailedBilling", "State", string.Concat("billingId,", billingId, ",diamondAbnormal,", (LocalDB.diamond - XGlobal.beforeBillingDiamond)));
			} else {
				Facade.Instance.onEvent("FailedBilling", "State", "billingId," + billingId);
			}
		}, 0.1f);
	}
}
