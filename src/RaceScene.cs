/*
 * Handles the race level's messages, registering with MsgFacade on Awake and unregistering on
 * destroy. Restart, garage, repair and car-sale messages become scene loads. Rank messages show or
 * hide rankDlg.
 */
using System;
using UnityEngine;

/// <summary>
/// A race level: the player's car, and the result dialog's way back, again or to the rank list.
/// </summary>
public class RaceScene : MonoBehaviour, MsgMediator
{
    public static RaceScene instance;

    public XCar playerCar;
    public RankDlg rankDlg;

    void Awake()
    {
        // Each race level loaded overwrites instance with its own scene object.
        instance = this;
        MsgFacade.registorMediator(this);
    }

    void OnDestroy()
    {
        MsgFacade.removeMediator(this);
    }

    public void handleMsg(MsgFacade.MsgType msgId, object body, Action action)
    {
        switch (msgId)
        {
            case MsgFacade.MsgType.RestartGame:
                // Reloads the level by its current name, so the same race starts again.
                UILoading.LoadGameLevel(Application.loadedLevelName);
                break;

            case MsgFacade.MsgType.BackToGarage:
            // Here ShowMaintainDlg only loads the garage scene.
            case MsgFacade.MsgType.ShowMaintainDlg:
                UILoading.LoadGameLevel(XGlobal.XReadOnly.GARAGE_SCENE_NAME);
                break;

            case MsgFacade.MsgType.ShowCarSaleDlg:
                // The garage shows the offer once it is loaded.
                UILoading.LoadGameLevel(XGlobal.XReadOnly.GARAGE_SCENE_NAME, () => MsgFacade.sendMsg(MsgFacade.MsgType.ShowCarSaleDlg, body));
                break;

            case MsgFacade.MsgType.ShowRankDlg:
                // Declared as null first, so the lambda can refer to itself and unsubscribe on its
                // first result; a later leaderboard event then won't reopen the dialog.
                Action<bool, string> onResult = null;
                onResult = (bool success, string json) =>
                {
                    FacadeListener.OnIvyGetLeaderBoardsEvent -= onResult;
                    // On failure, the saved local rank data is shown instead.
                    rankDlg.setRankInfo(success ? json : LocalDB.localRankData);
                    rankDlg.show();
                };
                FacadeListener.OnIvyGetLeaderBoardsEvent += onResult;
                // Subscribed before the request, so a result delivered during the call is still
                // caught.
                Facade.Instance.RequestIvyLeaderBoardsData(XGlobal.XReadOnly.RANK_TAG, 0, XGlobal.XReadOnly.RANK_LIST_COUNT);
                break;

            case MsgFacade.MsgType.HideRankDlg:
                rankDlg.hide();
                break;
        }
    }
}
