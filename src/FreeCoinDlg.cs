/*
 * Shows the free-coin popup. On show it works out how long remains before the next free claim, and
 * Update counts that down each frame until the claim button is enabled again. It also grants a
 * one-time coin reward for tapping a link, and its Watch button hides the dialog and requests free
 * gold.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XUtils;

public class FreeCoinDlg : BasePopupUI {
    public Button freeCoinBtn;
    private float remainTime = 0;
    private bool counting = false;
    private Text countDownTxt;
    private GameObject btnTxtObj;

    // Update is called once per frame
    void Update () {
        if (counting)
        {
            remainTime -= Time.deltaTime;
            // remainTime is in seconds, so multiplying by 1000 gives the formatter milliseconds:
            // 90.5 s becomes 90500.
            countDownTxt.text = Tools.convertToHourTime((int)(remainTime * 1000));
            // Less than a hundredth of a second left counts as finished, which stops the countdown
            // and enables the button.
            if (remainTime < 0.01f)
            {
                updateFreeCoinState(true);
            }
        }
    }


    public override void show(Action showCompleteEvent = null)
    {
        // Showing again while already visible returns early, so the cached lookups and the timer
        // are not reset.
        if (isShow)
        {
            return;
        }
        base.show(showCompleteEvent);
        // The child lookups run only on the first show and are cached after that.
        if (countDownTxt == null)
        {
            countDownTxt = freeCoinBtn.transform.Find("Time").GetComponent<Text>();
            btnTxtObj = freeCoinBtn.transform.Find("Text").gameObject;
        }
        trans.Find("Like/Image").gameObject.SetActive(!LocalDB.hasFaceBookReward());
        // Once the claim count reaches the maximum, the button stays disabled with its label shown
        // and no countdown runs.
        if (LocalDB.freeCoinCount >= XGlobal.XReadOnly.MAX_FREE_COIN_COUNT)
        {
            counting = false;
            countDownTxt.gameObject.SetActive(false);
            btnTxtObj.SetActive(true);
            freeCoinBtn.interactable = false;
        }
        else
        {
            long nowTime = DateTime.Now.Ticks;
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
            TimeZone currentTimeZone = TimeZone.CurrentTimeZone;
            DateTime dtNow = currentTimeZone.ToLocalTime(dt);              //unix egpoch time
            long unixStart = dtNow.Ticks;
            // Ticks are 100 ns, so dividing by 10,000,000 gives whole seconds since the epoch,
            // taken in local time, and the stored start time is subtracted from that. For example,
            // with an interval of 300 and 120 s elapsed, 180 s remain and the countdown starts.
            float elapsedTime = ((nowTime - unixStart) / 10000000) - LocalDB.getFreeCoinStartTime();
            remainTime = XGlobal.XReadOnly.FREE_COIN_INTERVAL - elapsedTime;

            if (remainTime > 0)
            {
                updateFreeCoinState(false);
            }
            else
            {
                updateFreeCoinState(true);
            }
        }
    }

    public override void ShowAnimationEnd()
    {
        base.ShowAnimationEnd();

    }

    public override void hide(Action hideCompleteEvent = null)
    {
        // 正在播放动画时,请阻断掉操作
        if (!isShow)
        {
            return;
        }
        base.hide(hideCompleteEvent);
    }

    public override void HideAnimationEnd()
    {
        base.HideAnimationEnd();
    }

    public void commonClick(GameObject btn)
    {
        switch (btn.name)
        {
            case "Btn-Close":
                MsgFacade.sendMsg(MsgFacade.MsgType.HideFreeCoinDlg);
                break;

            case "Like":
                Application.OpenURL("https://social.example/fanpage");
                
                // A true result means the reward is still unclaimed; the Like image is shown only
                // once this becomes false.
                if (LocalDB.hasFaceBookReward())
                {
                    // The reward is marked taken at once, so a second tap meanwhile grants nothing.
                    // The two-second delay gives the opened page time before the reward is
                    // granted; the trans check covers the dialog being destroyed meanwhile.
                    LocalDB.updateFaceBookReward(false);
                    DelayInvoke.delayDo(() =>
                    {
                        LocalDB.updateGold(1000);
                        Facade.Instance.Toast("Get 1000 Coins", true);
                        MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNums);
                        if (trans != null)
                            trans.Find("Like/Image").gameObject.SetActive(true);
                    }, 2f);
                }

                break;

            case "Watch":
                // The button is disabled before the request so it cannot be tapped again while the
                // request is under way.
                freeCoinBtn.interactable = false;
                MsgFacade.sendMsg(MsgFacade.MsgType.HideFreeCoinDlg);
                XGlobal.getFreeGold();
                break;
        }
    }

    private void updateFreeCoinState(bool state)
    {
        // true means ready: the countdown is off, the button is enabled and its label is shown.
        // false reverses all three.
        counting = !state;
        freeCoinBtn.interactable = state;
        countDownTxt.gameObject.SetActive(!state);
        btnTxtObj.SetActive(state);
    }

}
