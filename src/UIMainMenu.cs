using UnityEngine;

/// <summary>
/// The first screen: to the garage (a new driver's first race is the guide), settings and the
/// rank list.
/// </summary>
public class UIMainMenu : BaseUI
{
    public void commonClick(GameObject btn)
    {
        switch (btn.name)
        {
            case "Btn-Garage":
                MsgFacade.sendMsg(MsgFacade.MsgType.ShowGarage);
                break;

            case "Btn-Play":
                MsgFacade.sendMsg(LocalDB.hasForceGuide ? MsgFacade.MsgType.ShowGuideScene : MsgFacade.MsgType.ShowGarage);
                break;

            case "Btn-Setting":
                MsgFacade.sendMsg(MsgFacade.MsgType.ShowSettingDlg);
                break;

            case "Btn-Rank":
                MsgFacade.sendMsg(MsgFacade.MsgType.ShowRankDlg);
                break;
        }
    }
}
