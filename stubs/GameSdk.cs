// Stand-in for the game's ad, billing, cloud and analytics SDK (Facade, FacadeListener): no
// service is reached. Each answer comes on a later frame through the FacadeListener event.
// Billing answers unpaid and code verification refuses, unless a test's own call sets
// billingPaid or codeAccepted. The notice text comes from the GAME_NOTICE setting; with the
// GAME_OFFLINE setting (or offline set by a test) no request is answered.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public enum AD_MODE
{
    VIDEO,
    REWARDED_AD,
}

public enum AD_POS
{
    PosMissionIcon,
}

public enum LANG_CODE
{
    ENGLISH,
    CHINESE,
}

public class FacadeListener : MonoBehaviour
{
    public static event Action<int> GetFreeGoldSuccessEvent;
    public static event Action<int, string> OnPaymentSuccessEvent;
    public static event Action<int, string> OnPaymentCancelEvent;
    public static event Action<int, string> OnPaymentFailureEvent;
    public static event Action<int, string> OnPaymentTimesOutEvent;
    public static event Action<bool, string> OnIvySignInEvent;
    public static event Action<bool, string> OnIvyGetNoticeEvent;
    public static event Action<bool, string> OnIvyGetSalesEvent;
    public static event Action<bool, string> OnIvyGetNameEvent;
    public static event Action<bool, string> OnIvySubmitNameEvent;
    public static event Action<bool, string> OnIvySubmitScoreEvent;
    public static event Action<bool, string> OnIvyGetLeaderBoardsEvent;
    public static event Action<bool> OnIvyVerifiedEvent;

    internal static List<Action> answers = new List<Action>();

    private void Update()
    {
        Action[] due = answers.ToArray();
        answers.Clear();
        foreach (Action a in due)
            a();
    }

    internal static void freeGold(int gold) { GetFreeGoldSuccessEvent?.Invoke(gold); }
    internal static void paymentSuccess(int id) { OnPaymentSuccessEvent?.Invoke(id, string.Empty); }
    internal static void paymentFailure(int id) { OnPaymentFailureEvent?.Invoke(id, string.Empty); }
    internal static void signIn(string id) { OnIvySignInEvent?.Invoke(true, id); }
    internal static void notice(bool state, string data) { OnIvyGetNoticeEvent?.Invoke(state, data); }
    internal static void sales() { OnIvyGetSalesEvent?.Invoke(false, string.Empty); }
    internal static void getName(bool state, string data) { OnIvyGetNameEvent?.Invoke(state, data); }
    internal static void submitName(string data) { OnIvySubmitNameEvent?.Invoke(true, data); }
    internal static void submitScore() { OnIvySubmitScoreEvent?.Invoke(true, string.Empty); }
    internal static void leaderBoards(string json) { OnIvyGetLeaderBoardsEvent?.Invoke(true, json); }
    internal static void verified(bool state) { OnIvyVerifiedEvent?.Invoke(state); }
}

public class Facade
{
    private static Facade instance;

    /// <summary>Set only by a test's own call: billing then answers paid.</summary>
    public static bool billingPaid;
    /// <summary>Set only by a test's own call: code verification then accepts.</summary>
    public static bool codeAccepted;
    public static string noticeText = Environment.GetEnvironmentVariable("GAME_NOTICE");
    public static int freeCoinReward = 300;
    public static bool offline = Environment.GetEnvironmentVariable("GAME_OFFLINE") != null;

    private string submittedName;
    private readonly Dictionary<string, long> scores = new Dictionary<string, long>();

    public static Facade Instance
    {
        get
        {
            if (instance == null)
                instance = new Facade();
            return instance;
        }
    }

    private static void answer(Action action)
    {
        if (offline)
            return;
        if (UnityEngine.Object.FindObjectsOfType<FacadeListener>().Length == 0)
        {
            var go = new GameObject("FacadeListener");
            UnityEngine.Object.DontDestroyOnLoad(go);
            go.AddComponent<FacadeListener>();
        }
        FacadeListener.answers.Add(action);
    }

    private static void print(string line)
    {
        Console.WriteLine("sdk: " + line);
    }

    public void Toast(string message, bool longTime = false)
    {
        Console.WriteLine("toast: " + message);
    }

    public void onEvent(string category, string action, string label)
    {
        print("event " + category + " " + action + " " + label);
    }

    public void startLevel(string level) { print("startLevel " + level); }
    public void finishLevel(string level) { print("finishLevel " + level); }
    public void failLevel(string level, string reason) { print("failLevel " + level + " " + reason); }
    public void ShowAd(AD_MODE mode, AD_POS pos) { print("ShowAd " + mode + " " + pos); }
    public void HideAd(AD_MODE mode) { print("HideAd " + mode); }
    public void CloseBanner() { print("CloseBanner"); }

    public void DoBilling(int billingId)
    {
        print("DoBilling " + billingId);
        if (billingPaid)
            answer(() => FacadeListener.paymentSuccess(billingId));
        else
            answer(() => FacadeListener.paymentFailure(billingId));
    }

    public void ShowFreeCoin()
    {
        print("ShowFreeCoin");
        answer(() => FacadeListener.freeGold(freeCoinReward));
    }

    public string GetUniqueIdentifier()
    {
        return "device-" + Environment.MachineName.ToLowerInvariant();
    }

    public void SignInIvyCloud(string id)
    {
        print("SignInIvyCloud " + id);
        answer(() => FacadeListener.signIn(id));
    }

    public void RequestIvyNotice()
    {
        answer(() => FacadeListener.notice(!string.IsNullOrEmpty(noticeText), noticeText ?? string.Empty));
    }

    public void RequestIvySales(int count, LANG_CODE lang, bool active)
    {
        answer(FacadeListener.sales);
    }

    public void RequestIvyName()
    {
        answer(() => FacadeListener.getName(submittedName != null, submittedName ?? string.Empty));
    }

    public void SubmitIvyName(string name)
    {
        submittedName = name;
        answer(() => FacadeListener.submitName(name));
    }

    public void VerifyIvyCode(string code)
    {
        print("VerifyIvyCode " + code);
        answer(() => FacadeListener.verified(codeAccepted));
    }

    public void SubmitIvyScore(string tag, long score)
    {
        scores[submittedName ?? GetUniqueIdentifier()] = score;
        answer(FacadeListener.submitScore);
    }

    /// <summary>Answers the kept scores, lowest (best time) first, as [{"name":..,"score":..}].</summary>
    public void RequestIvyLeaderBoardsData(string tag, int start, int count)
    {
        var rows = new List<KeyValuePair<string, long>>(scores);
        rows.Sort((a, b) => a.Value.CompareTo(b.Value));
        var json = new StringBuilder("[");
        for (int i = start; i < rows.Count && i < start + count; i++)
        {
            if (i > start)
                json.Append(',');
            json.Append("{\"name\":").Append(System.Text.Json.JsonSerializer.Serialize(rows[i].Key)).Append(",\"score\":").Append(rows[i].Value).Append('}');
        }
        string data = json.Append(']').ToString();
        answer(() => FacadeListener.leaderBoards(data));
    }
}
