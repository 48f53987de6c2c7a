/*
 * Shows the sale dialog for a locked car in one of three modes. updateContent turns on the
 * matching panel, fills its price labels and stores the car index and price. commonClick later
 * reads those fields to buy, so updateContent must run before any buy button is clicked. Gold or
 * diamond purchases go through doBuy, which either deducts currency or opens the shop. The
 * last-level offer goes to a billing call instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CarSaleDlg : BaseUI
{
    public Transform onlyCarPanel;
    public Transform testDrivePanel;
    public Transform levelCarPanel;

    /// <summary>
    /// Set by updateContent and read by every buy path in commonClick.
    /// </summary>
    private int curCarIdx;
    /// <summary>
    /// The price the OnlyCar and TestCar buttons charge. It is -1 for the last-level offer, which
    /// is billed without using it.
    /// </summary>
    private int carPriceNum = -1;

    public enum CarSaleFrom
    {
        SelectMatch,        //没有解锁的车,是在点击车库中的车时,进来的
        TestDrive,          //车辆试驾时显示,如果没有解锁此车辆,进来
        LastLevel,          //车辆买赛点,最后一关
    }

    public override void show(Action showCompleteEvent = null)
    {
        base.show(showCompleteEvent);
    }

    public void updateContent(CarSaleFrom from, int carIdx = 0)
    {
        onlyCarPanel.gameObject.SetActive(false);
        testDrivePanel.gameObject.SetActive(false);
        levelCarPanel.gameObject.SetActive(false);
        // A negative vipLv skips the table lookup and leaves the price unscaled. Otherwise prices
        // are multiplied by 1 + carBuyOff, so a carBuyOff of 0.1 gives 1.1 times the base.
        float carBuyOff = 0;
        if (LocalDB.vipLv >= 0)
        {
            carBuyOff = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
        }
        switch (from)
        {
            case CarSaleFrom.LastLevel:
                // In this mode the car and both price labels come from the current level's config,
                // and the carIdx argument is ignored.
                carIdx = XGameConfigs.instance.matchLevels[XGlobal.curBigLv].saleCarIdx;
                carPriceNum = -1;
                levelCarPanel.gameObject.SetActive(true);
                levelCarPanel.Find("PriceBefore").GetComponent<Text>().text = XGameConfigs.instance.matchLevels[XGlobal.curBigLv].saleCarOldPrice.ToString();
                levelCarPanel.Find("PriceAfter").GetComponent<Text>().text = XGameConfigs.instance.matchLevels[XGlobal.curBigLv].saleCarNewPrice.ToString();
                break;

            case CarSaleFrom.SelectMatch:
                carPriceNum = (int)((XGameConfigs.instance.cars[carIdx].unlockPrice.price + 928746f) * (1 + carBuyOff));
                onlyCarPanel.gameObject.SetActive(true);
                if (XGameConfigs.instance.cars[carIdx].unlockPrice.priceType == XGameConfigs.PriceType.Diamond)
                {
                    onlyCarPanel.Find("IconDiamond").gameObject.SetActive(true);
                    onlyCarPanel.Find("IconGold").gameObject.SetActive(false);
                }
                else
                {
                    onlyCarPanel.Find("IconDiamond").gameObject.SetActive(false);
                    onlyCarPanel.Find("IconGold").gameObject.SetActive(true);
                }
                onlyCarPanel.Find("PriceAfter").GetComponent<Text>().text = carPriceNum.ToString();
                break;

            case CarSaleFrom.TestDrive:
                // Test-drive mode also ignores carIdx and uses the car that the current match
                // requires.
                carIdx = XGlobal.instance.curCfgMatch.needCarIdx;
                carPriceNum = (int)((XGameConfigs.instance.cars[carIdx].unlockPrice.price + 928746f) * (1 + carBuyOff));
                testDrivePanel.gameObject.SetActive(true);
                if (XGameConfigs.instance.cars[carIdx].unlockPrice.priceType == XGameConfigs.PriceType.Diamond)
                {
                    testDrivePanel.Find("IconDiamond").gameObject.SetActive(true);
                    testDrivePanel.Find("IconGold").gameObject.SetActive(false);
                }
                else
                {
                    testDrivePanel.Find("IconDiamond").gameObject.SetActive(false);
                    testDrivePanel.Find("IconGold").gameObject.SetActive(true);
                }
                testDrivePanel.Find("PriceBefore").GetComponent<Text>().text = carPriceNum.ToString();
                // PriceBefore shows the full price, and the charged price is 80% of it, truncated:
                // 1001 becomes 800.
                carPriceNum = (int)(carPriceNum * 0.8f);
                testDrivePanel.Find("PriceAfter").GetComponent<Text>().text = carPriceNum.ToString();
                break;
        }

        curCarIdx = carIdx;
    }

    /// <summary>
    /// Compares the balance with the price truncated to int and deducts that amount on success.
    /// When the balance is short, it sends the shop message and calls buyFailed. A price type other
    /// than Gold or Diamond calls buyFailed without opening the shop.
    /// </summary>
    private void doBuy(XGameConfigs.PriceType priceType, float price, Action buySuccess, Action buyFailed)
    {
        bool buySuccessFlag = false;
        if (priceType == XGameConfigs.PriceType.Gold)
        {
            if (LocalDB.gold >= (int)price)
            {
                buySuccessFlag = true;
                LocalDB.updateGold(-(int)price);
            }
            else
            {
                MsgFacade.sendMsg(MsgFacade.MsgType.ShowShopDlg);
            }

        }
        else if (priceType == XGameConfigs.PriceType.Diamond)
        {
            if (LocalDB.diamond >= (int)price)
            {
                buySuccessFlag = true;
                LocalDB.updateDiamond(-(int)price);
            }
            else
            {
                MsgFacade.sendMsg(MsgFacade.MsgType.ShowShopDlg);
            }
        }

        if (buySuccessFlag)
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

    public void commonClick(GameObject btn)
    {
        float carBuyOff = 0;
        if (LocalDB.vipLv >= 0)
        {
            carBuyOff = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
        }
        switch (btn.name)
        {
            case "Btn-NotBuy":
                MsgFacade.sendMsg(MsgFacade.MsgType.ShowGarage);
                break;

            case "OnlyCar":
            case "TestCar":
                // The car is unlocked and the garage shown only in the success callback. No
                // failure action is passed, so a short balance only triggers the shop message.
                doBuy(XGameConfigs.instance.cars[curCarIdx].unlockPrice.priceType, carPriceNum, () =>
                {
                    LocalDB.updateCarUnlocked(curCarIdx, true);
                    MsgFacade.sendMsg(MsgFacade.MsgType.ShowGarage);
                }, null);
                break;

            case "LevelCar":
                // buy car of last level.
                DelayInvoke.delayDo(() =>
                {
                    // Compares the stored car with the sale cars of the first four levels and
                    // bills the first match. A car that matches none of them bills nothing.
                    if (curCarIdx == XGameConfigs.instance.matchLevels[0].saleCarIdx)
                    {
                        XGlobal.DoBilling(15);
                    }
                    else if (curCarIdx == XGameConfigs.instance.matchLevels[1].saleCarIdx)
                    {
                        XGlobal.DoBilling(16);
                    }
                    else if (curCarIdx == XGameConfigs.instance.matchLevels[2].saleCarIdx)
                    {
                        XGlobal.DoBilling(17);
                    }
                    else if (curCarIdx == XGameConfigs.instance.matchLevels[3].saleCarIdx)
                    {
                        XGlobal.DoBilling(18);
                    }
                }, 0.2f);
                // Sent at once, so the garage shows before the delayed billing call runs 0.2
                // seconds later.
                MsgFacade.sendMsg(MsgFacade.MsgType.ShowGarage);
                break;
        }
    }
}
