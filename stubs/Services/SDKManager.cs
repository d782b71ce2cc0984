// Stand-in for the ad SDK's manager: no ad is shown or played here. Banners and interstitials are
// printed; a rewarded video answers through U8SDKInterface.OnRewardVideo, not watched unless a
// test's own call has asked for the next one to count as watched.
using UnityEngine;

public class SDKManager
{
    public static SDKManager Instance { get; } = new SDKManager();

    bool watchNextVideo;

    public void ShowBanner(string position)
    {
        Debug.Log("Ad stand-in: a banner would show (" + position + ")");
    }

    public void ShowInters()
    {
        Debug.Log("Ad stand-in: an interstitial would show");
    }

    /// <summary>
    /// Answers "1" (watched) only once after AnswerNextVideoWatched, and "0" otherwise.
    /// </summary>
    public void ShowReward()
    {
        string code = watchNextVideo ? "1" : "0";
        watchNextVideo = false;
        Debug.Log("Ad stand-in: no rewarded video plays; answering " + code);
        if (U8SDKInterface.Instance.OnRewardVideo != null)
        {
            U8SDKInterface.Instance.OnRewardVideo(code);
        }
    }

    /// <summary>
    /// For a test's own call only: the next rewarded video counts as watched.
    /// </summary>
    public void AnswerNextVideoWatched()
    {
        watchNextVideo = true;
    }
}
