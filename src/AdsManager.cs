/*
 * Runs banner and full-screen ads from two networks, AdMob and Appodeal, and switches them on from
 * a remote JSON config. Init reads local ids through Config, then LoadExtConfig fetches cfgUrl in
 * a coroutine and hands the reply to ParseAnswer. ParseAnswer sets the enabled_* flags, the
 * per-scene block lists and the display interval, and creates or initializes each network. Scenes
 * call showBannerForScene, showBanner and showInterstitialForScene, which do nothing for a network
 * until its flag is set, so they stay silent before the reply arrives. Network callbacks log
 * events, reload AdMob interstitials after they close and show the first full-screen ad to finish
 * loading.
 */
using UnityEngine;
using System.Collections;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using GoogleMobileAds.Api;

public class AdsManager : MonoBehaviour, IInterstitialAdListener, IBannerAdListener, IPermissionGrantedListener, ISkippableVideoAdListener, INonSkippableVideoAdListener
{
    public string version = "1.1";

    /// <summary>
    /// Inspector switches. A network type is enabled only when its switch here and the matching
    /// flag in the remote config are both true, and the private enabled_* fields below hold that
    /// result.
    /// </summary>
    public bool enable_admob_banner = true;
    public bool enable_admob_interstitial = true;
    public bool enable_appodeal_banner = true;
    public bool enable_appodeal_interstitial = true;
    public bool enable_appodeal_video = true;
    /// <summary>
    /// Passed to every AdMob request as the child-directed treatment tag.
    /// </summary>
    public bool tagForChildrenUse = false;
    /// <summary>
    /// While true, AdMob interstitials are not shown, both in ShowAdmobInterstitial and in
    /// GoogleShowAdWhenReady.
    /// </summary>
    public bool isPaused = false;

    /// <summary>
    /// Holds one comma-wrapped, lower-case scene list per AdsType, indexed by (int)type. The empty
    /// defaults block no scene, because ",name," never occurs in an empty string.
    /// </summary>
    public string[] disabledScenes = new string[] { string.Empty, string.Empty};

    public BannerView bannerView;

    private InterstitialAd interstitial;
    private AdRequest interstitialRequest;
    private AdRequest bannerRequest;
    private bool loaded_admob_banner  = false;
    private bool loaded_admob_interstitial = false;
    private bool fail_banner = false;
    private bool fail_interstitial = false;
    private bool fail_video = false;
    /// <summary>
    /// Interval of the full-screen ad counter, overwritten by the remote adCounter field. An ad is
    /// shown when the stored counter is a multiple of it, and -1 means show on every call.
    /// </summary>
    private int adDelitel = 2;
    private int adCounter = 0;
    /// <summary>
    /// Shared by every full-screen load callback. The first AdMob interstitial, Appodeal
    /// interstitial or skippable video to finish loading is shown at once, then this is cleared so
    /// later ads wait for showInterstitial.
    /// </summary>
    private bool showFullScreenAdOnLoad = true;

    private bool enabled_admob_banner = false;
    private bool enabled_admob_interstitial = false;
    private bool enabled_appodeal_banner = false;
    private bool enabled_appodeal_interstitial = false;
    private bool enabled_appodeal_video = false;

    /// <summary>
    /// When true, showInterstitial picks either the Appodeal interstitial or the non-skippable
    /// video by coin flip instead of showing both.
    /// </summary>
    private bool mixAppodealFullAds = false;

    /// <summary>
    /// These start from the local config in Init. The remote config replaces adMobID1, adMobID2 and
    /// appKey when their sections are enabled.
    /// </summary>
    private string adMobID1 = string.Empty;
    private string adMobID2 = string.Empty;
    private string appKey = string.Empty;
    private string testDeviceID = string.Empty;

    public AdsManager()
    {
        Debug.Log("call AdsManager");
    }

    void Awake()
    {
        // Passes this object as the listener, so the answers arrive in
        // writeExternalStorageResponse and accessCoarseLocationResponse.
        Appodeal.requestAndroidMPermissions(this);
    }

    public void Init()
    {
        Debug.Log("call Init");
        // Config.load must run before the Config.get calls, since get reads the loaded cfg object.
        Config.load();
        adMobID1 = Config.get("adMobID1");
        adMobID2 = Config.get("adMobID2");
        appKey = Config.get("AppodealAppKey");
        testDeviceID = Config.get("testDeviceID");
        // Starts the asynchronous remote fetch; every network stays off until its reply is parsed.
        LoadExtConfig();
    }

    public bool checkEnabledAdsForScene(string sceneName, AdsType type)
    {
        Debug.Log("call checkEnabledAdsForScene: " + sceneName);
        bool flag = true;
        // Matching on ",name," stops one scene name from matching inside another. For example,
        // scene "Game" is blocked by ",menu,game," but not by ",minigame,". Entries with a space
        // after a comma never match.
        if (disabledScenes[(int)type].IndexOf("," + sceneName + ",", System.StringComparison.OrdinalIgnoreCase) >= 0)
        {
            flag = false;
        }
        return flag;
    }

    public void showBannerForScene(string sceneName)
    {
        Debug.Log("call showBannerForScene: " + sceneName);
        Debug.Log("enabled_admob_banner: " + enabled_admob_banner + " enabled_appodeal_banner: " + enabled_appodeal_banner);
        if (checkEnabledAdsForScene(sceneName, AdsType.banner) == true)
        {
            // The AdMob banner is built in RequestBanner but only loaded here, so each call starts
            // a new load of bannerRequest.
            if (enabled_admob_banner == true && bannerView != null)
            {
                bannerView.LoadAd(bannerRequest);
            }
            if (enabled_appodeal_banner == true)
            {
                Appodeal.show(Appodeal.BANNER_BOTTOM);
            }
        }
    }

    /// <summary>
    /// Only shows or hides banners that already exist; it does not consult the scene block lists.
    /// </summary>
    public void showBanner(bool flag)
    {
        Debug.Log("call showBanner: " + flag);
        if (enabled_admob_banner == true && bannerView != null)
        {
            if (flag == true)
            {
                bannerView.Show();
            }
            else
            {
                bannerView.Hide();
            }
        }
        if (enabled_appodeal_banner == true)
        {
            if (flag == true)
            {
                Appodeal.show(Appodeal.BANNER_BOTTOM);
            }
            else
            {
                Appodeal.hide(Appodeal.BANNER_BOTTOM);
            }
        }
    }

    public void showInterstitialForScene(string sceneName)
    {
        Debug.Log("call showInterstitialForScene: " + sceneName);
        if (checkEnabledAdsForScene(sceneName, AdsType.interstitial) == true)
        {
            showInterstitial();
        }
    }

    public void showInterstitial()
    {
        Debug.Log("call showInterstitial");
        // The counter persists in PlayerPrefs across sessions and starts at 1. With adDelitel 2,
        // the first call gives 1 % 2 = 1 and shows nothing, and the second gives 0 and shows ads.
        adCounter = PlayerPrefs.GetInt("adCounter", 1);
        Debug.Log("adCounter: " + adCounter + " adDelitel: " + adDelitel);
        int remainder = (adCounter % adDelitel);
        if (adDelitel == -1)
        {
            remainder = 0;
        }
        Debug.Log("remainder: " + remainder);
        // AdMob and Appodeal are tried independently, so when both are enabled one call can show
        // ads from both.
        if (enabled_admob_interstitial == true && interstitial != null && remainder == 0)
        {
            ShowAdmobInterstitial();
        }
        if ((enabled_appodeal_interstitial == true || enabled_appodeal_video == true) && remainder == 0)
        {
            Debug.Log("show appodeal interstitial");
            // Random.Range with int arguments excludes the upper bound, so coin is 0 or 1.
            int coin = Random.Range(0, 2);
            Debug.Log("coin: " + coin);
            if (enabled_appodeal_interstitial == true)
            {
                // With mixing off, each enabled Appodeal type is shown. With it on, coin 0 picks
                // the interstitial and coin 1 the video, so if only one type is enabled it appears
                // on about half of the eligible calls.
                if (mixAppodealFullAds == false || (mixAppodealFullAds == true && coin == 0))
                {
                    Debug.Log("show Appodeal.INTERSTITIAL");
                    Appodeal.show(Appodeal.INTERSTITIAL);
                }
            }
            if (enabled_appodeal_video == true)
            {
                if (mixAppodealFullAds == false || (mixAppodealFullAds == true && coin == 1))
                {
                    Debug.Log("show Appodeal.NON_SKIPPABLE_VIDEO");
                    Appodeal.show(Appodeal.NON_SKIPPABLE_VIDEO);
                }
            }
        }
        // Incremented whether or not an ad was shown, so the interval counts calls, not
        // impressions.
        PlayerPrefs.SetInt("adCounter", adCounter + 1);
    }

    void LoadExtConfig()
    {
        Debug.Log("call LoadExtConfig");
        string cfgUrl = Config.get("cfgUrl");
        Debug.Log("Load external config from: " + cfgUrl);
        WWW www = new WWW(cfgUrl);
        StartCoroutine(WaitForRequest(www, ParseAnswer));
    }

    /// <summary>
    /// Yields until the request finishes. It passes the body to callback only when there is no
    /// error and the text is non-empty; otherwise it just logs.
    /// </summary>
    IEnumerator WaitForRequest(WWW www, System.Action<string> callback)
    {
        Debug.Log("call WaitForRequest");
        yield return www;
        if (www.error == null && www.text != string.Empty)
        {
            callback(www.text);
        }
        else
        {
            Debug.Log("Error: " + www.error);
        }
    }

    void ParseAnswer(string s)
    {
        Debug.Log("call ParseAnswer");
        Debug.Log("Server config: " + s);
        JSONObject js = new JSONObject(s);
        // A missing "enabled" field counts as enabled. Only an explicit false stops parsing, which
        // leaves every network off.
        if (js == null || (js.GetField("enabled") != null && js.GetField("enabled").b == false))
        {
            return;
        }
        // Read before RequestBanner and RequestInterstitial below, so the server's test device
        // goes into their requests.
        if (js.GetField("testDeviceID") != null)
        {
            testDeviceID = js.GetField("testDeviceID").str;
        }
        if (js.GetField("adCounter") != null)
        {
            // Replaces the default interval of 2; see showInterstitial for how it is applied.
            adDelitel = (int)js.GetField("adCounter").i;
        }
        // Needs both the inspector switch and the server's banner.enabled. The server's adMobId
        // then replaces the local adMobID1 before the view is built.
        if (enable_admob_banner == true && js.GetField("banner").GetField("enabled").b == true)
        {
            Debug.Log("adMob banner ads enabled!");
            enabled_admob_banner = true;
            adMobID1 = js.GetField("banner").GetField("adMobId").str;
            RequestBanner();
            if (js.GetField("banner").GetField("disabled") != null)
            {
                // Stored as "," + list + "," in lower case, so "Menu,Game" becomes ",menu,game,"
                // for checkEnabledAdsForScene.
                disabledScenes[(int)AdsType.banner] = ("," + js.GetField("banner").GetField("disabled").str + ",").ToLower();
            }
        }
        if (enable_admob_interstitial == true && js.GetField("interstitial").GetField("enabled").b == true)
        {
            Debug.Log("adMob interstitial ads enabled!");
            enabled_admob_interstitial = true;
            adMobID2 = js.GetField("interstitial").GetField("adMobId").str;
            // Unlike the banner, the interstitial starts loading immediately, so the first-load
            // auto-show can fire soon after the config arrives.
            RequestInterstitial();
            if (js.GetField("interstitial").GetField("disabled") != null)
            {
                disabledScenes[(int)AdsType.interstitial] = ("," + js.GetField("interstitial").GetField("disabled").str + ",").ToLower();
            }
        }
        // Each Appodeal type is initialized by its own call with the same appKey, and only when
        // its inspector switch and server flag are both true.
        if (js.GetField("appodeal").GetField("enabled").b == true)
        {
            Debug.Log("Appodeal ads enabled!");
            appKey = js.GetField("appodeal").GetField("appKey").str;
            Appodeal.setLogging(true);
            // Optional; when the field is absent, mixing stays off.
            if (js.GetField("appodeal").GetField("mixFullAds") != null)
            {
                mixAppodealFullAds = js.GetField("appodeal").GetField("mixFullAds").b;
            }
            if (enable_appodeal_banner == true && js.GetField("appodeal").GetField("banner").b == true)
            {
                Debug.Log("Show appodeal banner");
                enabled_appodeal_banner = true;
                Appodeal.setSmartBanners(true);
                Appodeal.setBannerAnimation(true);
                Appodeal.setBannerBackground(false);
                Appodeal.initialize(appKey, Appodeal.BANNER_BOTTOM);
                Appodeal.setBannerCallbacks(this);
            }
            if (enable_appodeal_interstitial == true && js.GetField("appodeal").GetField("interstitial").b == true)
            {
                Debug.Log("Show appodeal interstitial");
                enabled_appodeal_interstitial = true;
                Appodeal.initialize(appKey, Appodeal.INTERSTITIAL);
                Appodeal.setInterstitialCallbacks(this);
            }
            if (enable_appodeal_video == true && js.GetField("appodeal").GetField("video").b == true)
            {
                Debug.Log("Show appodeal video");
                enabled_appodeal_video = true;
                Appodeal.initialize(appKey, Appodeal.NON_SKIPPABLE_VIDEO);
                Appodeal.setNonSkippableVideoCallbacks(this);
            }
        }
    }

    private void RequestBanner()
    {
        Debug.Log("call RequestBanner");
        Debug.Log("adUnitId: " + adMobID1);
        // Creates the bottom smart banner and subscribes its handlers. Loading waits until
        // showBannerForScene.
        bannerView = new BannerView(adMobID1, AdSize.SmartBanner, AdPosition.Bottom);
        bannerView.OnAdLoaded += HandleAdLoaded;
        bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
        bannerView.OnAdOpening += HandleAdOpened;
        bannerView.OnAdClosed += HandleAdClosed;
        bannerView.OnAdLeavingApplication += HandleAdLeftApplication;
        bannerRequest = createAdRequest("banner");
    }

    private void RequestInterstitial()
    {
        Debug.Log("call RequestInterstitial");
        Debug.Log("adUnitId:" + adMobID2);
        // Each call builds a new InterstitialAd, which is how HandleInterstitialClosed gets a
        // fresh ad for the next show.
        this.interstitial = new InterstitialAd(adMobID2);
        this.interstitial.OnAdLoaded += HandleInterstitialLoaded;
        this.interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        this.interstitial.OnAdOpening += HandleInterstitialOpened;
        this.interstitial.OnAdClosed += HandleInterstitialClosed;
        interstitialRequest = createAdRequest("interstitial");
        this.interstitial.LoadAd(interstitialRequest);
    }

    /// <summary>
    /// The type argument is used only in the log.
    /// </summary>
    private AdRequest createAdRequest(string type)
    {
        Debug.Log("call createAdRequest: " + type);
        // Every request registers "SIMULATOR" as a test device, plus testDeviceID when it is
        // non-empty.
        AdRequest.Builder builder = new AdRequest.Builder().AddTestDevice("SIMULATOR");
        if (testDeviceID != string.Empty)
        {
            builder.AddTestDevice(testDeviceID);
        }
        builder.TagForChildDirectedTreatment(tagForChildrenUse);
        return builder.Build();
    }

    private void ShowAdmobInterstitial()
    {
        Debug.Log("call ShowAdmobInterstitial");
        Debug.Log("interstitial: " + interstitial);
        // Does not wait: if the ad is not loaded yet or the game is paused, this call shows
        // nothing.
        if (interstitial.IsLoaded() && isPaused == false)
        {
            print("Show Interstitial");
            interstitial.Show();
        }
        else
        {
            print("Interstitial is not ready yet.");
        }
    }

    private void ShowInterstitial()
    {
        Debug.Log("call ShowInterstitial");
        StartCoroutine(GoogleShowAdWhenReady());
    }

    /// <summary>
    /// Polls once per frame with no timeout until the interstitial reports loaded, then shows it
    /// unless the game is paused at that moment.
    /// </summary>
    IEnumerator GoogleShowAdWhenReady()
    {
        Debug.Log("call GoogleShowAdWhenReady");
        while (!interstitial.IsLoaded())
        {
            Debug.Log("wait admon interstitial load");
            yield return null;
        }
        if (this.isPaused == false)
        {
            Debug.Log("Show admob interstitial");
            this.interstitial.Show();
        }
    }

    public string getConnectionType()
    {
        string connectionType = string.Empty;
        // Returns "cdn" for carrier data, "wifi" for a local network, and an empty string when the
        // device is not reachable.
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            connectionType = "cdn";
        }
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            connectionType = "wifi";
        }
        return connectionType;
    }

    #region Appodeal callbacks
    public void onBannerLoaded()
    {
        Debug.Log("Appodeal Banner loaded");
    }

    public void onBannerFailedToLoad()
    {
        Debug.Log("Appodeal Banner failed");
        fail_banner = true;
    }

    public void onBannerShown()
    {
        Debug.Log("Appodeal Banner opened");
    }

    public void onBannerClicked()
    {
        Debug.Log("Appodeal banner clicked");
    }

    public void onInterstitialLoaded()
    {
        Debug.Log("Appodeal Interstitial loaded");
        // Through the shared showFullScreenAdOnLoad flag, only the first full-screen ad to load
        // shows itself.
        if (showFullScreenAdOnLoad == true)
        {
            Appodeal.show(Appodeal.INTERSTITIAL);
            showFullScreenAdOnLoad = false;
        }
    }

    public void onInterstitialFailedToLoad()
    {
        Debug.Log("Appodeal Interstitial failed");
        fail_interstitial = true;
    }

    public void onInterstitialShown()
    {
        Debug.Log("Appodeal Interstitial opened");
    }

    public void onInterstitialClosed()
    {
        Debug.Log("Appodeal Interstitial closed");
    }

    public void onInterstitialClicked()
    {
        Debug.Log("Appodeal Interstitial clicked");
    }

    public void onSkippableVideoLoaded()
    {
        Debug.Log("Appodeal Video loaded");
        if (showFullScreenAdOnLoad == true)
        {
            Appodeal.show(Appodeal.SKIPPABLE_VIDEO);
            showFullScreenAdOnLoad = false;
        }
    }

    public void onSkippableVideoFailedToLoad()
    {
        Debug.Log("Appodeal Skippable Video failed");
        fail_video = true;
    }

    public void onSkippableVideoShown()
    {
        Debug.Log("Appodeal Skippable Video opened");
    }

    public void onSkippableVideoClosed()
    {
        Debug.Log("Appodeal Skippable Video closed");
    }

    public void onSkippableVideoFinished()
    {
        Debug.Log("Appodeal Skippable Video finished");
    }

    public void onNonSkippableVideoLoaded()
    {
        Debug.Log("Appodeal NonSkippable Video loaded");
    }

    public void onNonSkippableVideoFailedToLoad()
    {
        Debug.Log("Appodeal NonSkippable Video failed");
        // Skippable and non-skippable video failures share the single fail_video flag.
        fail_video = true;
    }

    public void onNonSkippableVideoShown()
    {
        Debug.Log("Appodeal NonSkippable Video opened");
    }

    public void onNonSkippableVideoClosed()
    {
        Debug.Log("Appodeal NonSkippable Video closed");
    }

    public void onNonSkippableVideoFinished()
    {
        Debug.Log("Appodeal NonSkippable Video finished");
    }
    #endregion
    #region Admob callbacks
    public void HandleAdLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("admob HandleAdLoaded");
        loaded_admob_banner = true;
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("admob HandleAdFailedToLoad msg: " + args.Message);
        loaded_admob_banner = false;
        fail_banner = true;
    }

    public void HandleAdOpened(object sender, System.EventArgs args)
    {
        Debug.Log("admob HandleAdOpened");
    }

    public void HandleAdClosed(object sender, System.EventArgs args)
    {
        Debug.Log("admob HandleAdClosed");
    }

    public void HandleAdLeftApplication(object sender, System.EventArgs args)
    {
        Debug.Log("admob HandleAdLeftApplication");
    }

    public void HandleInterstitialLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("admob HandleInterstitialLoaded");
        loaded_admob_interstitial = true;
        // The flag is cleared even when ShowAdmobInterstitial declines to show because the game is
        // paused.
        if (showFullScreenAdOnLoad == true)
        {
            ShowAdmobInterstitial();
            showFullScreenAdOnLoad = false;
        }
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("admob HandleInterstitialFailedToLoad msg:" + args.Message);
        loaded_admob_interstitial = false;
        fail_interstitial = true;
    }

    public void HandleInterstitialOpened(object sender, System.EventArgs args)
    {
        Debug.Log("admob HandleInterstitialOpened");
    }

    public void HandleInterstitialClosed(object sender, System.EventArgs args)
    {
        Debug.Log("admob HandleInterstitialClosed");
        // Loads a replacement after each close, so the next showInterstitial has an ad ready.
        RequestInterstitial();
    }
    #endregion

    public void writeExternalStorageResponse(int result)
    {
        // A result of 0 is treated as granted and any other value as refused.
        if (result == 0)
        {
            Debug.Log("WRITE_EXTERNAL_STORAGE permission granted");
        }
        else
        {
            Debug.Log("WRITE_EXTERNAL_STORAGE permission grant refused");
        }
    }

    public void accessCoarseLocationResponse(int result)
    {
        if (result == 0)
        {
            Debug.Log("ACCESS_COARSE_LOCATION permission granted");
        }
        else
        {
            Debug.Log("ACCESS_COARSE_LOCATION permission grant refused");
        }
    }
}
