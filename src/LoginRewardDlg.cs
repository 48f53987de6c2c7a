/*
 * Shows seven days of login rewards and pays the current day's reward. Show fills each day's label
 * and "Got" mark from LocalDB.loginDay, and enables the button from LocalDB.hasLoginReward.
 * getReward pays rewardSet[loginDay - 1], clears the flag, saves, and tells other screens to
 * refresh.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The seven-day login reward: each day's reward is claimed once, the last day's is a car.
/// </summary>
public class LoginRewardDlg : BasePopupUI
{
    public enum RewardType
    {
        Gold,
        Diamond,
        Car,
    }

    [Serializable]
    public class RewardSet
    {
        /// <summary>
        /// reward1Num is an amount for Gold and Diamond, but a car index for Car.
        /// </summary>
        public RewardType reward1Type;
        public int reward1Num;
    }

    public RewardSet[] rewardSet = new RewardSet[7];
    public Button getBtn;

    public override void show(Action showCompleteEvent = null)
    {
        base.show(showCompleteEvent);
        for (int i = 0; i < rewardSet.Length; i++)
        {
            Transform day = trans.Find("Day" + (i + 1));
            // A Car day shows that car's name from the game configs, and other days show the
            // amount.
            day.Find("Num").GetComponent<Text>().text = rewardSet[i].reward1Type == RewardType.Car
                ? XGameConfigs.instance.cars[rewardSet[i].reward1Num].name : rewardSet[i].reward1Num.ToString();
            // Days before the current login day are marked as got: with loginDay 3, days 1 and 2
            // (i 0 and 1) are marked.
            day.Find("Got").gameObject.SetActive(i < LocalDB.loginDay - 1);
        }
        getBtn.interactable = LocalDB.hasLoginReward;
    }

    public void commonClick(GameObject btn)
    {
        switch (btn.name)
        {
            case "Btn-Get":
                getReward();
                break;

            case "Btn-Close":
                MsgFacade.sendMsg(MsgFacade.MsgType.HideLoginRewardDlg);
                break;
        }
    }

    private void getReward()
    {
        // loginDay counts from 1, so day 1 reads rewardSet[0].
        RewardSet set = rewardSet[LocalDB.loginDay - 1];
        switch (set.reward1Type)
        {
            case RewardType.Gold:
                LocalDB.updateGold(set.reward1Num);
                break;

            case RewardType.Diamond:
                LocalDB.updateDiamond(set.reward1Num);
                break;

            case RewardType.Car:
                // A car reward is recorded against the day, the car is unlocked, and the
                // current-car view is refreshed.
                LocalDB.updateLoginRewardCar(LocalDB.loginDay, true);
                LocalDB.updateCarUnlocked(set.reward1Num, true);
                MsgFacade.sendMsg(MsgFacade.MsgType.UpdateCurCar);
                break;
        }
        // The flag is cleared and saved before the dialog closes, so the next show disables the
        // button.
        LocalDB.updateLoginReward(false);
        LocalDB.save();
        MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNums);
        MsgFacade.sendMsg(MsgFacade.MsgType.HideLoginRewardDlg);
    }
}
