using UnityEngine;
using UnityEngine.UI;

public class NoticeDlg : BasePopupUI
{
    public Text noticeTxt;

    // Kept over garage loads: the garage shows the notice again without its data.
    private static string noticeData;

    public void setNoticeData(string data)
    {
        if (!string.IsNullOrEmpty(data))
        {
            noticeData = data;
        }
        noticeTxt.text = noticeData;
    }

    public void commonClick(GameObject btn)
    {
        if (btn.name.Equals("Btn-Close"))
        {
            hide();
        }
    }
}
