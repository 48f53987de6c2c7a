using System;
using UnityEngine;
using UnityEngine.UI;
using XUtils;

/// <summary>
/// Counts down the current car's repair: each point of wear takes secondsPerWear from the
/// repair's start.
/// </summary>
public class MaintainTimerDlg : BaseUI
{
    public Text timeTxt;
    public float secondsPerWear = 36f;

    void Update()
    {
        int carIdx = LocalDB.curCarIdx;
        long startTime = LocalDB.getCarStartMaintainTime(carIdx);
        if (startTime <= 0)
        {
            return;
        }
        long now = (DateTime.Now.Ticks - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).Ticks) / 10000000;
        long remain = startTime + (long)(LocalDB.getCarReducedMaintainNum(carIdx) * secondsPerWear) - now;
        timeTxt.text = Tools.convertToHourTime((int)(remain * 1000));
        if (remain <= 0)
        {
            repairComplete(carIdx);
        }
    }

    public void commonClick(GameObject btn)
    {
        if (btn.name.Equals("Btn-FreeRepair"))
        {
            XGlobal.getFreeRepair(LocalDB.curCarIdx);
        }
    }

    /// <summary>
    /// Clears the car's wear and repair time, and shows the car ready.
    /// </summary>
    public void repairComplete(int carIdx)
    {
        LocalDB.updateCarReducedMaintainNum(carIdx, -XGlobal.XReadOnly.MAX_MAINTAIN_NUM);
        TipManager.showTip(TipManager.TipMode.Normal, XGlobal.XReadOnly.CAR_MAINTAIN_COMPLETE_TIP.Replace("{tmp}", XGameConfigs.instance.cars[carIdx].name));
        hide();
        MsgFacade.sendMsg(MsgFacade.MsgType.UpdateCurCar);
    }
}
