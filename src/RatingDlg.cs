using UnityEngine;
using XUtils;
using System.Collections.Generic;
using UnityEngine.UI;

public class RatingDlg : BasePopupUI {

	public static int curLevelStarNum = 0;

	public Text rankIdx;
	public Text totalTime;
	public Text totalScore;
	public Text totalCoin;
	public Transform[] stars;
	public Transform itemPanel;
	public float itemDisY = 40f;

	private Vector3[] starsScale;
	private List<RectTransform> tipItems;
	
	private int totalScoreNum;
	private bool tweening = true;

	void Awake() {
		starsScale = new Vector3[stars.Length];
		for (int i = starsScale.Length - 1; i >= 0; i--) {
			starsScale[i] = stars[i].localScale;
		}
	}


	public override void show (System.Action showCompleteEvent = null) {
		base.show (showCompleteEvent);
		XGlobal.canFreeRepair = Random.Range(0, 100) < XGlobal.XReadOnly.FREE_REPAIR_RATE;
		init();

		LocalDB.save();
	}

	public void onClick(GameObject obj) {
		// 如果正在对分数进行tween计算操作时，点击界面，则快进动画并忽略其它操作
		if(tweening) {
			// make complete tween
			Go.killAllTweensWithTarget(totalScore);
			totalScore.text = totalScoreNum.ToString();
			totalCoin.text = ((int)(totalScoreNum * (1f + (LocalDB.vipLv >= 0 ? XGlobal.instance.vipSet[LocalDB.vipLv].levelReward : 0)))).ToString();
			// make complete tween
			for(int i = 0; i < tipItems.Count; i++) {
				Go.killAllTweensWithTarget(tipItems[i]);
				tipItems[i].gameObject.SetActive(true);
			}
			
			tweening = false;

            AudioPlayer.instance.stopSound(XGlobal.GameSound.sfx_result_count.ToString());
			
			return ;
		}
		
		switch(obj.name) {
		case "BtnRestart":
			hide();
			MsgFacade.sendMsg(MsgFacade.MsgType.RestartGame);
			break;
		case "BtnUpload":
                obj.GetComponent<Button>().interactable = false;
                XGlobal.rankUploaded = true;
#if UNITY_ANDROID || UNITY_IPHONE
                System.Action<bool, string> onResult = null;
                onResult = (bool success, string data) =>
                {
                    FacadeListener.OnIvySubmitScoreEvent -= onResult;
                    if (success)
                    {
                        Facade.Instance.Toast("Submit Success!", false);
                    }
                    else
                    {
                        Facade.Instance.Toast("Connect Server Failed!", false);
                    }
                };
                FacadeListener.OnIvySubmitScoreEvent -= onResult;
                FacadeListener.OnIvySubmitScoreEvent += onResult;
                Facade.Instance.SubmitIvyScore(XGlobal.XReadOnly.RANK_TAG, (long)LocalDB.totalBestScore);
#endif
            break;
		case "BtnRank":
			MsgFacade.sendMsg(MsgFacade.MsgType.ShowRankDlg);
			break;
		case "BtnNext":
			hide();
			
			if(LocalDB.hasForceGuide) {
				MsgFacade.sendMsg(MsgFacade.MsgType.BackToGarage);
			} else if(!LocalDB.isCarUnlocked(LocalDB.curCarIdx) && XGlobal.instance.curCfgMatch.type == XGameConfigs.MatchType.TestDrive) {
				MsgFacade.sendMsg(MsgFacade.MsgType.ShowCarSaleDlg, CarSaleDlg.CarSaleFrom.TestDrive);
			} else {
				MsgFacade.sendMsg(MsgFacade.MsgType.ShowMaintainDlg);
			}
			break;
		}
	}

	private void init() {
		RectTransform item = itemPanel.Find("Item").GetComponent<RectTransform>();
		item.gameObject.SetActive(false);
		RectTransform curItem = null;
		Vector2 itemPos = item.anchoredPosition;

		tipItems = new List<RectTransform>();
		
		totalTime.text = GameUI.instance.totalTime.text;
		
		float flyTime = (float)System.Math.Round(GameUI.instance.totalFlyTime, 1);
		if(flyTime > 0.1f) {
			curItem = Tools.InstantiateRectTransform(item, itemPanel, new Vector2(itemPos.x, itemPos.y - itemDisY * tipItems.Count), item.localScale);
			curItem.Find("Lab-ShowItems").GetComponent<Text>().text = "Fly Time x";
			curItem.Find("Lab-ShowItemsValue").GetComponent<Text>().text = flyTime.ToString();
			curItem.Find("Lab-ShowAddScore").GetComponent<Text>().text = ((int)(flyTime * 5f)).ToString();
			tipItems.Add(curItem);
		}
		
		int perfectDrift = GameUI.instance.perfectDrift;
		if(perfectDrift > 0.1f) {
			curItem = Tools.InstantiateRectTransform(item, itemPanel, new Vector2(itemPos.x, itemPos.y - itemDisY * tipItems.Count), item.localScale);
			curItem.Find("Lab-ShowItems").GetComponent<Text>().text = "Perfect Dirft x";
			curItem.Find("Lab-ShowItemsValue").GetComponent<Text>().text = perfectDrift.ToString();
			curItem.Find("Lab-ShowAddScore").GetComponent<Text>().text = (perfectDrift * 10).ToString();
			tipItems.Add(curItem);
		}
		
		int perfectNitro = GameUI.instance.perfectNitroCount;
		if(perfectNitro > 0.1f) {
			curItem = Tools.InstantiateRectTransform(item, itemPanel, new Vector2(itemPos.x, itemPos.y - itemDisY * tipItems.Count), item.localScale);
			curItem.Find("Lab-ShowItems").GetComponent<Text>().text = "Perfect Nitro x";
			curItem.Find("Lab-ShowItemsValue").GetComponent<Text>().text = perfectNitro.ToString();
			curItem.Find("Lab-ShowAddScore").GetComponent<Text>().text = (perfectNitro * 10).ToString();
			tipItems.Add(curItem);
		}
		
		int cityBreak = GameUI.instance.cityBreakCount;
		if(cityBreak > 0.1f) {
			curItem = Tools.InstantiateRectTransform(item, itemPanel, new Vector2(itemPos.x, itemPos.y - itemDisY * tipItems.Count), item.localScale);
			curItem.Find("Lab-ShowItems").GetComponent<Text>().text = "City Break x";
			curItem.Find("Lab-ShowItemsValue").GetComponent<Text>().text = cityBreak.ToString();
			curItem.Find("Lab-ShowAddScore").GetComponent<Text>().text = (cityBreak * 10).ToString();
			tipItems.Add(curItem);
		}
		
		int safeDrive = GameUI.instance.safeDriveCount;
		if(safeDrive > 0.1f) {
			curItem = Tools.InstantiateRectTransform(item, itemPanel, new Vector2(itemPos.x, itemPos.y - itemDisY * tipItems.Count), item.localScale);
			curItem.Find("Lab-ShowItems").GetComponent<Text>().text = "Safe Drive x";
			curItem.Find("Lab-ShowItemsValue").GetComponent<Text>().text = safeDrive.ToString();
			curItem.Find("Lab-ShowAddScore").GetComponent<Text>().text = (safeDrive * 10).ToString();
			tipItems.Add(curItem);
		}
		
		int brushPast = GameUI.instance.brushPastCount;
		if(brushPast > 0.1f) {
			curItem = Tools.InstantiateRectTransform(item, itemPanel, new Vector2(itemPos.x, itemPos.y - itemDisY * tipItems.Count), item.localScale);
			curItem.Find("Lab-ShowItems").GetComponent<Text>().text = "Brush Past x";
			curItem.Find("Lab-ShowItemsValue").GetComponent<Text>().text = brushPast.ToString();
			curItem.Find("Lab-ShowAddScore").GetComponent<Text>().text = (brushPast * 10).ToString();
			tipItems.Add(curItem);
		}
		
		int rank = 4;
		int multiple = 1;
		float[] times = XGlobal.instance.curCfgMatch.timeStar;
		float[] dists = XGlobal.instance.curCfgMatch.disStar;
		if(XGlobal.instance.curCfgMatch.type == XGameConfigs.MatchType.TimeTrail) {
			float runTime = RaceScene.instance.playerCar.totalRunTime;
			for(int i = times.Length - 1; i >= 0; i--) {
				if(runTime <= times[i]) {
					rank = times.Length - i;
					break;
				}
			}
		} else {
			rank = RaceScene.instance.playerCar.rankIdx;
		}
		
		rankIdx.text = rank.ToString();
		if(rank == 1) {
			multiple = 8;
			XGlobal.instance.updateTask(XGameConfigs.MissionType.Rank1st, 1);
			XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Rank1st, 1);
		} else if(rank == 2) {
			multiple = 4;
		} else if(rank == 3) {
			multiple = 2;
		}
		
		int starNum = stars.Length - rank;

		if(XGlobal.instance.curCfgMatch.type == XGameConfigs.MatchType.OneVsOne) {
			if(rank == 1) {
				starNum = 2;
			} else {
				starNum = -1;
			}
		}

		curLevelStarNum = starNum + 1;
		
		Transform star = null;
		for(int i = 0; i < stars.Length; i++) {
			star = stars[i];
			if(starNum >= i) {
				star.gameObject.SetActive(true);
			} else {
				star.gameObject.SetActive(false);
			}
		}
		
		int matchNum = 0;
		for(int i = XGlobal.curBigLv - 1; i >= 0; i--) {
			matchNum += XGameConfigs.instance.matchLevels[i].matches.Length;
		}
		matchNum += XGlobal.curSubLv;
		totalScoreNum = (30 + matchNum * 5) * multiple + (int)(flyTime * 5f) 
				+ (perfectDrift + perfectNitro + cityBreak + safeDrive + brushPast) * 10;
		totalScore.text = "0";
		totalCoin.text = "0";

		float vipExtraReward = 0;
		float vipMaintainOff = 0;
		if(LocalDB.vipLv >= 0) {
			vipExtraReward = XGlobal.instance.vipSet[LocalDB.vipLv].levelReward;
			vipMaintainOff = XGlobal.instance.vipSet[LocalDB.vipLv].carDamageOff;
		}
		LocalDB.updateGold((int)(totalScoreNum * (1f + vipExtraReward)));

		if (!LocalDB.hasForceGuide) {
			XGlobal.isPlayerHappy = starNum >= 2;
			
			#if UNITY_IPHONE || UNITY_ANDROID
			string lvTag = XGlobal.curBigLv + "_" + XGlobal.curSubLv;
			if(starNum >= 0) {
                Facade.Instance.finishLevel(lvTag);
			} else {
                Facade.Instance.failLevel(lvTag, "rank:" + rank + ", star:" + (starNum + 1) + ", car:" + LocalDB.curCarIdx);
			}
            Facade.Instance.onEvent("CompleteLevel" + lvTag, lvTag + "State", "rank," + rank + ",star," + (starNum + 1) + 
			             ",time," + (int)RaceScene.instance.playerCar.totalRunTime + ",carIdx," + LocalDB.curCarIdx);
			#endif

			LocalDB.updateSubLevelStar(XGlobal.curBigLv, XGlobal.curSubLv, starNum + 1);
			LocalDB.updateLevelBestTime(XGlobal.curBigLv, XGlobal.curSubLv, RaceScene.instance.playerCar.totalRunTime);
			
			XGlobal.instance.updateTask(XGameConfigs.MissionType.TotalMatch, 1);
			XGlobal.instance.updateAchieve(XGameConfigs.MissionType.TotalMatch, 1);
			
			if(LocalDB.isCarUnlocked(LocalDB.curCarIdx)) {
				LocalDB.updateCarReducedMaintainNum(LocalDB.curCarIdx, 
				                                    (int)(GameUI.instance.reduceMaintainNum * (1f + vipMaintainOff)));
			}
			
			switch(XGlobal.instance.curCfgMatch.type) {
			case XGameConfigs.MatchType.Classic:
				XGlobal.instance.updateTask(XGameConfigs.MissionType.Classic, 1);
				XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Classic, 1);
				break;
			case XGameConfigs.MatchType.Elimination:
				XGlobal.instance.updateTask(XGameConfigs.MissionType.Elimination, 1);
				XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Elimination, 1);
				break;
			case XGameConfigs.MatchType.OneVsOne:
				XGlobal.instance.updateTask(XGameConfigs.MissionType.Vs, 1);
				XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Vs, 1);
				break;
			case XGameConfigs.MatchType.TestDrive:
				XGlobal.instance.updateTask(XGameConfigs.MissionType.TestDrive, 1);
				XGlobal.instance.updateAchieve(XGameConfigs.MissionType.TestDrive, 1);
				break;
			case XGameConfigs.MatchType.TimeTrail:
				XGlobal.instance.updateTask(XGameConfigs.MissionType.Timer, 1);
				XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Timer, 1);
				break;
			}
			
			XGlobal.instance.updateTask(XGameConfigs.MissionType.DriftDistance, (int)GameUI.instance.totalDriftDis);
			XGlobal.instance.updateAchieve(XGameConfigs.MissionType.DriftDistance, (int)GameUI.instance.totalDriftDis);
			XGlobal.instance.updateTask(XGameConfigs.MissionType.FlyTime, (int)GameUI.instance.totalFlyTime);
			XGlobal.instance.updateAchieve(XGameConfigs.MissionType.FlyTime, (int)GameUI.instance.totalFlyTime);
			XGlobal.instance.updateTask(XGameConfigs.MissionType.BrushPast, GameUI.instance.brushPastCount);
			XGlobal.instance.updateAchieve(XGameConfigs.MissionType.BrushPast, GameUI.instance.brushPastCount);
			XGlobal.instance.updateTask(XGameConfigs.MissionType.SafeDrive, GameUI.instance.safeDriveCount);
			XGlobal.instance.updateAchieve(XGameConfigs.MissionType.SafeDrive, GameUI.instance.safeDriveCount);
		}
	}
	
	public override void ShowAnimationEnd ()
	{
		base.ShowAnimationEnd ();
		
		float scoreInterval = totalScoreNum * Time.deltaTime * 0.8f;
		float scoreNum = 0f;
		
		float vipExtraReward = 0;
		if(LocalDB.vipLv >= 0) {
			vipExtraReward = XGlobal.instance.vipSet[LocalDB.vipLv].levelReward;
		}
		float coinInterval = totalScoreNum * (1f + vipExtraReward) * Time.deltaTime * 0.8f;
		float coinNum = 0f;
		
		tweening = true;

        AudioPlayer.instance.playSound(XGlobal.GameSound.sfx_result_count.ToString());

		Go.to(totalScore, 1.2f, new GoTweenConfig()
              .onUpdate(delegate (AbstractGoTween tween)
		{
            scoreNum += scoreInterval;
            coinNum += coinInterval;
            totalScore.text = ((int)scoreNum).ToString();
            totalCoin.text = ((int)coinNum).ToString();
        })).setOnCompleteHandler(delegate (AbstractGoTween tween) {
            totalScore.text = totalScoreNum.ToString();
            totalCoin.text = ((int)(totalScoreNum * (1f + vipExtraReward))).ToString();
            tweening = false;

            AudioPlayer.instance.stopSound(XGlobal.GameSound.sfx_result_count.ToString());
        });
		
		// add bonus items animation
		for (int i = 0; i < tipItems.Count; i++) {
			RectTransform w = tipItems[i];
			Go.to(w, i * 0.3f + 0.1f, new GoTweenConfig()).setOnCompleteHandler(delegate(AbstractGoTween tween) {
				w.gameObject.SetActive(true);
			});
		}       
	}
	
	public override void HideAnimationEnd ()
	{
		base.HideAnimationEnd ();
	}
}
