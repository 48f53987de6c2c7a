using UnityEngine;
using UnityEngine.UI;
using XUtils;

/// <summary>
/// The leaderboard: a row of rank, name and score for each entry of the data.
/// </summary>
public class RankDlg : BasePopupUI
{
    public Transform content;
    public float itemDisY = 50f;

    /// <summary>
    /// The data is a JSON array of {"name", "score"}; it is kept as the local rank data. No data
    /// leaves the list empty.
    /// </summary>
    public void setRankInfo(string json)
    {
        RectTransform template = content.Find("Item").GetComponent<RectTransform>();
        template.gameObject.SetActive(false);
        for (int i = content.childCount - 1; i >= 0; i--)
        {
            if (content.GetChild(i) != template)
            {
                Destroy(content.GetChild(i).gameObject);
            }
        }
        if (string.IsNullOrEmpty(json))
        {
            return;
        }

        LitJson.JsonData rows = LitJson.JsonMapper.ToObject(json);
        Vector2 pos = template.anchoredPosition;
        for (int i = 0; i < rows.Count; i++)
        {
            RectTransform item = Tools.InstantiateRectTransform(template, content, new Vector2(pos.x, pos.y - itemDisY * i), template.localScale);
            item.name = "Row" + (i + 1);
            item.gameObject.SetActive(true);
            item.Find("Rank").GetComponent<Text>().text = (i + 1).ToString();
            item.Find("Name").GetComponent<Text>().text = rows[i]["name"].ToString();
            item.Find("Score").GetComponent<Text>().text = rows[i]["score"].ToString();
        }
        LocalDB.updateLocalRankData(json);
    }

    public void commonClick(GameObject btn)
    {
        if (btn.name.Equals("Btn-Close"))
        {
            MsgFacade.sendMsg(MsgFacade.MsgType.HideRankDlg);
        }
    }
}
