/*
 * Runs the game's ad and analytics setup from one object that persists across scenes: it starts an
 * analytics session and the Supersonic agent, loads an AdMob interstitial and a hidden top banner,
 * and handles rewarded-video events. Start builds the shared `request` before either AdMob load
 * runs, because both loads read that field. Rewarded-video callbacks stop the background music
 * when a video opens. They restart it on reward or close unless the player muted it, and hand the
 * reward to the UI manager. Other code reaches the ads through `Instance`, for example IapManager
 * hiding the banner.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class ADSManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake only by the first copy to wake; later copies destroy themselves before reaching
    /// that line.
    /// </summary>
    public static ADSManager Instance = null;

   
    public GoogleAnalyticsV3 analytics;
    /// <summary>
    /// Static, so it outlives scene loads and marks that a surviving instance already exists.
    /// </summary>
    private static bool created = false;
    public const string SuperSonicIOS = "YOUR_SUPERSONIC_IOS_APP_KEY";
    public const string SuperSonicAndroid = "YOUR_SUPERSONIC_ANDROID_APP_KEY";

    private InterstitialAd interstitial;
    private BannerView bannerView;

    public const string admobBannerAndroid = "YOUR_ADMOB_BANNER_ANDROID_UNIT_ID";
    public const string admobBannerIOS = "YOUR_ADMOB_BANNER_IOS_UNIT_ID";
    public const string admobIOS = "YOUR_ADMOB_INTERSTITIAL_IOS_UNIT_ID";
    public const string admobAndroid = "YOUR_ADMOB_INTERSTITIAL_ANDROID_UNIT_ID";

    bool ismainScene;
    float savedTimeScale;

    string uniqueUserId = "FLOWAR";

    /// <summary>
    /// Shared by the interstitial and banner loads; it stays null until Start builds it.
    /// </summary>
    AdRequest request;
    void Awake()
    {
        if (!created)
        {
            DontDestroyOnLoad(this.gameObject);
            created = true;
        }
        else
        {
            // Returning here keeps a duplicate from overwriting Instance with an object that is
            // about to be destroyed.
            Destroy(this.gameObject);
            return;
        }

        Instance = GetComponent<ADSManager>();
    }

    void Start()
    {
        analytics.StartSession();
        Supersonic.Agent.start();
        // Must come before the two Request calls below, which pass this field to LoadAd.
        request = new AdRequest.Builder().Build();


        RequestInterstitialAdmob();
        RequestBannerAdmob();

        SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent += VideoStartEvent;
        SupersonicEvents.onVideoEndEvent += VideoEndEvent;

        // Initialisation comes after the handlers are subscribed, so its success or failure events
        // reach them.
        Supersonic.Agent.initRewardedVideo(SuperSonicAndroid, uniqueUserId);

    }

    void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            Supersonic.Agent.onPause();
        }
        else
        {
            Supersonic.Agent.onResume();
        }
    }

    /// <summary>
    /// When no video is available, it re-runs initialisation with the same key and user id and then
    /// asks for a video straight away in the same call.
    /// </summary>
    public void ShowRewardVideo()
    {
        if (Supersonic.Agent.isRewardedVideoAvailable())
        {
            Supersonic.Agent.showRewardedVideo();
        }
        else
        {
            Supersonic.Agent.initRewardedVideo(SuperSonicAndroid, uniqueUserId);
            Supersonic.Agent.showRewardedVideo();
        }
    }

    /// <summary>
    /// The close handler also restarts music but checks isPlaying first, so a reward followed by a
    /// close plays the music once.
    /// </summary>
    void RewardedVideoAdRewardedEvent(SupersonicPlacement placement)
    {
        if(!M_DataManager.Instance.dbUser.isBGMMute)
        {
            M_SoundManager.Instance.BGM.Play();
        }
        M_UIManager.Instance.Reward();     
    }

    // The music stopped when the video opened comes back however the video ends.
    void RewardedVideoAdClosedEvent()
    {
        if (!M_DataManager.Instance.dbUser.isBGMMute && !M_SoundManager.Instance.BGM.isPlaying)
        {
            M_SoundManager.Instance.BGM.Play();
        }
    }

    #region RewardedVideoCallback


    void RewardedVideoInitSuccessEvent()
    {
        Debug.Log("RewardedVideoInitSuccessEvent");
    }


    void RewardedVideoInitFailEvent(SupersonicError error)
    {
        Debug.Log("InterstitialLoadFailedEvent, code: " + error.getCode() + ", description : " + error.getDescription());
    }


    /// <summary>
    /// Stops the music that the reward and close handlers restart.
    /// </summary>
    void RewardedVideoAdOpenedEvent()
    {
        Debug.Log("RewardedVideoAdOpenedEvent");
        M_SoundManager.Instance.BGM.Stop();
    }

    void VideoAvailabilityChangedEvent(bool available)
    {
    }

    void VideoStartEvent()
    {
        Debug.Log("VideoStartEvent");
    }

    void VideoEndEvent()
    {
        Debug.Log("VideoEndEvent");
    }

    #endregion

    /// <summary>
    /// Each call replaces the interstitial field with a new ad, so a shown ad is dropped and a
    /// fresh one starts loading; the logged IsLoaded value is read right after LoadAd is called.
    /// </summary>
    public void RequestInterstitialAdmob()
    {
        interstitial = new InterstitialAd(admobAndroid);

        interstitial.LoadAd(request);

        Debug.Log("Interstitial requested" + "\t" + interstitial.IsLoaded());
    }


    #region INIT

    public void RequestBannerAdmob()
    {
        // The banner is loaded and hidden at once and stays hidden until ShowBanner is called.
        bannerView = new BannerView(admobBannerAndroid, AdSize.Banner, AdPosition.Top);
        bannerView.LoadAd(request);

        bannerView.Hide();
        Debug.Log("Bannder Init result: " + bannerView);
    }

   

    #endregion

    /// <summary>
    /// After a loaded ad is shown, the next one is requested at once, so a later call can find it
    /// ready.
    /// </summary>
    public void ShowInterstitial()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
            Debug.Log("show admob interstitial success");
            RequestInterstitialAdmob();
        }
        else
        {
            RequestInterstitialAdmob();
            interstitial.Show();
            Debug.Log("show admob interstitial success!!!!");
        }
    }

    /// <summary>
    /// Ends the session started in Start.
    /// </summary>
    void OnApplicationQuit()
    {
        analytics.StopSession();
    }

    public void ShowBanner()
    {
        Debug.Log("Bannder Show Call!");
        bannerView.Show();
    }
    /// <summary>
    /// Also called by IapManager once the no-ads purchase is processed.
    /// </summary>
    public void HideBanner()
    {
        Debug.Log("Bannder Hide Call!");
        bannerView.Hide();
    }
}
