/*
 * Runs the game headless through text commands: Launch resets engine and game statics, calls
 * Program.Start, and each Step passes one command such as "wait 5", "drag x y" or "play" to
 * Program.Step, which returns a status line beginning with the state and open panels. Helpers like
 * Score, Miss and ToGameOver chain Steps into moves the tests reuse, and the tests then check
 * singletons, PlayerPrefs, files and captured console output. Each test gets a fresh data folder
 * through GAME_DATA_DIR, and anything saved there lasts across relaunches within that test. Tests
 * must run one at a time because they share static game state, Console output and process-wide
 * environment variables.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BigGustave;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs the game as the start joins it, in a data folder of its own.
public class GameTests
{
    /// <summary>
    /// The files folder sits inside its own GUID folder; the share test expects the launch
    /// screenshot in that parent folder, not in data.
    /// </summary>
    readonly string data;
    /// <summary>
    /// Replaced at every Launch, so a Contains check sees only game output and status lines from
    /// the latest launch.
    /// </summary>
    StringWriter console;

    public GameTests()
    {
        // xUnit builds a new instance for each test, so every test gets a new GUID; format "N"
        // gives 32 hex digits without dashes.
        data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "files");
        // Set before any Launch so the game takes its data folder from here; the environment is
        // process-wide, so parallel tests would overwrite each other.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", data);
        // English locale by default; the Korean test overrides it after the constructor and before
        // launching.
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
    }

    // Starts as a new process would: no objects, the game's statics as they are first set.
    string Launch(bool introSeen = false, string first = "wait 5")
    {
        EngineLoop.Reset();
        // A fixed seed makes hoop placement, skill rolls and spawn draws repeat from run to run;
        // SpawnOnTriggerScore reseeds later for its own draws.
        UnityEngine.Random.InitState(7);
        // These statics are put back by hand, so a second Launch in the same test carries nothing
        // over from the first.
        GameManager.m_state = GameManager.STATE.HOME;
        GameManager.isStart = GameManager.isPlaying = GameManager.GameIntroCheck = GameManager.LogoCheck = false;
        GameManager.startHandler = delegate { };
        // Written before Program.Start so the game reads it while starting; false does not clear a
        // value an earlier launch in this test saved.
        if (introSeen) PlayerPrefs.SetInt("GameIntroCheck", 1);
        console = new StringWriter();
        Console.SetOut(console);
        Program.Start();
        // The default "wait 5" runs past the logo, which is still shown after 1 s and gives way to
        // the intro by 5 s in the first test.
        return Step(first);
    }

    string Step(string line)
    {
        string shown = Program.Step(line);
        // Echoing the status line into the captured console lets Contains checks match status text
        // and game log lines together.
        console.WriteLine(shown);
        return shown;
    }

    /// <summary>
    /// Read anew on each use, because every Launch builds new objects and an old reference would
    /// point at the previous scene.
    /// </summary>
    static GameManager Game => GameManager.GetInstance();
    static AudioController Audio => AudioController.Instance;
    static GameObject Target => Game.m_player.Target();

    // A drag that drops the ball from its hoop into the target, peaking 1.5 above it.
    static string DragToTarget()
    {
        Vector3 from = Game.m_player.transform.position, to = Target.transform.position;
        // vy is the upward speed that reaches 1.5 above the target; t is the rise to the apex,
        // vy/g, plus the fall of 1.5 back to target height. Example: a target 5 higher and 5
        // across gives vy = sqrt(2·9.81·6.5) ≈ 11.29, t ≈ 1.151 + 0.553 = 1.704, so vx ≈ 2.93.
        double g = 9.81, vy = Math.Sqrt(2 * g * (to.y - from.y + 1.5)), t = vy / g + Math.Sqrt(2 * 1.5 / g);
        double power = Game.m_player.shootPower;
        // Assumes launch velocity equals the drag negated times shootPower, so each velocity is
        // divided by power and its sign flipped; InvariantCulture keeps a dot as the decimal point
        // whatever the culture.
        return string.Format(CultureInfo.InvariantCulture, "drag {0} {1}", -(to.x - from.x) / t / power, -vy / power);
    }

    void Score()
    {
        Step(DragToTarget());
        // Two seconds lets the ball land and the next hoop be placed before the test reads state.
        Step("wait 2");
    }

    void Miss()
    {
        // A fixed drag that the tests treat as missing every hoop; the second of wait brings up
        // the continue offer.
        Step("drag 300 -100");
        Step("wait 1");
    }

    void MissAndClose()
    {
        Miss();
        // Lets the continue panel's countdown begin before "close" turns down the offer, which
        // ends the game.
        Step("wait 3");
        Step("close");
    }

    void ToGameOver()
    {
        Step("play");
        // The first miss offers a continue, which is taken; the second miss ends the game.
        Miss();
        Step("continue");
        Miss();
    }

    [Fact]
    public void LaunchFadesTheLogoThenShowsTheIntroOrTheMenu()
    {
        // One second in, the logo is still up over the home panel; four more seconds bring the
        // intro, with the menu hidden.
        Assert.StartsWith("HOME | panels logo,home |", Launch(first: "wait 1"));
        Assert.StartsWith("INTRO | panels intro |", Step("wait 4"));
        Assert.False(Game.menuPanel.activeSelf);
        Assert.Equal("notice_eg_0", Game.gameIntroPanel.GetComponent<IntroAnimControl>().Imagetext.sprite.name);
        Assert.Equal("music_menu", Audio.audioSource.clip.name);

        // With the intro seen, the same five seconds land on the menu with the first two game
        // items showing and music playing.
        Launch(introSeen: true);
        Assert.False(UIManager.GetInstance().Logo.activeSelf);
        Assert.Equal(GameManager.STATE.HOME, GameManager.m_state);
        Assert.True(Game.menuPanel.activeInHierarchy && Game.gameItems[0].activeSelf && Game.gameItems[1].activeSelf);
        Assert.True(Audio.audioSource.isPlaying);
    }

    [Fact]
    public void IntroTapsStartTheGameSwapTheMusicAndEnd()
    {
        Launch();
        // Two taps start the game while the intro is still up; the third ends it, plays the intro
        // music and swaps in the post-intro track.
        Step("tap");
        Step("tap");
        Assert.Equal(GameManager.STATE.INGAME, GameManager.m_state);
        Assert.All(Game.gameItems, item => Assert.True(item.activeSelf));
        Step("tap");
        Assert.Contains(Audio.introaudioSource.played, c => c.name == "music_intro");
        Assert.Equal("music_game_after_intro", Audio.audioSource.clip.name);
        Assert.True(Game.gameWall[0].activeSelf && Game.gameWall[1].activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("GameIntroCheck"));

        Launch();
        // Skipping goes back to the menu instead of into a game, and still saves the intro as
        // seen.
        Step("skip");
        Assert.Equal(GameManager.STATE.HOME, GameManager.m_state);
        Assert.True(Game.menuPanel.activeInHierarchy && !Game.gameIntroPanel.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("GameIntroCheck"));
    }

    [Fact]
    public void PlayFromTheMenuStartsTheGame()
    {
        Launch(introSeen: true);
        // Clicks the button directly; the UI stub runs the handlers only when the button is
        // enabled and active, and the state changes after one more second.
        UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().First(b => b.name == "play").Click();
        Assert.True(UIManager.GetInstance().GetTitleAnim().GetBool("GameStart"));
        Step("wait 1");
        Assert.Equal(GameManager.STATE.INGAME, GameManager.m_state);
        Assert.True(Game.gameItems[2].activeInHierarchy && Game.gameWall[0].activeSelf);
        Assert.Equal("music_game", Audio.audioSource.clip.name);
    }

    [Fact]
    public void DragIntoTheNextHoopScoresAndPlacesANewHoop()
    {
        Launch(introSeen: true);
        Step("play");
        // destroyColl is taken to hold the hoop the ball sits in; after scoring it must be the
        // hoop that was the target.
        GameObject old = BallController.destroyColl, target = Target;
        Step(DragToTarget());
        Step("wait 2");
        Assert.Equal(1, ScoreManager.scoreValue);
        Assert.Same(target, BallController.destroyColl);
        Assert.Equal(2, BasketPoolManager.Instance.pooledObjects.Count(r => r.activeSelf));
        Assert.NotEqual(old.transform.position.y, 0);
        // The ball moves to the target's x, and the next hoop mirrors that x and sits 4 to 6 units
        // higher.
        Assert.Equal(target.transform.position.x, Game.m_player.transform.position.x);
        Vector3 next = Target.transform.position;
        Assert.Equal(-target.transform.position.x, next.x);
        Assert.InRange(next.y - target.transform.position.y, 4f, 6f);
        // "wait 0" advances no time yet returns a fresh status line, which should already show the
        // new best.
        Assert.Contains("best 1", Step("wait 0"));
        Assert.Equal(1, PlayerPrefs.GetInt("BestScore"));
    }

    [Fact]
    public void ScheduledLevelGetsTheStopMeteor()
    {
        Launch(introSeen: true);
        Step("play");
        var pool = BasketPoolManager.Instance;
        int start = pool.m_skillpassive.StopMeteorStartLevel;
        // Scores hoop after hoop until basketCounter reaches the start level; until then the
        // target's third child stays hidden.
        while (Game.m_player.basketCounter < start)
        {
            Assert.Equal(GameManager.STATE.INGAME, GameManager.m_state);
            Assert.False(Target.transform.GetChild(2).gameObject.activeSelf);
            Score();
        }
        Assert.True(Target.transform.GetChild(2).gameObject.activeSelf);
        // Once the meteor hoop appears, the start level moves up by the plus level, scheduling the
        // next one further on.
        Assert.Equal(start + pool.m_skillpassive.StopMeteorPlusLevel, pool.m_skillpassive.StopMeteorStartLevel);
    }

    [Fact]
    public void MissOffersToContinueThenEndsTheGame()
    {
        Launch(introSeen: true);
        Step("play");
        Step("drag 300 -100");
        while (!Game.continuePanel.activeSelf || Game.CountDownText.text == "") EngineLoop.Frame();
        // Single frames are run until the panel is up and the countdown text is filled, so the
        // first value shown is caught: 10.
        Assert.Equal("10", Game.CountDownText.text);
        Step("continue");
        Assert.Equal(GameManager.STATE.INGAME, GameManager.m_state);
        Assert.True(GameManager.isPlaying);
        // Continuing places the ball back on the hoop it last stood in.
        Assert.Equal(BallController.destroyColl.transform.position, Game.m_player.transform.position);
        Miss();
        Assert.Equal(GameManager.STATE.GAMEOVER, GameManager.m_state);
        Assert.Contains("game_over", console.ToString());
        // The stub login keeps each reported score; the last one must be the best score.
        Assert.Equal(ScoreManager.bestscoreValue, GooglePlayLogin.GetInstance().reported.Last());

        Launch(introSeen: true);
        Step("play");
        Miss();
        // With no answer, the ten-second countdown runs out and ends the game.
        Step("wait 11");
        Assert.Equal(GameManager.STATE.GAMEOVER, GameManager.m_state);

        Launch(introSeen: true);
        Step("play");
        Score();
        MissAndClose();
        Assert.Equal(GameManager.STATE.GAMEOVER, GameManager.m_state);
        Assert.Contains("new_best", console.ToString());
        // The new-best label shrinks, then grows back.
        Transform label = ScoreManager.GetInstance().bestscore.transform;
        // Runs at most 180 frames; Any stops at the first frame where reached holds, so the second
        // call carries on from where the first stopped.
        Func<Func<bool>, bool> within3s = reached => Enumerable.Range(0, 180).Any(i => { EngineLoop.Frame(); return reached(); });
        Assert.True(within3s(() => label.localScale.x <= 0.6f) && within3s(() => label.localScale.x >= 0.9f));
    }

    [Fact]
    public void RestartAndHomeReloadTheScene()
    {
        Launch(introSeen: true);
        Step("play");
        Score();
        MissAndClose();
        Assert.Equal(GameManager.STATE.GAMEOVER, GameManager.m_state);
        // Restart starts a new game at score 0 while keeping best 1, with the ball at x = -2.5.
        Assert.StartsWith("INGAME | panels ingame | score 0 best 1 ", Step("restart"));
        Assert.Equal(-2.5f, BallController.destroyColl.transform.position.x);
        MissAndClose();
        Assert.StartsWith("HOME | panels home | score 0 best 1 ", Step("home"));
    }

    [Fact]
    public void PauseStopsTimeAndBackResumes()
    {
        Launch(introSeen: true);
        Step("play");
        Step("pause");
        Assert.Equal(GameManager.STATE.PAUSE, GameManager.m_state);
        // Pausing stops game time by setting timeScale to 0; back puts it at 1.
        Assert.Equal(0, Time.timeScale);
        Step("back");
        Assert.Equal(GameManager.STATE.INGAME, GameManager.m_state);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void SoundSettingsAreSavedAndKeptAtTheNextLaunch()
    {
        Launch(introSeen: true);
        Step("setting");
        Step("efx-off");
        Step("bgm-off");
        Assert.False(Audio.soundaudioSource.enabled || Audio.audioSource.enabled);
        // Both keys fall back to 1 when missing, so a sum of 0 shows both were saved as 0.
        Assert.Equal(0, PlayerPrefs.GetInt("efxSound", 1) + PlayerPrefs.GetInt("BGMSound", 1));
        Assert.Equal(new Vector2(60, 0), UIManager.GetInstance().soundMove[0].GetComponent<SettingMove>().SoundOff.anchoredPosition);

        Launch(introSeen: true);
        Assert.False(Audio.soundaudioSource.enabled || Audio.audioSource.enabled);
        // After relaunch the saved settings hold: the status line reports music off and no effects
        // played.
        Assert.Contains("music off | fx none", Step("play"));
    }

    [Fact]
    public void ShopSelectPlaysAndBuyingStaysUnpaid()
    {
        Launch(introSeen: true);
        Step("shop");
        Step("buy");
        // Buying logs a failure and RemoveAds stays at -1, the default given here.
        Assert.Contains("purchase failed", console.ToString());
        Assert.Equal(-1, PlayerPrefs.GetInt("RemoveAds", -1));
        Step("select");
        Assert.Equal(GameManager.STATE.INGAME, GameManager.m_state);

        MissAndClose();
        Step("shop");
        // Picking from the shop after a game over starts a new game at score 0.
        Assert.StartsWith("INGAME | panels ingame | score 0 ", Step("select"));
    }

    [Fact]
    public void ShareSavesCapturesAndClearsScreenshots()
    {
        Launch(introSeen: true);
        string saved = Path.Combine(Path.GetDirectoryName(data), "Screenshot.png");
        using (FileStream file = File.OpenRead(saved))
        {
            // Launch has already saved a 64-pixel-wide screenshot one folder above data.
            Assert.Equal(64, Png.Open(file).Width);
        }
        ToGameOver();
        Step("share");
        Assert.Contains("[share] text \"I scored 0 in space! - http://link.example/game\" file " + saved + " (exists", console.ToString());
        Step("screenshot");
        Assert.Contains("[share] text \"Stunning Galaxy Game!\" file " + saved + " (exists", console.ToString());
        // Capture writes the screen into data; the stub screen reads as opaque black, hence alpha
        // 255.
        Step("capture");
        string captured = Path.Combine(data, "Screenshot.png");
        using (FileStream file = File.OpenRead(captured))
        {
            Png png = Png.Open(file);
            Assert.Equal(Screen.height, png.Height);
            Assert.Equal(255, png.GetPixel(0, 0).A);
        }
        Assert.Contains("file " + captured + " (exists", console.ToString());
        Step("clear");
        // Clearing removes every PNG from the data folder.
        Assert.Empty(Directory.GetFiles(data, "*.png"));
    }

    [Fact]
    public void ScoreEventsSpawnBackgroundObjects()
    {
        Launch(introSeen: true);
        Step("play");
        Step("scoreup");
        Assert.Equal(1, ScoreManager.scoreValue);
        ScoreManager score = ScoreManager.GetInstance();
        GameObject[] holes = score.objList.Where(o => o.GetComponent<BlackHoleMove>() != null).ToArray();
        // Raises the score one point per step until a black hole shows, which must happen before
        // 11.
        while (!holes.Any(h => h.activeSelf))
        {
            Assert.True(ScoreManager.scoreValue < 11);
            ScoreManager.scoreValue++;
            Step("wait 0");
        }
        // From the black-hole score, scoreup jumps to 11, and every hole then converts to false.
        Step("scoreup");
        Assert.Equal(11, ScoreManager.scoreValue);
        Assert.All(holes, h => Assert.False(h));
        GameObject[] astronauts = score.objList.Where(o => o.GetComponent<AstroMove>() != null).ToArray();
        while (!astronauts.Any(a => a.activeSelf))
        {
            Assert.True(ScoreManager.scoreValue < 21);
            ScoreManager.scoreValue++;
            Step("wait 0");
        }
    }

    // Seeds Random so that the next draws of a spawn score from score give score itself.
    void SpawnOnTriggerScore(int score, int draws)
    {
        int seed = 0;
        do
        {
            // Tries seeds 1, 2, 3 and so on; integer Random.Range excludes its maximum, so each
            // draw is one of score to score + 9.
            UnityEngine.Random.InitState(++seed);
        }
        while (Enumerable.Range(0, draws).Any(i => UnityEngine.Random.Range(score, score + 10) != score));
        // The search used up the seed's draws, so it is set again and the game's own draws at this
        // score repeat the ones checked. Two draws match with a chance of 1 in 100 per seed.
        UnityEngine.Random.InitState(seed);
        ScoreManager.scoreValue = score;
        // Sets the score and runs a step so the game makes its draws at this exact score.
        Step("wait 0");
    }

    void RoundTo(int last)
    {
        // Raises the score one point per step, the way scoring would, until it reaches last.
        while (ScoreManager.scoreValue < last)
        {
            ScoreManager.scoreValue++;
            Step("wait 0");
        }
    }

    [Fact]
    public void ObjectsSpawnedOnTheTriggerScoreComeOnceARound()
    {
        Launch(introSeen: true);
        Step("play");
        var spawned = ScoreManager.GetInstance().objList;
        GameObject hole = spawned.First(o => o.GetComponent<BlackHoleMove>() != null);
        SpawnOnTriggerScore(1, 1);
        Vector3 at = hole.transform.position;
        RoundTo(10);
        // Spawned at score 1, the hole is still active and unmoved at 10, so it was not spawned
        // again within the round.
        Assert.True(hole.activeSelf);
        Assert.Equal(at, hole.transform.position);

        // The astronaut draws first, then the aurora.
        SpawnOnTriggerScore(11, 2);
        // The aurora is found by name, since the test picks no component for it.
        GameObject aurora = spawned.First(o => o.name.StartsWith("Aurora"));
        at = aurora.transform.position;
        RoundTo(20);
        Assert.Equal(at, aurora.transform.position);
        Assert.Single(spawned, o => o.GetComponent<AstroMove>() != null && o.activeSelf);

        // The astronaut draws first, then the whale, whose cue comes 23 s before it.
        int cues = console.ToString().Split("whale_cue").Length;
        // Splitting gives one more piece than there are cues, so only the difference between the
        // two counts matters.
        SpawnOnTriggerScore(21, 2);
        // Waits past the 23-second lead, so the cue for the whale spawned at 21 has been played.
        Step("wait 24");
        RoundTo(30);
        Assert.Equal(cues + 1, console.ToString().Split("whale_cue").Length);

        // Each whale tilts, then comes back level.
        GameObject[] whales = spawned.Where(o => o.GetComponent<WhaleMove>() != null).ToArray();
        // The whales are forced active during play, whatever the score, to watch their tilt over
        // three seconds.
        GameManager.isPlaying = true;
        Array.ForEach(whales, w => w.SetActive(true));
        Step("wait 3");
        Assert.All(whales, w => Assert.Equal(0, w.transform.eulerAngles.z));
    }

    [Fact]
    public void KoreanSystemShowsTheKoreanNotices()
    {
        // Set after the constructor's English default but before Launch, so the game starts in
        // Korean and shows notice_kr_0.
        Environment.SetEnvironmentVariable("LANG", "ko_KR.UTF-8");
        Launch();
        Assert.Contains("notice notice_kr_0", Step("wait 0"));
    }

    [Fact]
    public void TwoEscapesWithinASecondQuit()
    {
        Launch();
        var output = new StringWriter();
        // Two escapes two seconds apart: all four commands give output lines and the game does not
        // quit.
        Program.Run(new StringReader("escape\nwait 2\nescape\nwait 1"), output);
        Assert.Equal(4, output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
        Assert.False(EngineLoop.quit);

        Launch();
        output = new StringWriter();
        // Back to back, the second escape quits, so only two of the three commands give a line.
        Program.Run(new StringReader("escape\nescape\nwait 1"), output);
        Assert.Equal(2, output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
    }

    [Fact]
    public void ThousandCommaTextAndScoreUpRounding()
    {
        // Invariant culture makes the thousands separator a comma; negative input is shown as "0".
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal("0", UIManager.GetThousandCommaText(0));
        Assert.Equal("0", UIManager.GetThousandCommaText(-5));
        Assert.Equal("1,234,567", UIManager.GetThousandCommaText(1234567));

        Launch(introSeen: true);
        // Each pair is score before and after ScoreUp: 37 and 40 go to 41, while 41 goes to 51.
        foreach (var pair in new[] { (37, 41), (40, 41), (41, 51) })
        {
            ScoreManager.scoreValue = pair.Item1;
            ScoreManager.GetInstance().ScoreUp();
            Assert.Equal(pair.Item2, ScoreManager.scoreValue);
        }
    }

    [Fact]
    public void RandSkillTypeReachGrowsWithTheLevel()
    {
        Launch(introSeen: true);
        // RandSkillType is private, so it is called through reflection.
        MethodInfo roll = typeof(BasketPoolManager).GetMethod("RandSkillType", BindingFlags.Instance | BindingFlags.NonPublic);
        // Rolls 200 times at one level and keeps the distinct kinds, so kinds that can come up at
        // that level almost surely appear.
        Func<int, BasketPoolManager.SKILLTYPE[]> rolls = value => Enumerable.Range(0, 200).Select(i => (BasketPoolManager.SKILLTYPE)roll.Invoke(BasketPoolManager.Instance, new object[] { value })).Distinct().ToArray();
        // Levels 0 and 1 roll only EMPTY; level 2 can roll BLINK but not UPDOWNMOVE; level 9 gives
        // four kinds.
        Assert.Equal(new[] { BasketPoolManager.SKILLTYPE.EMPTY }, rolls(1));
        Assert.Equal(new[] { BasketPoolManager.SKILLTYPE.EMPTY }, rolls(0));
        Assert.Contains(BasketPoolManager.SKILLTYPE.BLINK, rolls(2));
        Assert.DoesNotContain(BasketPoolManager.SKILLTYPE.UPDOWNMOVE, rolls(2));
        Assert.Equal(4, rolls(9).Length);
    }

    [Fact]
    public void BackAndShopSelectReturnToTheStateBeneath()
    {
        Launch(introSeen: true);
        Step("setting");
        // Back from settings or the shop returns to the menu, and back from the shop after a game
        // over returns to the game-over screen.
        Assert.StartsWith("HOME | panels home", Step("back"));
        Step("shop");
        Assert.StartsWith("HOME | panels home", Step("back"));
        ToGameOver();
        Step("shop");
        Assert.StartsWith("GAMEOVER | panels gameover", Step("back"));
    }
}
