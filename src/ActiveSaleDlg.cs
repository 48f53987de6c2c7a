using UnityEngine;

/// <summary>
/// The limited sale of car 9, bought through billing.
/// </summary>
public class ActiveSaleDlg : BasePopupUI
{
    public void commonClick(GameObject btn)
    {
        switch (btn.name)
        {
            case "Btn-Buy":
                XGlobal.DoBilling(XGlobal.XReadOnly.BuyActiveCar9);
                hide();
                break;

            case "Btn-Close":
                hide();
                break;
        }
    }
}
