/*
 * Keeps one persistent manager object that owns the game's audio sources, the AdMob interstitial,
 * banner and rewarded video, and a bridge to the Android activity. Instance finds an existing
 * manager or creates one marked DontDestroyOnLoad. It returns null once OnApplicationQuit has run,
 * so nothing is recreated during shutdown. Awake sets the EncryptedPlayerPrefs key array before
 * getInitValue reads settings through it, then sets up audio, keeps the screen awake, sends a
 * value to native code and starts ad loading. Scenes play sound through Bg_sound and the effect
 * methods on the shared sources.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

public class GameManager : MonoBehaviour
{
    InterstitialAd interstitial;
    public BannerView bannerView;

    private GameManager() { }

    private static GameManager _instance = null;
    AndroidJavaObject curActivity = null;

    public static GameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                if (isShuttingDown)
                {
                    return null;
                }

                // A manager already in the scene is reused before a new one is built. AddComponent
                // runs the new component's Awake at once, so its audio sources exist before
                // Instance returns.
                _instance = FindObjectOfType(typeof(GameManager)) as GameManager;

                if (_instance == null)
                {
                    GameObject singleton = new GameObject("GameManager");
                    singleton.transform.localScale = Vector3.one;
                    DontDestroyOnLoad(singleton);
                    _instance = singleton.AddComponent<GameManager>();
                }
            }
            return _instance;
        }
    }
    public GameScene gameScene;
    public AudioSource BgAudio;
    public AudioSource[] EffectAudios;
    AudioClip btnSound;

    public int[] hicount = new int[] { 500, 1000, 10000, 50000, 500000 };


    void Awake()
    {
        EncryptedPlayerPrefs.keys = new string[5];
        EncryptedPlayerPrefs.keys[0] = "PREFS_KEY_1";
        EncryptedPlayerPrefs.keys[1] = "PREFS_KEY_2";
        EncryptedPlayerPrefs.keys[2] = "PREFS_KEY_3";
        EncryptedPlayerPrefs.keys[3] = "PREFS_KEY_4";
        EncryptedPlayerPrefs.keys[4] = "PREFS_KEY_5";
        DG.Tweening.DOTween.Init(true, true, null);

        getInitValue();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // The current activity is fetched from the Unity player class. ToMobileNative calls into
        // it and does nothing while it is null.
        AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        curActivity = jclass.GetStatic<AndroidJavaObject>("currentActivity");

        string key = "YOUR_LICENSE_PUBLIC_KEY";
        ToMobileNative("key", key);

        AdmobInit();

        // The reward handler is attached before the first video request.
        RewardBasedVideoAd.Instance.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
        this.RequestRewardBasedVideo();
    }

    public void AdmobInit()
    {
        interstitial = new InterstitialAd("YOUR_INTERSTITIAL_AD_UNIT_ID");
        bannerView = new BannerView("YOUR_BANNER_AD_UNIT_ID", AdSize.SmartBanner, AdPosition.Bottom);

        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);

        AdRequest request2 = new AdRequest.Builder().Build();
        bannerView.LoadAd(request2);
    }

    /// <summary>
    /// Broadcasts VideoRewarded through SpongeUtils.BroadcastAll, then requests the next video
    /// right away so one is loading for the next show.
    /// </summary>
    private void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        SpongeUtils.BroadcastAll("VideoRewarded");
 
        RequestRewardBasedVideo();
    }

    public void RequestRewardBasedVideo()
    {
        RewardBasedVideoAd.Instance.LoadAd(new AdRequest.Builder().Build(),
                "YOUR_REWARDED_AD_UNIT_ID");
    }

    public void getInitValue()
    {
        // One looping source on this object carries music, and five child sources serve effects so
        // that several can overlap.
        BgAudio = gameObject.AddComponent<AudioSource>();
        BgAudio.loop = true;
        EffectAudios = new AudioSource[5];
        for (int i = 0; i < EffectAudios.Length; i++)
        {
            GameObject audio = new GameObject("EffectAudio");
            audio.transform.parent = gameObject.transform;
            EffectAudios[i] = audio.AddComponent<AudioSource>();
        }
        btnSound = Resources.Load("Sounds/buttonclick_all", typeof(AudioClip)) as AudioClip;

        // Stored settings default to 1, meaning sound on; a value of 0 or less mutes the matching
        // sources.
        if (EncryptedPlayerPrefs.GetInt("music", 1) > 0) { BgAudio.mute = false; }
        else { BgAudio.mute = true; }

        if (EncryptedPlayerPrefs.GetInt("effect", 1) > 0)
        {
            for (int i = 0; i < EffectAudios.Length; i++)
            {
                EffectAudios[i].mute = false;
            }
        }
        else
        {
            for (int i = 0; i < EffectAudios.Length; i++)
            {
                EffectAudios[i].mute = true;
            }
        }
    }

    /// <summary>
    /// Set by OnApplicationQuit so Instance stops creating managers while the app closes.
    /// </summary>
    private static bool isShuttingDown = false;

    void OnApplicationQuit()
    {
        isShuttingDown = true;
    }

    public void Bg_sound(AudioClip _clip)
    {
        // The clip restarts even when the same clip is passed again.
        BgAudio.Stop();
        BgAudio.clip = _clip;
        BgAudio.Play();
    }
    public void Btn_sound()
    {
        Effect_sound(btnSound);
    }
    /// <summary>
    /// Plays on the first idle source. When all five are busy, the sound is dropped rather than
    /// cutting another one off.
    /// </summary>
    public void Effect_sound(AudioClip _clip)
    {
        for (int i = 0; i < EffectAudios.Length; i++)
        {
            if (!EffectAudios[i].isPlaying)
            {
                EffectAudios[i].clip = _clip;
                EffectAudios[i].Play();
                break;
            }
        }
    }
    public void Effect_soundStop()
    {
        for (int i = 0; i < EffectAudios.Length; i++)
        {
            EffectAudios[i].Stop();
        }
    }
    public void ToMobileNative(string Command, string value)
    {
        if (curActivity != null)
        {
            curActivity.Call("ToNative", Command, value);
        }
    }

    public void showInterstitial()
    {
        if (interstitial != null)
        {
            if (interstitial.IsLoaded())
            {
                bool canseeAd = false;
                // The last show time is kept in plain PlayerPrefs as whole seconds counted from
                // DateTime ticks. An ad shows only if no time is stored or more than 120 seconds
                // have passed. For example, a stored 1000 and a current 1100 give 100 and skip,
                // while a current 1121 shows. Abs also lets through a clock moved back by more
                // than 120 seconds.
                string saveseetime = PlayerPrefs.GetString("addseetime");
                long curdatetime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond;
                if (saveseetime.Length > 0)
                {
                    long checktime = System.Math.Abs(curdatetime - long.Parse(saveseetime));
                    if (checktime > 120)
                    {
                        canseeAd = true;
                    }
                }
                else
                {
                    canseeAd = true;
                }

                if (canseeAd)
                {
                    // The time is saved before showing. Afterwards the ad object is replaced and a
                    // new request is started, so a later call can find one loaded.
                    PlayerPrefs.SetString("addseetime", curdatetime.ToString());

                    interstitial.Show();
                    interstitial.Destroy();
                    interstitial = new InterstitialAd("YOUR_INTERSTITIAL_AD_UNIT_ID");
                    AdRequest request = new AdRequest.Builder().Build();
                    interstitial.LoadAd(request);
                }
            }
        }
    }
}
