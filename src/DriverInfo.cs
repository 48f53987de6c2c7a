using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The driver's name and VIP level; the name can be changed from here.
/// </summary>
public class DriverInfo : BasePopupUI
{
    public Text nameTxt;
    public Text vipTxt;

    void Update()
    {
        // Refreshed while shown, so a name changed in the name dialog shows at once.
        nameTxt.text = LocalDB.getDriverName();
        vipTxt.text = "VIP " + (LocalDB.vipLv + 1);
    }

    public void commonClick(GameObject btn)
    {
        if (btn.name.Equals("Btn-ChangeName"))
        {
            MsgFacade.sendMsg(MsgFacade.MsgType.ShowChangeNameDlg);
        }
    }
}
