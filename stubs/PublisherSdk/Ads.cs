// Stand-in for the publisher's SDK ad and promotion part: AdManager and AdResult (global namespace, where both
// of their callers see them), ghsdk.AdPresentationState, and ghsdk's Promotion, PromotionEvent, Level, LevelType.
// No ad is ever played: a rewarded video request is accepted and on the next frame reports that the user did not
// watch it; a promotion is logged and nothing is shown.
using System.Collections.Generic;
using System.Linq;
using ghsdk;
using UnityEngine;

namespace ghsdk
{
    // kSuccess is the name another call site uses for USER_COMPLETED_WATCHING.
    public enum AdPresentationState
    {
        USER_SKIPPED,
        USER_COMPLETED_WATCHING,
        kSuccess = USER_COMPLETED_WATCHING
    }

    public enum LevelType
    {
        CANDY
    }

    public class Level
    {
        public int number { get; }
        public int score { get; }
        public LevelType type { get; }

        public Level(int number, int score, LevelType type)
        {
            this.number = number;
            this.score = score;
            this.type = type;
        }
    }

    public class PromotionEvent
    {
        public string name { get; }
        public Level level { get; }

        PromotionEvent(string name, Level level)
        {
            this.name = name;
            this.level = level;
        }

        public static PromotionEvent LevelEndLost(Level level)
        {
            return new PromotionEvent("LevelEndLost", level);
        }
    }

    public static class Promotion
    {
        public static void enforce(PromotionEvent evt)
        {
            Debug.Log("ghsdk Promotion.enforce " + evt.name + " level " + evt.level.number + " score " + evt.level.score + " " + evt.level.type + ": no promotion to show");
        }
    }
}

public enum AdResult
{
    kOK,
    kAlreadyShowing
}

public static class AdManager
{
    public delegate void PresentationResultDelegate(AdPresentationState state);

    static PresentationResultDelegate s_Pending;

    public static AdResult showRewardedVideo(Dictionary<string, string> parameters, PresentationResultDelegate callback)
    {
        string values = parameters != null ? string.Join(", ", parameters.Select(kv => kv.Key + "=" + kv.Value)) : "";
        Debug.Log("AdManager: showRewardedVideo {" + values + "}");
        if (s_Pending != null) return AdResult.kAlreadyShowing;
        s_Pending = callback ?? (s => { });
        var go = new GameObject("[AdManager]");
        go.hideFlags = HideFlags.HideAndDontSave;
        Object.DontDestroyOnLoad(go);
        go.AddComponent<AdPresentation>();
        return AdResult.kOK;
    }

    // The presentation of nothing: one frame later it ends without the video having been watched.
    sealed class AdPresentation : MonoBehaviour
    {
        bool m_Ended;

        void Update()
        {
            if (m_Ended) return;
            m_Ended = true;
            PresentationResultDelegate callback = s_Pending;
            s_Pending = null;
            Destroy(gameObject);
            callback?.Invoke(AdPresentationState.USER_SKIPPED);
        }

        void OnDestroy()
        {
            if (!m_Ended) s_Pending = null;
        }
    }
}
