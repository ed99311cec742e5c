/*
 * Wraps Unity Ads for two placements: a rewarded one that grants gold and a skippable one that
 * restarts the game. Start initializes the SDK. Each Show method checks readiness, activates the
 * shared blocker, then shows the ad. The matching result callback applies the outcome and
 * deactivates the blocker.
 */
using UnityEngine;
using UnityEngine.Advertisements;
public class UnityAdsHelper : MonoBehaviour
{
    private const string android_game_id = "YOUR_ANDROID_GAME_ID";
    private const string ios_game_id = "YOUR_IOS_GAME_ID";

    /// <summary>
    /// Placement ids passed to both IsReady and Show; each flow must use the same id for both
    /// calls.
    /// </summary>
    private const string rewarded_video_id = "rewardedVideo";
    private const string skipable_video_id = "video";

    private void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Initializes with the Android game id regardless of platform.
    /// </summary>
    private void Initialize()
    {
        Advertisement.Initialize(android_game_id);
    }


    /// <summary>
    /// Only reports and logs readiness of the rewarded placement; nothing is shown.
    /// </summary>
    public bool CheckUnityAdsReady()
    {
        if (Advertisement.IsReady(rewarded_video_id))
        {
            Debug.Log("유니티 애즈 수행 가능");
            return true;
        }
        else
        {
            Debug.Log("유니티 애즈 수행 불가능");
            return false;
        }
    }

    public void ShowRewardedAd()
    {
        if (Advertisement.IsReady(rewarded_video_id))
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResultReward;
            // The blocker is raised before Show and lowered in HandleShowResultReward. When the
            // placement isn't ready, nothing happens.
            GP_MainManager.Instance.BLOCKER.gameObject.SetActive(true);
            Advertisement.Show(rewarded_video_id, options);
        }
        else
        {

        }
    }

    public bool CheckUnitySkipAdsReady()
    {
        if (Advertisement.IsReady(skipable_video_id))
        {
            Debug.Log("유니티 애즈 수행 가능");
            return true;
        }
        else
        {
            Debug.Log("유니티 애즈 수행 불가능");
            return false;
        }
    }

    public void ShowRewardedSkipAd()
    {
        if (Advertisement.IsReady(skipable_video_id))
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResultSkip;

            GP_MainManager.Instance.BLOCKER.gameObject.SetActive(true);
            Advertisement.Show(skipable_video_id, options);
        }
        else
        {

        }
    }

    /// <summary>
    /// Finished and Skipped both restart through the first GP_GameManager found in the scene;
    /// Failed only logs.
    /// </summary>
    void HandleShowResultSkip(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                FindObjectOfType<GP_GameManager>().reStart();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                FindObjectOfType<GP_GameManager>().reStart();
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
        // Runs for every result, so the blocker is released even when the ad failed.
        GP_MainManager.Instance.BLOCKER.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only a fully watched ad pays: 100 gold is added and the reward button is disabled. Skipped
    /// or failed ads give nothing.
    /// </summary>
    void HandleShowResultReward(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                GP_MainManager.Instance.playerGoldUpdate(100);
                FindObjectOfType<GP_GameManager>().AdButton_Reward.interactable = false;

                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
        GP_MainManager.Instance.BLOCKER.gameObject.SetActive(false);
    }


}
