/*
 * Plays the game end to end through Host and checks what it printed. The constructor clears the
 * engine's shared static state and captures the console. Start serves the remote config from a
 * local HttpListener and starts the game. Each test then sends host commands and checks the output
 * with Count, or looks at objects and PlayerPrefs directly. The listener, its answer and the
 * engine's state are all static, so tests have to run one at a time, as the assembly attribute
 * requires.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the host does and plays it through the host's commands.
public class GameTests
{
    /// <summary>
    /// A single listener serves every test: it starts on the first call to Start and is never
    /// stopped. Each request reads whatever answer holds at that moment.
    /// </summary>
    static HttpListener server;
    static string answer;
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own empty output.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        Frames.Reset();
        // Reset does not touch Splash.Instance, so without this line a test could reach the
        // previous test's ads manager.
        Splash.Instance = null;
        // Debug.Log writes to the console, so every log line of the game ends up in output.
        Console.SetOut(output);
    }

    // Starts the game with the remote config answering json, or failing when json is null.
    void Start(string json)
    {
        // This is set before the game starts, so the config fetch made during start-up gets it.
        answer = json;
        if (server == null)
        {
            server = new HttpListener();
            server.Prefixes.Add("http://localhost:8765/");
            server.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext c = server.GetContext();
                    // GetStringAsync throws on a non-success status, so the game's WWW ends up
                    // with its error set and not with text.
                    if (answer == null) c.Response.StatusCode = 404;
                    else c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer));
                    c.Response.Close();
                }
            });
        }
        Host.Start();
        // This runs 30 frames, so Start methods and the callbacks queued during start-up have all
        // run before the test looks.
        Host.Command("wait 1");
    }

    static string Ads() => File.ReadAllText("ads.json");

    /// <summary>
    /// Counts non-overlapping occurrences by how much shorter the output gets once they are
    /// removed. For example, with text ab and output "ab ab": (5 - 1) / 2 = 2.
    /// </summary>
    int Count(string text) => (output.ToString().Length - output.ToString().Replace(text, "").Length) / text.Length;

    static GameObject Obj(string name) => GameObject.all.First(go => go.name == name);

    [Fact]
    public void StartUp_ShowsOneFullScreenAd_AndTheMenuAsksForItsAds()
    {
        Start(Ads());
        // Whichever full-screen kind gets picked, exactly one is shown at start-up.
        Assert.Equal(1, Count("shows interstitial") + Count("shows non-skippable video") + Count("shows skippable video"));
        Assert.Equal(1, Count("Appodeal shows banner"));
        Assert.Equal(1, Count("admob HandleAdLoaded"));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("{\"enabled\": false}")]
    public void FailedFetchOrDisabledConfig_LeavesEveryAdOff(string json)
    {
        Start(json);
        Host.Command("click showInterstitial");
        Host.Command("click showBannerForScene Menu");
        Host.Command("click showBanner true");
        Host.Command("click showBanner false");
        // The spaces make this match the show and hide lines of both ad stubs.
        Assert.DoesNotContain(" shows ", output.ToString());
        Assert.DoesNotContain(" hides ", output.ToString());
    }

    [Fact]
    public void AdsInUse_FollowTheDivisorScenesAndSwitches()
    {
        Start(Ads());
        Assert.Equal(1, Count("WRITE_EXTERNAL_STORAGE permission granted"));
        Assert.Equal(1, Count("ACCESS_COARSE_LOCATION permission granted"));
        // Clearing the output means the counts below cover only the clicks that follow.
        output.GetStringBuilder().Clear();
        // The menu made the first call; with the divisor 2 the second and fourth show.
        Host.Command("click showInterstitial");
        Assert.Equal(1, Count("AdMob shows interstitial"));
        Assert.Equal(1, Count("Appodeal shows interstitial") + Count("Appodeal shows non-skippable video"));
        Host.Command("click showInterstitial");
        Assert.Equal(1, Count("AdMob shows interstitial"));
        // The pause lets the callbacks queued for the next frame run before the next click, such
        // as the AdMob stub's closed event.
        Host.Command("wait 0.2");
        Host.Command("click showInterstitial");
        Assert.Equal(2, Count("AdMob shows interstitial"));
        Assert.Equal(5, PlayerPrefs.GetInt("adCounter", 0));

        Host.Command("click showBannerForScene Basketball");
        Assert.Equal(0, Count("Appodeal shows banner"));
        Host.Command("click showBannerForScene Menu");
        Assert.Equal(1, Count("Appodeal shows banner"));
        Host.Command("click showBanner false");
        Assert.Equal(1, Count("AdMob hides banner"));
        Assert.Equal(1, Count("Appodeal hides banner"));

        AdsManager adm = Splash.Instance.adm;
        Assert.Equal("wifi", adm.getConnectionType());
        // Frames.Reset leaves internetReachability alone, so the test puts it back at the end for
        // the tests that follow.
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        Assert.Equal("cdn", adm.getConnectionType());
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.Equal("", adm.getConnectionType());
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    [Fact]
    public void DisabledScene_MatchesOnlyAWholeEntry_InAnyCase()
    {
        // Turns the disabled entry into a comma list. The asserts then check that matching ignores
        // case, needs a whole entry, and applies only to banners.
        Start(Ads().Replace("\"disabled\": \"Basketball\"", "\"disabled\": \"Game,Basketball\""));
        AdsManager adm = Splash.Instance.adm;
        Assert.False(adm.checkEnabledAdsForScene("basketBALL", AdsType.banner));
        Assert.False(adm.checkEnabledAdsForScene("game", AdsType.banner));
        Assert.True(adm.checkEnabledAdsForScene("Basket", AdsType.banner));
        Assert.True(adm.checkEnabledAdsForScene("MainBasketball", AdsType.banner));
        Assert.True(adm.checkEnabledAdsForScene("Basketball", AdsType.interstitial));
    }

    [Fact]
    public void DivisorMinusOne_ShowsOnEveryCall()
    {
        Start(Ads().Replace("\"adCounter\": 2", "\"adCounter\": -1"));
        output.GetStringBuilder().Clear();
        for (int n = 0; n < 3; n++)
        {
            Host.Command("click showInterstitial");
            // The pause lets each show's next-frame callbacks run before the next click.
            Host.Command("wait 0.2");
        }
        Assert.Equal(3, Count("AdMob shows interstitial"));
    }

    [Fact]
    public void AppodealVideo_ShowsWithItsInterstitialOff()
    {
        Start(Ads().Replace("\"mixFullAds\": true", "\"mixFullAds\": false").Replace("\"interstitial\": true, \"video\"", "\"interstitial\": false, \"video\""));
        output.GetStringBuilder().Clear();
        Host.Command("click showInterstitial");
        Assert.Equal(1, Count("Appodeal shows non-skippable video"));
        Assert.Equal(0, Count("Appodeal shows interstitial"));
    }

    [Fact]
    public void Menu_ShowsAndSwitchesTheSavedSoundState()
    {
        // With no config, the fetch fails; the menu checks don't need any ads.
        Start(null);
        AudioSource music = Obj("Menu").GetComponent<AudioSource>();
        // Prefs start empty, so sound is on: snd1 shows, snd0 is hidden and the music plays.
        Assert.True(Obj("snd1").activeSelf && !Obj("snd0").activeSelf && music.isPlaying);
        Assert.Equal(0, PlayerPrefs.GetInt("mode", -1));

        Host.Command("click onSoundSwitchClick");
        Assert.Equal(0, PlayerPrefs.GetInt("snd", 1));
        Assert.True(Obj("snd0").activeSelf && !Obj("snd1").activeSelf && !music.isPlaying);

        // Reloading rebuilds the menu from scratch, so the state below can only come from the
        // saved snd pref.
        SceneManager.LoadScene("Menu");
        Host.Command("wait 0.1");
        Assert.True(Obj("snd0").activeSelf && !Obj("snd1").activeSelf);
        Assert.False(Obj("Menu").GetComponent<AudioSource>().isPlaying);
    }

    [Theory]
    [InlineData("onEndlessBtnClick", 1)]
    [InlineData("onTimeBtnClick", 2)]
    [InlineData("onHardBtnClick", 3)]
    public void ModeButton_SavesItsModeAndLoadsTheGame(string button, int mode)
    {
        Start(null);
        Host.Command("click " + button);
        Assert.Equal(mode, PlayerPrefs.GetInt("mode", 0));
        Assert.Equal("Basketball", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Board_RunsItsPathBackToTheStart_AndResetPositionStopsIt()
    {
        Start(null);
        Host.Command("click onHardBtnClick");
        Transform board = Obj("board").transform;
        int frames = 0;
        // Steps one frame at a time until the finish is logged, giving up after 2000 frames (about
        // 66.7 s).
        while (Count("call Board.onBoardMoveFinish") == 0 && frames < 2000)
        {
            Frames.Run(1 / 30f);
            // Frame 85 is about 2.83 s into the path.
            if (++frames == 85) Assert.Equal(-1, board.position.x, 0.05);
        }
        // 32.3 s to 32.5 s is 969 to 975 frames.
        Assert.InRange(frames / 30f, 32.3f, 32.5f);
        Assert.Equal(0, board.position.x, 0.001);
        Assert.Equal(0, board.position.y, 0.001);

        Host.Command("wait 1");
        Host.Command("click resetPosition");
        Host.Command("wait 1");
        Assert.Equal(0, board.position.x, 0.001);
        Assert.Equal(0, board.position.y, 0.001);
        Assert.False(Obj("board").GetComponent<Board>().isMoving);
    }

    [Fact]
    public void Board_PathOutsideOneToThree_StillReportsAFinish()
    {
        Start(null);
        // The mode is set after the menu is up; the game script reads it in Start, which runs
        // after this LoadScene.
        PlayerPrefs.SetInt("mode", 7);
        SceneManager.LoadScene("Basketball");
        Host.Command("wait 0.1");
        Assert.True(Count("call Board.onBoardMoveFinish") > 0);
    }

    [Fact]
    public void Sensors_ScoreOnlyABallThroughOneThenTwo()
    {
        Start(null);
        Host.Command("click onEndlessBtnClick");
        test game = Obj("game").GetComponent<test>();
        // Sensor 2 alone doesn't score, because no ball has been recorded at sensor 1.
        Host.Command("pass 2");
        Assert.Equal(0, game.score);
        Host.Command("pass 1");
        Host.Command("pass 2");
        Assert.Equal(1, game.score);
        Assert.Equal(1, Count("score: 1"));
    }

    [Fact]
    public void GameScene_RunsTheModesPathAgainOnEachFinish()
    {
        Start(null);
        Host.Command("click onTimeBtnClick");
        // 25 s is 750 frames. Two runs of path 2 mean the finish came once and started the same
        // path again.
        Host.Command("wait 25");
        Assert.Equal(2, Count("call Board.move2"));
        Assert.Equal(0, Count("call Board.move1") + Count("call Board.move3"));
    }

    [Fact]
    public void Config_ReadsTheResourceAndVectors()
    {
        Config.load();
        Assert.Equal("http://localhost:8765/ads.json", Config.get("cfgUrl"));
        Assert.Equal("", Config.getJSON("adMobID1").str);
        // A key that is not there throws, and gives no null or empty value.
        Assert.Throws<NullReferenceException>(() => Config.get("missing"));

        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so this checks that the vector is parsed the same
        // under any culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Vector3 v = Config.parseStringToVector3("(1.5, 2, -3)");
            Assert.Equal((1.5f, 2f, -3f), (v.x, v.y, v.z));
        }
        finally
        {
            // CurrentCulture belongs to the test thread, so it is put back for the tests that
            // follow.
            CultureInfo.CurrentCulture = culture;
        }
    }
}
