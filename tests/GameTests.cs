using System;
using System.Globalization;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    readonly StringWriter output = new StringWriter();

    // Each test starts from an empty scene with nothing stored.
    public GameTests()
    {
        // Only active objects are found; the kept GameManager is destroyed too, so the next
        // GameManager.Instance builds a fresh manager.
        foreach (GameObject go in GameObject.FindObjectsOfType(typeof(GameObject))) UnityEngine.Object.Destroy(go);
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        Screen.sleepTimeout = 0;
        // A new ad instance drops any OnAdRewarded handlers that earlier managers added.
        RewardBasedVideoAd.Instance = new RewardBasedVideoAd();
        Console.SetOut(output);
    }

    /// <summary>
    /// Exact whole-line matches; TrimEnd removes a carriage return left by Windows line endings.
    /// </summary>
    int Count(string line) => output.ToString().Split('\n').Count(l => l.TrimEnd() == line);

    static float ViewX() => GameObject.Find("ScrollView").transform.localPosition.x;

    /// <summary>
    /// The path starts at the ScrollView root, so null means the object or one above it is inactive
    /// or absent.
    /// </summary>
    static GameObject Find(string path) => GameObject.Find("ScrollView/Grid/" + path);

    static GameObject Collection(params (string key, int value)[] progress)
    {
        // Read first so that GameManager's Awake has set the signing keys before SetInt signs the
        // progress.
        GameManager manager = GameManager.Instance;
        foreach ((string key, int value) in progress) EncryptedPlayerPrefs.SetInt(key, value);
        return Program.BuildCollection();
    }

    /// <summary>
    /// SendMessage in the stub also finds non-public methods, so this private handler receives
    /// broadcasts.
    /// </summary>
    class Receiver : MonoBehaviour
    {
        public int rewards;
        void VideoRewarded() { rewards++; }
    }

    [Fact]
    public void InstanceIsOneKeptManagerThatStartsNativeAndAds()
    {
        GameManager manager = GameManager.Instance;
        Assert.Same(manager, GameManager.Instance);
        // Loading a scene destroys every root not marked DontDestroyOnLoad, so getting the same
        // instance back shows the manager is kept.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
        Assert.Same(manager, GameManager.Instance);
        Assert.Single(GameObject.FindObjectsOfType(typeof(GameManager)));
        Assert.Equal("GameManager", manager.gameObject.name);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.Equal(1, Count("[android] ToNative(key, YOUR_LICENSE_PUBLIC_KEY)"));
        Assert.Equal(1, Count("[ads] interstitial loaded"));
        Assert.Equal(1, Count("[ads] banner shows at Bottom"));
        Assert.Equal(1, Count("[ads] rewarded video loaded"));
    }

    [Fact]
    public void StoredSettingsMuteOrLeaveOn()
    {
        GameManager manager = GameManager.Instance;
        Assert.False(manager.BgAudio.mute);
        Assert.All(manager.EffectAudios, a => Assert.False(a.mute));
        // Written before the manager is destroyed, so the new manager reads it: all five effect
        // sources are muted while the music stays on.
        EncryptedPlayerPrefs.SetInt("effect", 0);
        UnityEngine.Object.Destroy(manager.gameObject);
        manager = GameManager.Instance;
        Assert.False(manager.BgAudio.mute);
        Assert.Equal(5, manager.EffectAudios.Count(a => a.mute));
    }

    [Fact]
    public void BgSoundPlaysClipOnLoopingSource()
    {
        AudioClip clip = Resources.Load("Sounds/menu_bgm", typeof(AudioClip)) as AudioClip;
        GameManager.Instance.Bg_sound(clip);
        Assert.Same(clip, GameManager.Instance.BgAudio.clip);
        Assert.True(GameManager.Instance.BgAudio.isPlaying);
        Assert.True(GameManager.Instance.BgAudio.loop);
    }

    [Fact]
    public void EffectsUseFreeSourcesAndStop()
    {
        GameManager manager = GameManager.Instance;
        manager.Btn_sound();
        Assert.Single(manager.EffectAudios, a => a.isPlaying);
        // Six calls give five play lines: after five calls every effect source is busy, so the
        // sixth finds none free.
        for (int i = 0; i < 5; i++) manager.Btn_sound();
        Assert.Equal(5, Count("[sound] play buttonclick_all"));
        manager.Effect_soundStop();
        Assert.DoesNotContain(manager.EffectAudios, a => a.isPlaying);
    }

    [Fact]
    public void InterstitialShowsOncePer120Seconds()
    {
        GameManager manager = GameManager.Instance;
        // Whole seconds, since a tick is 100 ns; the stored show time must fall within one second
        // of this.
        long now = DateTime.UtcNow.Ticks / 10000000;
        manager.showInterstitial();
        Assert.InRange(long.Parse(PlayerPrefs.GetString("addseetime")), now, now + 1);
        manager.showInterstitial();
        Assert.Equal(1, Count("[ads] interstitial shown"));
        // A stored time 200 seconds in the past, then 200 seconds in the future, each lets a show
        // through, so three of the four calls show; the loads are the start-up one plus one after
        // each show.
        PlayerPrefs.SetString("addseetime", (now - 200).ToString());
        manager.showInterstitial();
        PlayerPrefs.SetString("addseetime", (now + 200).ToString());
        manager.showInterstitial();
        Assert.Equal(3, Count("[ads] interstitial shown"));
        Assert.Equal(4, Count("[ads] interstitial loaded"));
    }

    [Fact]
    public void RewardIsBroadcastAndNextVideoRequested()
    {
        GameManager manager = GameManager.Instance;
        Receiver receiver = new GameObject("receiver").AddComponent<Receiver>();
        // The finished video raises OnAdRewarded; the manager broadcasts VideoRewarded and
        // requests a new video, which makes the second load.
        RewardBasedVideoAd.Instance.Show();
        Assert.Equal(1, receiver.rewards);
        Assert.Equal(2, Count("[ads] rewarded video loaded"));
    }

    [Fact]
    public void CollectionShowsUnlockedDinosaursOnSavedChapter()
    {
        // Chapter 3 is saved and chapter k sits at x = 450·(k−1), so the view moves to −900 and
        // the clip offset to 900.
        Collection(("dino1-3", 5), ("dino5-1", 2), ("CurrentChaper", 3));
        // An unlocked stage hides its bg; only the two unlocked dinosaurs are active, each sized
        // from its image and labelled with its stored count.
        Assert.Null(Find("chapter1/grid/stage3/bg"));
        UI2DSprite[] dinos = GameObject.FindObjectsOfType(typeof(UI2DSprite)).Cast<UI2DSprite>().ToArray();
        Assert.Equal(new[] { "dino0103 136x68 5", "dino0501 50x200 2" },
            dinos.Select(d => $"{d.sprite2D.name} {d.width}x{d.height} {d.transform.Find("opennum").GetComponent<UILabel>().text}"));
        Assert.Equal("menu_bgm", GameManager.Instance.BgAudio.clip.name);
        Assert.True(GameManager.Instance.BgAudio.isPlaying);
        Assert.Equal(-900, ViewX());
        Assert.Equal(900, GameObject.Find("ScrollView").GetComponent<UIPanel>().clipOffset.x);
    }

    [Fact]
    public void ArrowsStayWithinChaptersAndCentreView()
    {
        GameObject collection = Collection();
        // Back on chapter 1 stays at 0; five nexts stop at chapter 5 (−1800), and back then
        // returns to chapter 4 (−1350).
        collection.SendMessage("OnArrowClick", GameObject.Find("Collection/back"));
        Assert.Equal(0, ViewX());
        for (int i = 0; i < 5; i++) collection.SendMessage("OnArrowClick", GameObject.Find("Collection/next"));
        Assert.Equal(-1800, ViewX());
        collection.SendMessage("OnArrowClick", GameObject.Find("Collection/back"));
        Assert.Equal(-1350, ViewX());
    }

    [Fact]
    public void StageClickOpensFittedInfoInUiLanguage()
    {
        GameObject collection = Collection(("dino1-3", 5), ("dino5-1", 2));
        // The popup enlarges the 136x68 image to 350x175, and its description starts flat at y
        // scale 0.
        collection.SendMessage("StageClick", Find("chapter1/grid/stage3/dino"));
        UI2DSprite dino = GameObject.Find("Collection/InfoPopUp/Bg/dino").GetComponent<UI2DSprite>();
        UI2DSprite desc = dino.transform.Find("dinodesc").GetComponent<UI2DSprite>();
        Assert.Equal("dino0103 350x175 dino0103ex 0", $"{dino.sprite2D.name} {dino.width}x{dino.height} {desc.sprite2D.name} {desc.transform.localScale.y}");
        // One second of frames is enough for the description's tween to grow it to 0.8.
        Program.RunSecond();
        Assert.Equal(0.8f, desc.transform.localScale.y, 0.001f);
        CultureInfo culture = CultureInfo.CurrentUICulture;
        // A Korean UI culture picks the _kr description; the culture is restored at once so later
        // tests are unaffected.
        CultureInfo.CurrentUICulture = new CultureInfo("ko-KR");
        collection.SendMessage("StageClick", Find("chapter5/grid/stage1/dino"));
        CultureInfo.CurrentUICulture = culture;
        Assert.Equal("dino0501 75x300 dino0501ex_kr", $"{dino.sprite2D.name} {dino.width}x{dino.height} {desc.sprite2D.name}");
    }

    [Fact]
    public void ChapterButtonLoadsChapterScene()
    {
        Collection().SendMessage("chapterClick", null);
        Assert.Equal(1, Count("[scene] Chapter"));
        Assert.Null(GameObject.Find("Collection"));
    }

    [Fact]
    public void EscapePopupStopsTimeAndEachExitRestoresIt()
    {
        Collection();
        AudioSource music = GameManager.Instance.BgAudio;
        void Escape() { Input.pressed.Add(KeyCode.Escape); Program.RunSecond(); }
        // The first Escape opens the popup, stopping time and the music; a second Escape or
        // CloseClick closes it and resumes both, while YesClick restores time and loads Title.
        Escape();
        Assert.Equal("Do you want to go back to the previous scene?", GameObject.Find("gotoPreviousPopUp").transform.Find("Child/Label").GetComponent<UILabel>().text);
        Assert.Equal(0, Time.timeScale);
        Assert.False(music.isPlaying);
        Escape();
        Assert.Null(GameObject.Find("gotoPreviousPopUp"));
        Assert.Equal(1, Time.timeScale);
        Assert.True(music.isPlaying);

        Escape();
        GameObject.Find("gotoPreviousPopUp").SendMessage("CloseClick", null);
        Assert.Null(GameObject.Find("gotoPreviousPopUp"));
        Assert.Equal(1, Time.timeScale);
        Assert.True(music.isPlaying);

        Escape();
        GameObject.Find("gotoPreviousPopUp").SendMessage("YesClick", null);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(1, Count("[scene] Title"));
    }

    [Fact]
    public void EncryptedPrefsRejectValuesWrittenOutsideIt()
    {
        GameManager manager = GameManager.Instance;
        EncryptedPlayerPrefs.SetInt("music", 0);
        Assert.Equal(0, EncryptedPlayerPrefs.GetInt("music", 1));
        // Changing the first digit keeps the old signature, which no longer matches, so the
        // default comes back; a bare value with no signature part fails the same way.
        PlayerPrefs.SetString("music", "5" + PlayerPrefs.GetString("music").Substring(1));
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("music", 1));
        PlayerPrefs.SetString("effect", "0");
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("effect", 1));
    }
}
