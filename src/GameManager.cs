/*
 * Runs the screen flow as a state machine. Each button handler pushes a STATE onto m_stack, asks
 * UIManager to animate the canvas to it, and subscribes a callback to startHandler that applies
 * the state's side effects and then unsubscribes itself. Back and ShopGamePlay pop to the previous
 * state. Static flags such as isStart, GameIntroCheck and LogoCheck survive the Demo scene
 * reloads, so Awake and OnEnable in the new scene use them to rebuild the in-game or home screen.
 * The class also handles double-Escape quitting, the continue countdown and the intro fade-in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public delegate void StateHandler();

public class GameManager : MonoBehaviour
{
    public enum STATE
    {
        INTRO,
        HOME,
        INGAME,
        GAMEOVER,
        SHOP,
        SETTING,
        PAUSE,
        COUTINUE
    }
    /// <summary>
    /// Starts with an empty method so the delegate is never null when invoked, even with no other
    /// subscribers.
    /// </summary>
    public static StateHandler startHandler = delegate ()
    {
        return;
    };
    private static GameManager instance;
    public static STATE m_state = STATE.HOME;
    public static bool isStart = false;
    public static bool isPlaying = false;
    public static bool GameIntroCheck = false;
    public static bool LogoCheck = false;
    public BallController m_player;
    public MoPubAdvertising MoPub_AD;
    [Header("UI Panel")]
    public GameObject[] gameItems;
    public GameObject[] gameWall;
    public GameObject panel;                            //넘어가는 장면
    public GameObject menuPanel;                        //메뉴판
    public GameObject gameOverPanel;                    //그게임 오버판
    public GameObject continuePanel;                    //이어하는 판
    public GameObject shopPanel;                        //상점판
    public GameObject pausePanel;                       //정지 판
    public GameObject settingsPanel;                    //설정판
    public GameObject gameIntroPanel;                   //인트로판
    [Header("CountDwon")]
    public Text CountDownText;
    public GameObject ContinueClose;
    public Image CountDownImage;
    private bool QuitCheck;
    public bool PlayUIStartCheck;


    /// <summary>
    /// Stack of STATE values with the newest on top. StatePop needs at least two entries, because
    /// it pops one and then peeks at the next.
    /// </summary>
    public Stack m_stack = new Stack();
    /// <summary>
    /// Awake fills this with one panel for each of the eight states, with INGAME using the last
    /// gameItems entry. StateToPanel shows only the entry for the given state.
    /// </summary>
    public Dictionary<STATE, GameObject> UIPanel = new Dictionary<STATE, GameObject>();
    public static GameManager GetInstance()
    {
        // Lazily finds the scene's GameManager, logging an error and returning null if there is
        // none.
        if (!instance)
        {
            instance = FindObjectOfType<GameManager>();

            if (!instance)
            {
                Debug.LogError("현재 씬에 싱글톤 매니저가 없습니다.");
            }
        }
        return instance;
    }
    void Awake()
    {
        PlayUIStartCheck = false;
        // Stored in PlayerPrefs as 0 or 1; a missing key means the intro has not been finished.
        GameIntroCheck = Convert.ToBoolean(PlayerPrefs.GetInt("GameIntroCheck", 0));
        //딕셔너리 데이터에 값 넣기
        UIPanel.Add(STATE.INTRO, gameIntroPanel);
        UIPanel.Add(STATE.HOME, menuPanel);
        UIPanel.Add(STATE.INGAME, gameItems[gameItems.Length - 1]);
        UIPanel.Add(STATE.GAMEOVER, gameOverPanel);
        UIPanel.Add(STATE.COUTINUE, continuePanel);
        UIPanel.Add(STATE.PAUSE, pausePanel);
        UIPanel.Add(STATE.SETTING, settingsPanel);
        UIPanel.Add(STATE.SHOP, shopPanel);
        // LogoCheck is static and Init sets it. Once Init has run, every later Awake of this
        // component, such as after a Demo reload, calls Init itself.
        if (LogoCheck == true)
        {
            Init();
        }
        if (m_player == null)
        {
            m_player = GameObject.FindWithTag("Ball").GetComponent<BallController>();
        }
    }

    void OnEnable()
    {
        // After a restart reload, isStart is still true, so the new scene goes straight into play.
        // Awake's Init has already pushed INGAME, and RePlay shows that panel.
        if (isStart)
        {
            RePlay();
        }
    }

    // Update is called once per frame         
    void Update()
    {
        // The first Escape opens a one-second window; a second Escape inside that window quits.
        if (Input.GetKeyDown(KeyCode.Escape) && QuitCheck == false)
        {
            QuitCheck = true;
            StartCoroutine(QuitCheckDelay());
        }
        else if (Input.GetKeyDown(KeyCode.Escape) && QuitCheck == true)
        {
            Application.Quit();
        }
    }
    IEnumerator QuitCheckDelay()
    {
        yield return new WaitForSeconds(1f);
        QuitCheck = false;
    }
    public void Init()
    {
        LogoCheck = true;
        if (isStart == false) //시작전 이면
        {
            m_state = STATE.HOME;
            m_stack.Push(m_state);
            if (GameIntroCheck)
            {
                gameItems[0].SetActive(true);
                gameItems[1].SetActive(true);
            }
            gameWallActive(false);
        }
        else
        {
            m_state = STATE.INGAME;
            m_stack.Push(m_state);
            gameWallActive(true);
            //게임시작하면 인트로 시작안하게
            //인트로 체크가 false면은
        }
        // An unfinished intro pushes INTRO on top, for example a stack of HOME then INTRO, so a
        // pop from there lands on HOME.
        if (!GameIntroCheck)
        {
            m_state = STATE.INTRO;
            m_stack.Push(m_state);
            menuPanel.SetActive(false);
            gameIntroPanel.SetActive(true);
        }
        else
        {
            gameIntroPanel.SetActive(false);
        }
        PlayUIStartCheck = true;
    }
    public void gameWallActive(bool check)
    {
        for (int i = 0; i < gameWall.Length; i++)
        {
            gameWall[i].SetActive(check);
        }
    }
    public void Play() //시작!버튼 눌렀을때
    {
        gameWallActive(true);

        AudioController.Instance.BackgroundSoundCoroutine(AudioController.Instance.audioSource, 2, 1f);
        Time.timeScale = 1;
        // Scales the physics step with timeScale, so at timeScale 1 it is 0.02 seconds.
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        isStart = true;
        StatePush(STATE.INGAME); //스테이트 입력
        if (UIManager.GetInstance().GetTitleAnim().gameObject.activeInHierarchy == true)
        {
            UIManager.GetInstance().GetTitleAnim().SetBool("GameStart", true);//타이틀 애니매이션
        }
        // AnimState runs the next time startHandler is invoked and then removes itself.
        startHandler += AnimState;
    }

    public void IntroPlay() //인트로 게임 시작
    {
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        isStart = true;
        m_state = STATE.INGAME; //스테이트 입력
        m_stack.Push(m_state);
        foreach (GameObject item in gameItems)
        {
            item.SetActive(true);
        }
        // The first child of gameItems[0] starts fully transparent, and IntroBallActive fades it
        // in.
        gameItems[0].transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 0);
        StartCoroutine(IntroBallActive());
    }
    public IEnumerator IntroBallActive()
    {
        float a = 0;
        while (true)
        {
            if (a >= 255.0f)
            {
                break;
            }
            // Alpha rises by 255 per second, so the fade takes about one second. Clamping to 255
            // before the byte cast stops it from wrapping around to a small value.
            a += Time.deltaTime * 255.0f;

            if (a > 255)
            {
                a = 255;
            }
            gameItems[0].transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, (byte)a);
            if (a >= 255.0f)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        yield return null;
    }

    public void RePlay() //OnEnable시 활성화 되었을 때 초기화
    {
        gameWallActive(true);

        AudioController.Instance.BackgroundSoundCoroutine(AudioController.Instance.audioSource, 2, 1f);

        foreach (GameObject item in gameItems)
        {
            item.SetActive(true);
        }
        // Shows the panel for whatever state Init left in m_state.
        StateToPanel(m_state);
    }
    public void GameHome()
    {
        gameWallActive(false);

        AudioController.Instance.BackgroundSoundCoroutine(AudioController.Instance.audioSource, 1, 1f);
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        isStart = false;
        StatePush(STATE.HOME);
        // AnimSceneState reloads the scene after the canvas animation. Because isStart is false,
        // the reloaded scene opens on HOME.
        startHandler += AnimSceneState;
    }

    public void GameOver()
    {
        AudioController.Instance.BackgroundSoundCoroutine(AudioController.Instance.audioSource, 1, 1f);
        AudioController.Instance.StopAudio(); //사운드 멈춤
        MoPub_AD.ShowInterstitials();
        GooglePlayLogin.GetInstance().ReportScore(ScoreManager.bestscoreValue);
        StatePush(STATE.GAMEOVER);
        startHandler += AnimState;
    }

    public void Restart() //잠시메인화면으로 (OnEnable실행은 안됨)
    {
        gameWallActive(true);
        MoPub_AD.CreateInterstitials();
        MoPub_AD.CreateRewardedVideos();
        AudioController.Instance.BackgroundSoundCoroutine(AudioController.Instance.audioSource, 2, 1f);
        // isStart stays true across the Demo reload that AnimSceneState starts, so the new scene's
        // Awake pushes INGAME.
        isStart = true;
        StatePush(STATE.INGAME);
        startHandler += AnimSceneState;
    }

    public void Setting()
    {
        AudioController.Instance.BackgroundSoundCoroutine(AudioController.Instance.audioSource, 2, 1f);
        StatePush(STATE.SETTING);
        startHandler += AnimState;
    }

    public void Pause() //일시정지
    {
        AudioController.Instance.BackgroundSoundCoroutine(AudioController.Instance.audioSource, 2, 1f);
        // Freezing time also sets fixedDeltaTime to 0. StateToPanel restores timeScale 1 for every
        // other state.
        Time.timeScale = 0;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        StatePush(STATE.PAUSE);
        startHandler += AnimState;
    }

    public void Continue()
    {
        AudioController.Instance.BackgroundSoundCoroutine(AudioController.Instance.audioSource, 1, 1f);
        StatePush(STATE.COUTINUE);
        startHandler += AnimState;
    }
    public void ContinueReStart()
    {
        // Stops the running ContinueCountDown so it cannot call GameOver after the player accepts.
        StopAllCoroutines();
        ContinueClose.SetActive(false);
        MoPub_AD.ContinueShowRewardedVideo();
        AudioController.Instance.BackgroundSoundCoroutine(AudioController.Instance.audioSource, 2, 1f);
        // The player's SetContinue is added to startHandler alongside AnimContinueState.
        startHandler += m_player.SetContinue;
        isStart = true;
        StatePush(STATE.INGAME);
        startHandler += AnimContinueState;
    }

    public void Shop()
    {
        AudioController.Instance.BackgroundSoundCoroutine(AudioController.Instance.audioSource, 2, 1f);
        MoPub_AD.CreateInterstitials();
        MoPub_AD.CreateRewardedVideos();
        StatePush(STATE.SHOP);
        startHandler += AnimState;
    }
    public void ShopGamePlay()
    {
        AudioController.Instance.BackgroundSoundCoroutine(AudioController.Instance.audioSource, 2, 1f);
        STATE before = StatePop();
        AudioController.Instance.PlayAudio(AudioController.Instance.PlutoSelect);
        // Only HOME and GAMEOVER lead back into a game; from any other state only the pop happens.
        if (before == STATE.HOME) //만약 홈에서 들어왔다면 시작
            Play();
        if (before == STATE.GAMEOVER) //만약 게임 오버에서 들어왔다면 리시작
            Restart();
    }
    IEnumerator ContinueCountDown()
    {
        // The countdown lasts eleven seconds. The close button appears after 3 seconds have passed
        // (count 8), the text shows the whole seconds left, and the fill drains linearly; for
        // example, a count of 5.7 shows 5 with a fill of 5.7/11, about 0.52.
        float count = 11;
        float countmax = count;
        while (true)
        {
            count -= Time.deltaTime;
            if (count <= 8)
            {
                ContinueClose.SetActive(true);
            }
            if (count < 0)
            {
                break;
            }
            CountDownText.text = UIManager.GetThousandCommaText((int)count);
            CountDownImage.fillAmount = count / countmax;
            yield return new WaitForEndOfFrame();
        }
        ContinueClose.SetActive(false);
        // If time runs out with no answer, the game goes to game over.
        GameOver();
    }
    //애니매이션이 끝났을때 한번 실행
    void AnimState() //스테이트를 인식하고 스테이트 패널로 전환
    {
        //delegate 이벤트 제거
        startHandler -= AnimState;
        //상태 변환시 스크립트 실행
        switch (m_state)
        {
            case STATE.HOME:
                gameItems[0].SetActive(true); //배경활성화
                gameItems[1].SetActive(true); //파티클 시스템 활성화
                break;
            case STATE.INGAME:
                foreach (GameObject item in gameItems)
                {
                    item.SetActive(true);
                }
                MoPub_AD.CreateInterstitials();
                MoPub_AD.CreateRewardedVideos();
                break;
            case STATE.GAMEOVER:
                //사운드 실행 (최고기록),(실패)
                foreach (GameObject item in gameItems)
                {
                    item.SetActive(false);
                }
                // This also ends any continue countdown still running on this component.
                StopAllCoroutines();
                if (ScoreManager.bestscorecheck == true)
                {
                    AudioController.Instance.PlayAudio(AudioController.Instance.newBest);
                }
                else
                {
                    AudioController.Instance.PlayAudio(AudioController.Instance.gameoverSound);
                }
                break;
            case STATE.COUTINUE:
                StartCoroutine(ContinueCountDown());
                break;
            case STATE.PAUSE:
                break;
            case STATE.SETTING:
                break;
            case STATE.SHOP:
                break;
        }
    }
    void AnimContinueState()
    {
        //delegate 이벤트 제거
        startHandler -= AnimContinueState;
        // isPlaying gates the movement in AstroMove and CameraFollow.
        isPlaying = true;
        StopAllCoroutines();
    }
    void AnimSceneState() //스테이트를 인식하고 스테이트 패널로 전환
    {
        //delegate 이벤트 제거
        startHandler -= AnimSceneState;
        panel.SetActive(true);
        // The transition panel stays up while the scene loads asynchronously.
        SceneManager.LoadSceneAsync("Demo"); // 씬 이름 로드하기
    }
    public void Back()
    {
        AudioController.Instance.PlayAudio(AudioController.Instance.CancelSound);
        // StatePop returns the new top state, and its number drives the canvas animation.
        UIManager.GetInstance().UICanvasAnimation((int)StatePop());
    }
    public void AnimStateToPanel()
    {
        StateToPanel(m_state); //스테이트 패널로 바꾼다
    }
    private void StatePush(STATE state) //스테이트 원하는 곳으로 변환, 스택 푸쉬
    {
        m_state = state;
        m_stack.Push(m_state);
        UIManager.GetInstance().UICanvasAnimation((int)m_state);
    }
    private STATE StatePop()// 스테이트 (스택 팝) 이전 정보로 값으로 받아온다
    {
        // Discards the current state and returns the one below without removing it; for example, a
        // stack of HOME, SHOP becomes HOME and HOME is returned.
        m_stack.Pop();
        m_state = (STATE)m_stack.Peek();
        if (m_state == STATE.HOME)
        {
            foreach (GameObject item in gameItems)
            {
                item.SetActive(true);
            }
        }
        AudioController.Instance.BackgroundSoundCoroutine(AudioController.Instance.audioSource, 1, 1f);

        return m_state;
    }

    private void StateToPanel(STATE state)
    {
        foreach (KeyValuePair<STATE, GameObject> item in UIPanel)
        {
            if (item.Key == state) //모든 패널을 실행한다
            {
                item.Value.SetActive(true);//파라미터 스테이트에 해당하는 패널을 켠다
            }
            else
            {
                item.Value.SetActive(false);
            }
        }
        //스테이트가 일시정지면 정지 이지만 그 외에는 타임스케일 1
        if (state != STATE.PAUSE)
        {
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
        }
    }
    public void ButtonSound()
    {
        AudioController.Instance.PlayAudio(AudioController.Instance.buttonSound);
    }

    public void Skip()
    {
        GameIntroCheck = true;
        // Saves the intro as done, then reloads so that Awake and Init take the post-intro path.
        PlayerPrefs.SetInt("GameIntroCheck", 1);
        SceneManager.LoadSceneAsync("Demo"); // 씬 이름 로드하기
    }
    public void Leaderboad()
    {
        GooglePlayLogin.GetInstance().ShowLeaderboardUI();
    }

    public void InAppBuyNonConsumable()
    {
        InAppPurchaser.GetInstance().BuyNonConsumable();
    }
}
