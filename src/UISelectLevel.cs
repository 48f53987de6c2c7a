using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the big levels and the matches of the chosen one. A big level opens with its stars or
/// when forced open; a match opens once the one before it has a star.
/// </summary>
public class UISelectLevel : BaseUI
{
    public Transform levelList;
    public Transform matchList;
    public Text matchInfoTxt;

    public override void show(Action showCompleteEvent = null)
    {
        base.show(showCompleteEvent);
        XGameConfigs.MatchLevel[] matchLevels = XGameConfigs.instance.matchLevels;
        for (int i = 0; i < matchLevels.Length; i++)
        {
            Transform item = levelList.Find("Lv" + (i + 1));
            item.Find("Lock").gameObject.SetActive(!isBigLevelOpen(i));
            item.Find("Star").GetComponent<Text>().text = LocalDB.getBigLevelStar(i) + "/" + matchLevels[i].matches.Length * 3;
        }
        selectLevel(XGlobal.curBigLv, XGlobal.curSubLv);
    }

    private bool isBigLevelOpen(int bigLv)
    {
        return LocalDB.isBigLevelUnlocked(bigLv) || LocalDB.isBigLevelForceUnlocked(bigLv);
    }

    private bool isSubLevelOpen(int bigLv, int subLv)
    {
        return subLv == 0 || LocalDB.getSubLevelStar(bigLv, subLv - 1) > 0;
    }

    private void selectLevel(int bigLv, int subLv)
    {
        XGlobal.curBigLv = bigLv;
        XGlobal.curSubLv = subLv;
        XGameConfigs.Match[] matches = XGameConfigs.instance.matchLevels[bigLv].matches;
        for (int i = 0; i < matchList.childCount; i++)
        {
            Transform item = matchList.Find("Match" + (i + 1));
            item.gameObject.SetActive(i < matches.Length);
            if (i < matches.Length)
            {
                item.Find("Lock").gameObject.SetActive(!isSubLevelOpen(bigLv, i));
                item.Find("Mode").GetComponent<Text>().text = XGlobal.instance.matchModeInfo[(int)matches[i].type];
                item.Find("Star").GetComponent<Text>().text = LocalDB.getSubLevelStar(bigLv, i).ToString();
            }
        }
        matchInfoTxt.text = (bigLv + 1) + "-" + (subLv + 1) + " " + XGlobal.instance.matchModeInfo[(int)matches[subLv].type];
    }

    /// <summary>
    /// "LvN" chooses big level N and its first match, "MatchN" match N; a locked one does nothing.
    /// </summary>
    public void commonClick(GameObject btn)
    {
        if (btn.name.StartsWith("Lv"))
        {
            int bigLv = int.Parse(btn.name.Substring(2)) - 1;
            if (isBigLevelOpen(bigLv))
            {
                selectLevel(bigLv, 0);
            }
        }
        else if (btn.name.StartsWith("Match"))
        {
            int subLv = int.Parse(btn.name.Substring(5)) - 1;
            if (isSubLevelOpen(XGlobal.curBigLv, subLv))
            {
                selectLevel(XGlobal.curBigLv, subLv);
            }
        }
    }
}
