/*
 * On Submit, rejects empty or invalid input with a toast. Otherwise it sends the trimmed name,
 * clears the field and hides the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChangeNameDlg : BasePopupUI
{
    public InputField inputTxt;
    public  void commonClick(GameObject btn)
    {
        if (btn.name.Equals("Submit"))
        {
            string tempContent = inputTxt.text.Trim();
            if (string.IsNullOrEmpty(inputTxt.text) || !XGlobal.IsNumAndEnCh(inputTxt.text))
            {
                Facade.Instance.Toast("Invalid input!",false);
                return;
            }
            XGlobal.submitDriverName(tempContent);
            inputTxt.text = string.Empty;
            hide();
        }
    }
}
