/*
 * Lists daily tasks and achievements as rows copied from each list's "Item" template, and pays a
 * mission's gold when its row's button is clicked. Rows are built on the first show and refreshed
 * on every show and after every claim. A task row's slot maps through XGlobal.instance.taskIdxes
 * to a daily task, while an achievement row's slot is its own index. Progress and claim state are
 * read from and written to LocalDB under that index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XUtils;

/// <summary>
/// Lists the day's tasks and the achievements with their progress; a completed mission's reward
/// is claimed from its row.
/// </summary>
public class MissionDlg : BasePopupUI
{
    public enum ContentType
    {
        Task,
        Achieve,
    }

    public RectTransform taskContent;
    public RectTransform achieveContent;
    /// <summary>
    /// Vertical spacing between rows, also used to scroll to a row.
    /// </summary>
    public float itemDisY = 60f;

    private RectTransform[] taskItems;
    private RectTransform[] achieveItems;

    public override void show(Action showCompleteEvent = null)
    {
        base.show(showCompleteEvent);
        // Rows are made only on the first show; later shows reuse them and only refresh their
        // text.
        if (taskItems == null)
        {
            taskItems = createItems(taskContent, XGlobal.XReadOnly.ONE_DAY_TASK_NUM, ContentType.Task);
            achieveItems = createItems(achieveContent, XGameConfigs.instance.achievements.Length, ContentType.Achieve);
        }
        updateItems();
    }

    private RectTransform[] createItems(RectTransform content, int count, ContentType type)
    {
        RectTransform template = content.Find("Item").GetComponent<RectTransform>();
        // The template stays hidden in the content. Copies are placed below its position, itemDisY
        // apart: with 60, row 2 sits 120 below the template.
        template.gameObject.SetActive(false);
        Vector2 pos = template.anchoredPosition;
        RectTransform[] items = new RectTransform[count];
        for (int i = 0; i < count; i++)
        {
            items[i] = Tools.InstantiateRectTransform(template, content, new Vector2(pos.x, pos.y - itemDisY * i), template.localScale);
            items[i].name = "Item" + i;
            items[i].gameObject.SetActive(true);
            // Copied per pass, so each listener keeps its own row index rather than the loop's
            // final value.
            int slot = i;
            items[i].Find("Btn-Get").GetComponent<Button>().onClick.AddListener(() => getReward(type, slot));
        }
        return items;
    }

    private XGameConfigs.MissionSet getMissionSet(ContentType type, int slot, out int idx)
    {
        if (type == ContentType.Task)
        {
            // For a task, idx is the daily task chosen for that slot, and it is the key used in
            // LocalDB.
            idx = XGlobal.instance.taskIdxes[slot];
            return XGameConfigs.instance.dailyTasks[idx];
        }
        idx = slot;
        return XGameConfigs.instance.achievements[slot];
    }

    private void updateItems()
    {
        for (int i = 0; i < taskItems.Length; i++)
        {
            updateItem(taskItems[i], ContentType.Task, i);
        }
        for (int i = 0; i < achieveItems.Length; i++)
        {
            updateItem(achieveItems[i], ContentType.Achieve, i);
        }
    }

    private void updateItem(RectTransform item, ContentType type, int slot)
    {
        int idx;
        XGameConfigs.MissionSet set = getMissionSet(type, slot, out idx);
        int progress = LocalDB.getMissionProgress(set.type, type, idx);
        bool getted = LocalDB.isMissionRewardGetted(set.type, type, idx);
        item.Find("Name").GetComponent<Text>().text = set.missionName;
        // Shown progress is capped at the goal, so 7 of 5 shows "5/5".
        item.Find("Progress").GetComponent<Text>().text = Math.Min(progress, set.completeNum) + "/" + set.completeNum;
        // The button shows only when the mission is complete and unclaimed, and Done shows once it
        // is claimed.
        item.Find("Btn-Get").gameObject.SetActive(progress >= set.completeNum && !getted);
        item.Find("Done").gameObject.SetActive(getted);
    }

    /// <summary>
    /// The reward gold rises by the VIP level's task or achievement bonus.
    /// </summary>
    private void getReward(ContentType type, int slot)
    {
        int idx;
        XGameConfigs.MissionSet set = getMissionSet(type, slot, out idx);
        float vipExtraReward = 0;
        // A negative vipLv gives no bonus; otherwise the level's task or achievement fraction
        // applies. For example, 100 gold with 0.2 pays 120, and the cast truncates any fraction.
        if (LocalDB.vipLv >= 0)
        {
            vipExtraReward = type == ContentType.Task ? XGlobal.instance.vipSet[LocalDB.vipLv].taskReward : XGlobal.instance.vipSet[LocalDB.vipLv].achievementReward;
        }
        LocalDB.updateGold((int)(set.rewardGold * (1 + vipExtraReward)));
        // Marked as claimed before the refresh, so updateItems hides the button.
        LocalDB.updateMissionRewardGetted(set.type, type, idx, true);
        MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNums);
        updateItems();
    }

    /// <summary>
    /// Scrolls the achievement list so that the first achievement with an unclaimed reward is at
    /// the top.
    /// </summary>
    public void scrollToRewardItem()
    {
        // A negative index means no reward is waiting, and the list is left where it is.
        if (XGlobal.firstAchieveRewardNoGettedIdx < 0)
        {
            return;
        }
        Vector2 pos = achieveContent.anchoredPosition;
        // Raising the content by index × spacing puts that row where row 0 was: index 3 with 60
        // moves it up 180.
        pos.y = XGlobal.firstAchieveRewardNoGettedIdx * itemDisY;
        achieveContent.anchoredPosition = pos;
    }
}
