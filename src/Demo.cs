/*
 * Builds the Demo scene in code and wires its parts together. Build makes each object through
 * Make, which parents it, zeroes its local position and sets whether it starts active. It then
 * adds components and fills the public fields the scripts read, while private serialized fields go
 * through Set by reflection. Prefab makes hidden templates for clones, and small helpers build the
 * clips, notice sprites, sound toggles, whales and skill entries. The buttons come last, after
 * every object their listeners capture exists, and Bind hooks each one to the click sound and its
 * action.
 */
using System;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene "Demo", built in code as the editor would have saved it: the objects and values that
/// the scripts read. Art and sound are placeholders named for what they are. Buttons are named by
/// the word that clicks them.
/// </summary>
public static class Demo
{
    public static void Build()
    {
        // Audio first, so AudioController.Instance is set before GameManager.OnEnable.
        GameObject audio = new GameObject("AudioController");
        AudioController sound = audio.AddComponent<AudioController>();
        // The three sources share one object. audioSource carries the music that Init fades to
        // backgroundSound[1], introaudioSource is the second music source that
        // IntroSoundSwapCoroutine crossfades with, and soundaudioSource plays the effects whose
        // played list Program.Show prints and clears.
        sound.audioSource = audio.AddComponent<AudioSource>();
        sound.introaudioSource = audio.AddComponent<AudioSource>();
        sound.soundaudioSource = audio.AddComponent<AudioSource>();
        // The indexes are fixed by AudioController's callers, and Init starts index 1 at once, so
        // this array must hold at least two clips.
        sound.backgroundSound = new[] { Clip("music_intro"), Clip("music_menu"), Clip("music_game"), Clip("music_game_after_intro") };
        sound.objectSound = new[] { Clip("astronaut_cue"), Clip("blackhole_cue"), Clip("whale_cue") };
        sound.newBest = Clip("new_best");
        sound.gameoverSound = Clip("game_over");
        sound.buttonSound = Clip("button");
        sound.CancelSound = Clip("cancel");
        sound.PlutoSelect = Clip("select");

        GameObject ball = Make("Basketball", null);
        ball.tag = "Ball";
        // Rest moves the ball onto its hoop (destroyColl) each frame, and Update does nothing
        // until that hoop is set, so this start position only matters before then.
        ball.transform.position = new Vector2(-2.5f, 0);
        // The Rigidbody2D is added ahead of BallController, whose Awake looks it up with
        // GetComponent.
        ball.AddComponent<Rigidbody2D>();
        ball.AddComponent<SpriteRenderer>();
        BallController player = ball.AddComponent<BallController>();

        GameObject cam = Make("Main Camera", null);
        // Camera.main finds the camera by this tag.
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 4, -10);
        cam.AddComponent<Camera>();
        CameraFollow follow = cam.AddComponent<CameraFollow>();
        follow.target = ball;
        follow.cameraSpeed = 2;

        GameObject leftWall = Make("LeftWall", null);
        // Goal mirrors each new hoop's x, so the hoops alternate between -2.5 and 2.5, well inside
        // these walls at ±4.5.
        leftWall.transform.position = new Vector2(-4.5f, 0);
        GameObject rightWall = Make("RightWall", null);
        rightWall.transform.position = new Vector2(4.5f, 0);
        GameObject background = Make("Background", null, false);
        Make("Stars", background).AddComponent<SpriteRenderer>();
        // Background, particles and the in-game panel all start hidden and go to GameManager as
        // gameItems.
        GameObject particles = Make("Particles", null, false);

        // The canvas and its panels.
        GameObject canvas = Make("Canvas", null);
        canvas.AddComponent<Canvas>();
        Animator canvasAnim = canvas.AddComponent<Animator>();
        // A null value matches any value of "Back". One frame after the parameter is set, this
        // Animator's speed becomes -1 and AnimationBackEventCheck is sent to
        // UICanvasAnimationControler.
        canvasAnim.AddClip("Back", null, -1, "AnimationBackEventCheck");
        canvasAnim.AddClip("State", null, 1, "AnimationEventCheck");
        UICanvasAnimationControler canvasControl = canvas.AddComponent<UICanvasAnimationControler>();
        GameObject menu = Make("MenuPanel", canvas);
        GameObject inGame = Make("InGamePanel", canvas, false);
        GameObject gameOver = Make("GameOverPanel", canvas, false);
        GameObject continuePanel = Make("ContinuePanel", canvas, false);
        GameObject shop = Make("ShopPanel", canvas, false);
        GameObject pause = Make("PausePanel", canvas, false);
        GameObject settings = Make("SettingsPanel", canvas, false);
        GameObject intro = Make("IntroPanel", canvas, false);
        GameObject transition = Make("TransitionPanel", canvas, false);
        GameObject logo = Make("Logo", canvas);
        // Program.Show lists "logo" whenever this object is active, whatever its alpha.
        logo.AddComponent<CanvasGroup>().alpha = 0;

        GameManager game = Make("GameManager", null).AddComponent<GameManager>();
        game.m_player = player;
        game.MoPub_AD = Make("Ads", null).AddComponent<MoPubAdvertising>();
        game.gameItems = new[] { background, particles, inGame };
        game.gameWall = new[] { leftWall, rightWall };
        game.panel = transition;
        game.menuPanel = menu;
        game.gameOverPanel = gameOver;
        game.continuePanel = continuePanel;
        game.shopPanel = shop;
        game.pausePanel = pause;
        game.settingsPanel = settings;
        game.gameIntroPanel = intro;
        game.CountDownText = Make("CountDownText", continuePanel).AddComponent<Text>();
        // Program.Show prints this text while the continue panel is up.
        game.CountDownImage = Make("CountDownImage", continuePanel).AddComponent<Image>();

        UIManager ui = Make("UIManager", null).AddComponent<UIManager>();
        ui.UICanvas = canvas.GetComponent<Canvas>();
        Set(ui, "UICanvasAnim", canvasControl);
        GameObject title = Make("Title", menu);
        // The title's Animator gets no clips, so a parameter set on it, such as GameStart, only
        // stores the value and sends no event.
        title.AddComponent<Animator>();
        Set(ui, "TitleAnim", title.AddComponent<SpineControl>());
        ui.Notice_Image_eg = Notices("eg");
        ui.Notice_Image_cn = Notices("cn");
        ui.Notice_Image_de = Notices("de");
        ui.Notice_Image_es = Notices("es");
        ui.Notice_Image_jp = Notices("jp");
        ui.Notice_Image_kr = Notices("kr");
        // Two toggles per key. The keys are the PlayerPrefs names that AudioController.Init reads,
        // where a missing key means on.
        ui.soundMove = new[] { Toggle("EfxToggle", "efxSound", settings), Toggle("EfxToggle2", "efxSound", settings), Toggle("BgmToggle", "BGMSound", settings), Toggle("BgmToggle2", "BGMSound", settings) };
        ui.Logo = logo;

        Animator introAnim = intro.AddComponent<Animator>();
        // The clip is matched on both parameter and value. For example, SetInteger("State", 3)
        // skips the first two clips and sends EventAnimIntroEnd one frame later, while 1 or 2
        // sends EventAnimTextChange.
        introAnim.AddClip("State", 1, 1, "EventAnimTextChange");
        introAnim.AddClip("State", 2, 1, "EventAnimTextChange");
        introAnim.AddClip("State", 3, 1, "EventAnimIntroEnd");
        IntroAnimControl introControl = intro.AddComponent<IntroAnimControl>();
        introControl.Imagetext = Make("NoticeImage", intro).AddComponent<Image>();

        ScoreManager score = Make("ScoreManager", null).AddComponent<ScoreManager>();
        // Index 0 is the in-game score, the one Program.Show prints.
        score.scoreText = new[] { Make("ScoreText", inGame).AddComponent<Text>(), Make("ResultScoreText", gameOver).AddComponent<Text>() };
        score.pointText = new[] { Make("PointText", menu).AddComponent<Text>() };
        score.bestscoreText = Make("BestScoreText", gameOver).AddComponent<Text>();
        score.bestscore = Make("NewBestLabel", gameOver);
        BestResult_Effect effect = score.bestscore.AddComponent<BestResult_Effect>();
        effect.starttime = 0.5f;
        effect.scaletime = 2;
        score.bestscoreName = Make("BestTitle", gameOver);
        score.scoreName = Make("ScoreTitle", gameOver);
        score.bestscoreResultImage = Make("ResultImage", gameOver).AddComponent<Image>();
        score.bestcolor = new Color(1, 0.84f, 0);
        score.scorecolor = new Color(1, 1, 1);
        score.LeftWall = leftWall.transform;
        score.RightWall = rightWall.transform;
        score.AstroPrefab = Prefab("Astronaut");
        // With gravityScale 0, the engine's step moves the astronaut only by its velocity.
        score.AstroPrefab.AddComponent<Rigidbody2D>().gravityScale = 0;
        score.AstroPrefab.AddComponent<AstroMove>();
        // The two whales differ only in name and initialFlipX.
        score.WhalePrefab = new[] { Whale("WhaleFromLeft", true), Whale("WhaleFromRight", false) };
        score.AuroraPrefab = Prefab("Aurora");
        score.AuroraPrefab.AddComponent<SpriteRenderer>();
        score.BlackHolePrefab = Prefab("BlackHole");
        score.BlackHolePrefab.AddComponent<BlackHoleMove>().mRotateSpeed = 30;

        // The hoop: child 0 the rim, child 1 the net, child 2 the stop-meteor.
        GameObject ring = Prefab("Ring");
        ring.transform.position = new Vector2(-2.5f, 0);
        // BallController.Fly counts a fall through a hoop only when the ball is within half of
        // localScale.x of the hoop's centre. With 1.6 that is 0.8 either side, so a hoop at 2.5
        // takes the ball from 1.7 to 3.3.
        ring.transform.localScale = new Vector3(1.6f, 1.6f, 1);
        GameObject rim = Make("Rim", ring);
        rim.AddComponent<Animator>();
        Make("RimBack", rim).AddComponent<SpriteRenderer>();
        Make("RimFront", rim).AddComponent<SpriteRenderer>();
        Make("Net", ring);
        Make("StopMeteor", ring, false);
        BasketPoolManager pool = Make("BasketPoolManager", null).AddComponent<BasketPoolManager>();
        pool.objectToPool = ring;
        // Target returns the first active pooled hoop that is not the ball's own, so if more than
        // two are active, the order in pooledObjects decides.
        pool.amountToPool = 3;
        Set(pool, "StageLevel", 5);
        // StageLevel and m_skillpercentage are private, so they are filled through Set by
        // reflection.
        Set(pool, "m_skillpercentage", new[] { Skill(20), Skill(40), Skill(40), Skill(40) });
        pool.m_skillpassive = new BasketPoolManager.SkillPassive { StopMeteorStartLevel = 5, StopMeteorPlusLevel = 5 };

        Share share = Make("Share", null).AddComponent<Share>();
        // GooglePlayLogin and InAppPurchaser need no reference here, because their GetInstance
        // finds them with FindObjectOfType.
        Make("GooglePlayLogin", null).AddComponent<GooglePlayLogin>();
        Make("InAppPurchaser", null).AddComponent<InAppPurchaser>();

        // Buttons, bound as the scene binds OnClick. Those that click also call ButtonSound.
        Bind("play", menu, game, game.Play);
        // Words such as back, home, shop and leaderboard name buttons on several panels.
        // Program.Command clicks the first enabled Button it finds with that name.
        Bind("setting", menu, game, game.Setting);
        Bind("shop", menu, game, game.Shop);
        Bind("leaderboard", menu, game, game.Leaderboad);
        Bind("pause", inGame, game, game.Pause);
        Bind("scoreup", inGame, game, score.ScoreUp);
        // Back buttons pass no GameManager, so they make no click sound.
        Bind("back", pause, null, game.Back);
        Bind("home", pause, game, game.GameHome);
        Bind("efx-on", settings, game, () => ui.efxSoundOnOff(true));
        Bind("efx-off", settings, game, () => ui.efxSoundOnOff(false));
        Bind("bgm-on", settings, game, () => ui.BGMSoundOnOff(true));
        Bind("bgm-off", settings, game, () => ui.BGMSoundOnOff(false));
        Bind("back", settings, null, game.Back);
        Bind("select", shop, game, game.ShopGamePlay);
        Bind("buy", shop, game, game.InAppBuyNonConsumable);
        Bind("back", shop, null, game.Back);
        Bind("continue", continuePanel, game, game.ContinueReStart);
        // The close button is kept on GameManager as ContinueClose and starts hidden.
        game.ContinueClose = Bind("close", continuePanel, game, game.GameOver);
        game.ContinueClose.SetActive(false);
        Bind("restart", gameOver, game, game.Restart);
        Bind("home", gameOver, game, game.GameHome);
        Bind("shop", gameOver, game, game.Shop);
        Bind("leaderboard", gameOver, game, game.Leaderboad);
        Bind("share", gameOver, game, () => share.ShareScreenshotWithText("I scored " + ScoreManager.scoreValue + " in space!"));
        Bind("screenshot", gameOver, game, share.Screenshot);
        Bind("capture", gameOver, game, () => share.StartCoroutine(share.GetScreenshot()));
        Bind("clear", gameOver, game, share.Clear_SavedScreenShots);
        Bind("tap", intro, game, () =>
        {
            // The tap advances the intro notice and also shows the intro hoop.
            introControl.IntroState();
            pool.IntroRingActive();
        });
        Bind("skip", intro, game, game.Skip);
    }

    static GameObject Make(string name, GameObject parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform);
            // A child starts at its parent's origin.
            go.transform.localPosition = Vector3.zero;
        }
        // Active state is set last, after parenting.
        go.SetActive(active);
        return go;
    }

    // Prefabs are inactive, so they run only once cloned and shown.
    static GameObject Prefab(string name)
    {
        // "Ring" becomes "RingPrefab".
        return Make(name + "Prefab", null, false);
    }

    static GameObject Bind(string word, GameObject panel, GameManager clickSound, Action onClick)
    {
        GameObject go = Make(word, panel);
        Button button = go.AddComponent<Button>();
        if (clickSound != null)
        {
            // The click sound is added first, so it is heard before the action runs.
            button.onClick.AddListener(clickSound.ButtonSound);
        }
        button.onClick.AddListener(onClick);
        return go;
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip(name);
    }

    static Sprite[] Notices(string language)
    {
        // For "kr" this gives notice_kr_0, notice_kr_1 and notice_kr_2, three per language.
        return new[] { new Sprite("notice_" + language + "_0"), new Sprite("notice_" + language + "_1"), new Sprite("notice_" + language + "_2") };
    }

    // An on/off pair whose "on" position is left of the "off" one.
    static GameObject Toggle(string name, string key, GameObject panel)
    {
        GameObject go = Make(name, panel);
        SettingMove move = go.AddComponent<SettingMove>();
        move.PlayerPrefsName = key;
        move.SoundOn = Make("On", go).AddComponent<RectTransform>();
        // The On child sits at x -60 and Off at +60.
        move.SoundOn.anchoredPosition = new Vector2(-60, 0);
        move.SoundOff = Make("Off", go).AddComponent<RectTransform>();
        move.SoundOff.anchoredPosition = new Vector2(60, 0);
        return go;
    }

    static GameObject Whale(string name, bool flipX)
    {
        GameObject whale = Prefab(name);
        whale.AddComponent<SkeletonAnimation>().initialFlipX = flipX;
        WhaleMove move = whale.AddComponent<WhaleMove>();
        // Speed, turn rate and angle are the same for both whales.
        move.mSpeed = 1.5f;
        move.mRotateSpeed = 10;
        move.mAngle = 10;
        return whale;
    }

    static BasketPoolManager.SkillPercentage Skill(int percentage)
    {
        return new BasketPoolManager.SkillPercentage { percentage = percentage };
    }

    // Sets a private serialized field, as the editor's serializer does.
    static void Set(object target, string field, object value)
    {
        // Only instance fields declared on the target's own type are found. A misspelt name makes
        // GetField return null, which throws a NullReferenceException, and a value of the wrong
        // type makes SetValue throw.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
