using UnityEngine;
using UnityEngine.UI;

public class NoticeDlg : BasePopupUI
{
    public Text noticeTxt;

    /// <summary>
    /// Without new data the last notice stays.
    /// </summary>
    public void setNoticeData(string data)
    {
        if (!string.IsNullOrEmpty(data))
        {
            noticeTxt.text = data;
        }
    }

    public void commonClick(GameObject btn)
    {
        if (btn.name.Equals("Btn-Close"))
        {
            hide();
        }
    }
}
