/*
 * A static message bus. Objects implementing MsgMediator register themselves, and sendMsg passes
 * each message type, an optional body and an optional action to every registered mediator in
 * registration order. Each mediator acts on the types it handles and ignores the rest.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Sends a message to every registered mediator.
/// </summary>
public static class MsgFacade
{
    public enum MsgType
    {
        ShowMainMenu,
        ShowSelectLevel,
        ShowSelectMatch,
        ShowGarage,
        ShowMaintainDlg,
        ShowMaintainTimerDlg,
        HideMaintainTimerDlg,
        UpdateNums,
        UpdateCurCar,
        PaySuccess,
        PayFailed,
        ShowLoginRewardDlg,
        HideLoginRewardDlg,
        ShowShopDlg,
        ShowFreeCoinDlg,
        HideFreeCoinDlg,
        ShowBuyCarTip,
        ShowGuideScene,
        ShowSettingDlg,
        ShowRankDlg,
        HideRankDlg,
        ShowChangeNameDlg,
        FreeRepairSuccess,
        ShowNoticeDlg,
        UpdateNewMissionRewardTip,
        HideCDKeyDlg,
        MissionDlgScrollToReward,
        ShowActiveSaleDlg,
        ShowCarSaleDlg,
        RestartGame,
        BackToGarage,
    }

    private static List<MsgMediator> mediators = new List<MsgMediator>();

    public static void registorMediator(MsgMediator mediator)
    {
        // Registering twice is ignored, so a mediator gets each message once.
        if (!mediators.Contains(mediator))
        {
            mediators.Add(mediator);
        }
    }

    public static void removeMediator(MsgMediator mediator)
    {
        // Removing a mediator that isn't registered does nothing.
        mediators.Remove(mediator);
    }

    public static void sendMsg(MsgType type, object body = null, Action action = null)
    {
        // A copy, because a mediator may remove itself while handling the message.
        foreach (MsgMediator mediator in mediators.ToArray())
        {
            // A mediator added during a send gets the next message, not this one.
            mediator.handleMsg(type, body, action);
        }
    }
}
