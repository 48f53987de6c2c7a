/*
 * Runs the shop popup with three tabs: diamond packs, VIP levels and car gifts. Each tab's toggle
 * callback shows its own content. The VIP tab also starts a discount countdown, which Update then
 * ticks down each frame. Clicks go through one switch on the button name: some trade diamonds for
 * gold in LocalDB, others start a billing request. Child references are cached on the first show,
 * and the VIP paging code relies on them.
 */
using UnityEngine;
using UnityEngine.UI;
using XUtils;

public class ShopDlg : BasePopupUI {

	public enum ShopTabState {
		None,
		Diamond,
		Vip,
		CarGift
	}

	public Toggle diamondTg;
	public Toggle vipTg;
	public Toggle carGiftTg;
	public Transform diamondContent;
	public Transform vipContent;
	public Transform carGiftContent;

	public GameObject vipLeftBtn;
	public GameObject vipRightBtn;
	public Text vipOldPriceTxt;
	public Text vipNewPriceTxt;
	public Text vipExtraGetDiamondTxt;
	public Text curVipLvTxt;

	/// <summary>
	/// Index 0 to 4 of the visible VIP page. onVipTab sets it to -1 so that its first updateVipPage
	/// call lands on page 0.
	/// </summary>
	private int curVipPage;
	private GameObject[] vipItems;
	private Text cardVipLvTxt;
	private Text vipLimitTime;
	private Text vipRank;
	/// <summary>
	/// Seconds left in the 259200-second window since LocalDB.getFirstStartTime. It can start
	/// negative, and Update clamps it to 0.
	/// </summary>
	private float vipLeftTime;
	
	void Update() {
		// The countdown runs only while the VIP tab is on. Seconds are turned into milliseconds
		// before formatting.
		if(vipTg.isOn) {
			vipLeftTime -= Time.deltaTime;
			if(vipLeftTime < 0) {
				vipLeftTime = 0;
			}
			
			vipLimitTime.text = Tools.convertToHourTime((int)(vipLeftTime * 1000));
		} 
	}
	
	public override void show (System.Action showCompleteEvent = null) {
		base.show (showCompleteEvent);

		// These lookups run only once. updateVipPage uses the cached vipItems and cardVipLvTxt, so
		// show must run before the VIP tab is used.
		if(vipItems == null) {
			vipItems = new GameObject[5];
			for(int i = 0; i < 5; i++) {
				vipItems[i] = vipContent.Find("BG/Vip" + (i+1)).gameObject;
			}
			
			cardVipLvTxt = vipContent.Find("Card/Text").GetComponent<Text>();
			vipLimitTime = vipContent.Find("LimitTimeVip/Time").GetComponent<Text>();
			vipRank = vipContent.Find("NO.X").GetComponent<Text>();
		}
	}

	public override void ShowAnimationEnd ()
	{
		base.ShowAnimationEnd ();
	}
	
	public override void hide (System.Action hideCompleteEvent = null) {
		base.hide (hideCompleteEvent);
	}

	public override void HideAnimationEnd ()
	{
		base.HideAnimationEnd ();
	}

	public void setShopTab(ShopTabState state) {
		// 重置状态，toggle状态的改变会触发相应页面内容的显示和隐藏，因此只需重置toggle状态即可
		carGiftTg.isOn = true;
		vipTg.isOn = true;
		diamondTg.isOn = true;
		
		switch(state) {
		case ShopTabState.Diamond:
			diamondTg.isOn = true;
			break;
		case ShopTabState.Vip:
			vipTg.isOn = true;
			break;
		case ShopTabState.CarGift:
			carGiftTg.isOn = true;
			break;
		}
	}
	
	public void commonClick(GameObject btn) {
		switch(btn.name) {
		case "Box 1":
			// Diamonds are traded for gold locally: 5 buy 2500 here, and Box 5 trades 50 for
			// 25000. With too few diamonds nothing changes and a toast is shown.
			if(LocalDB.diamond >= 5) {
				LocalDB.updateDiamond(-5);
				LocalDB.updateGold(2500);
				MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNums);
			} else {
				Facade.Instance.Toast("Diamond not enough!", false);
			}
			break;
		case "Box 2":
			XGlobal.DoBilling(1);
			break;
		case "Box 3":
			XGlobal.DoBilling(2);
			break;
		case "Box 4":
			XGlobal.DoBilling(3);
			break;
		case "Box 5":
			if(LocalDB.diamond >= 50) {
				LocalDB.updateDiamond(-50);
				LocalDB.updateGold(25000);
				MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNums);
			} else {
				Facade.Instance.Toast("Diamond not enough!", false);
			}
			break;
		case "Box 6":
			XGlobal.DoBilling(4);
			break;
		case "Box 7":
			XGlobal.DoBilling(5);
			break;
		case "Box 8":
			XGlobal.DoBilling(6);
			break;
		case "Btn-ArrowL":
			updateVipPage(curVipPage - 1);
			break;
		case "Btn-ArrowR":
			updateVipPage(curVipPage + 1);
			break;
		case "VipBuy":
			long startTime = LocalDB.getFirstStartTime();
			// Seconds since 1970 in local time, found by dividing the tick difference by
			// 10,000,000 ticks per second. More than 259200 seconds since first start chooses
			// billing 7, otherwise 8.
			long curTime = (System.DateTime.Now.Ticks - System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)).Ticks) / 10000000;
			
			if(curTime - startTime > 259200) {
				XGlobal.DoBilling(7);
			} else {
				XGlobal.DoBilling(8);
			}
			break;
		case "Car1":
			XGlobal.DoBilling(19);
			break;
		case "Car2":
			XGlobal.DoBilling(10);
			break;
		case "Car3":
			XGlobal.DoBilling(11);
			break;
		case "Car4":
			XGlobal.DoBilling(12);
			break;
		case "Car5":
			XGlobal.DoBilling(13);
			break;
		}
	}
	
	public void onDiamondTab(bool state) {
		diamondContent.gameObject.SetActive(state);
		diamondTg.transform.Find("Arrow").gameObject.SetActive(state);
	}
	
	public void onVipTab(bool state) {
		vipContent.gameObject.SetActive(state);
		vipTg.transform.Find("Arrow").gameObject.SetActive(state);
		
		if(state) {
			long startTime = LocalDB.getFirstStartTime();
			long curTime = (System.DateTime.Now.Ticks - System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)).Ticks) / 10000000;
			
			// For example, a first start 100000 seconds ago leaves 159200, so the discount price
			// shows. Once the value reaches 0 or below, the normal price shows instead.
			vipLeftTime = 259200 - (curTime - startTime);

			curVipPage = -1;
			updateVipPage(curVipPage + 1);
			
			vipRank.text = "NO.";
			vipContent.Find("BG/Btn/DiscountPrice").gameObject.SetActive(vipLeftTime > 0);
			vipContent.Find("BG/Btn/NormalPrice").gameObject.SetActive(vipLeftTime <= 0);
			// The rank shown is random, drawn from a range that narrows as vipLv rises. A vipLv
			// outside -1 to 4 leaves only the "NO." prefix.
			switch(LocalDB.vipLv) {
			case -1:
				vipRank.text += Random.Range(500000, 1000000).ToString();
				break;
			case 0:
				vipRank.text += Random.Range(250000, 450000).ToString();
				break;
			case 1:
				vipRank.text += Random.Range(120000, 200000).ToString();
				break;
			case 2:
				vipRank.text += Random.Range(50000, 100000).ToString();
				break;
			case 3:
				vipRank.text += Random.Range(20000, 45000).ToString();
				break;
			case 4:
				vipRank.text += Random.Range(100, 10000).ToString();
				break;
			}
		}
	}
	
	public void onCarGiftTab(bool state) {
		carGiftContent.gameObject.SetActive(state);
		carGiftTg.transform.Find("Arrow").gameObject.SetActive(state);
		
	 	if(state) {
			checkCarGiftState();
		}
	}
	
	private void updateVipPage(int page) {
		// From vipLv 4 up the buy button is hidden. Otherwise the price and extra diamonds come
		// from vipSet at vipLv + 1.
		if(LocalDB.vipLv >= 4) {
			vipContent.Find("BG/Btn").gameObject.SetActive(false);
		} else {
			vipContent.Find("BG/Btn").gameObject.SetActive(true);
			vipNewPriceTxt.text = "$" + XGlobal.instance.vipSet[LocalDB.vipLv + 1].price;
			vipExtraGetDiamondTxt.text = "+" + XGlobal.instance.vipSet[LocalDB.vipLv + 1].extraGetDiamond;
		}
		
		for(int i = vipItems.Length - 1; i >= 0; i--) {
			vipItems[i].SetActive(i == page);
		}
		
		curVipLvTxt.text = "VIP " + (LocalDB.vipLv + 1);
		cardVipLvTxt.text = curVipLvTxt.text;

		// The arrows hide at pages 0 and 4, which keeps arrow clicks within the five items.
		vipLeftBtn.SetActive(page != 0);
		vipRightBtn.SetActive(page != 4);
		
		curVipPage = page;
	}
	
	public void buyVipSuccess() {
		// Shows the page whose index equals the new vipLv and refreshes the labels from it.
		updateVipPage(LocalDB.vipLv);
	}
	
	public void checkCarGiftState() {
		Transform content = carGiftContent.Find("MatchList/Content");
		Transform item = null;
		// Each of the five car entries is destroyed when its gift state is false. The null check
		// skips entries that can no longer be found.
		if(!LocalDB.getCarGiftState(0)) {
			item = content.Find("Car1");
			if(item != null) {
				Destroy(item.gameObject);
			}
		}
		
		if(!LocalDB.getCarGiftState(1)) {
			item = content.Find("Car2");
			if(item != null) {
				Destroy(item.gameObject);
			}
		}
		
		if(!LocalDB.getCarGiftState(2)) {
			item = content.Find("Car3");
			if(item != null) {
				Destroy(item.gameObject);
			}
		}
		
		if(!LocalDB.getCarGiftState(3)) {
			item = content.Find("Car4");
			if(item != null) {
				Destroy(item.gameObject);
			}
		}
		
		if(!LocalDB.getCarGiftState(4)) {
			item = content.Find("Car5");
			if(item != null) {
				Destroy(item.gameObject);
			}
		}
	}
}
