using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The current car's wear, with repair over time or a free repair through the rewarded ad.
/// </summary>
public class MaintainDlg : BaseUI
{
    public Text wearTxt;
    public Button freeRepairBtn;

    public override void show(Action showCompleteEvent = null)
    {
        base.show(showCompleteEvent);
        wearTxt.text = LocalDB.getCarReducedMaintainNum(LocalDB.curCarIdx) + "%";
        freeRepairBtn.interactable = XGlobal.canFreeRepair && LocalDB.freeRepairCount < XGlobal.XReadOnly.MAX_FREE_REPAIR_COUNT;
    }

    public void commonClick(GameObject btn)
    {
        switch (btn.name)
        {
            case "Btn-Repair":
                LocalDB.startMaintainCar(LocalDB.curCarIdx);
                MsgFacade.sendMsg(MsgFacade.MsgType.ShowGarage);
                break;

            case "Btn-FreeRepair":
                XGlobal.getFreeRepair(LocalDB.curCarIdx);
                break;

            case "Btn-Close":
                MsgFacade.sendMsg(MsgFacade.MsgType.ShowGarage);
                break;
        }
    }

    /// <summary>
    /// The repaired car goes back to the car list.
    /// </summary>
    public void repairComplete(int carIdx)
    {
        if (isShow)
        {
            MsgFacade.sendMsg(MsgFacade.MsgType.ShowGarage);
        }
    }
}
