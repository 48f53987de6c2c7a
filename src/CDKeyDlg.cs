/*
 * Handles the redeem-code dialog's buttons by their names. One opens an external page. Confirm
 * checks the typed code and requests its reward. Close sends a message asking for the dialog to be
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDKeyDlg : BasePopupUI
{
    public InputField inputTxt;

    public void commonClick(GameObject btn)
    {
        switch (btn.name)
        {
            case "FaceBook":
                Application.OpenURL("https://social.example/fanpage");
                break;

            case "Confirm":
                if (string.IsNullOrEmpty(inputTxt.text) || !XGlobal.IsNumAndEnCh(inputTxt.text))
                {
                    Facade.Instance.Toast("Invalid input!",false);
                    return;
                }
                // The button stays disabled for one second so fast repeat taps cannot send the
                // code twice. The null check skips re-enabling it if the button was destroyed in
                // the meantime.
                btn.GetComponent<Button>().interactable = false;
                DelayInvoke.delayDo(() =>
                {
                    if (btn!=null)
                    {
                        btn.GetComponent<Button>().interactable = true;
                    }
                }, 1);
                XGlobal.getCDKeyReward(inputTxt.text);
                break;

            case "Btn-Close":
                MsgFacade.sendMsg(MsgFacade.MsgType.HideCDKeyDlg);
                break;

        }
    }
}
