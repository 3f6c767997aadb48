/*
 * Holds UI-wide state: the chosen language and its notice sprites, the button list used to block
 * input during canvas transitions, the sound toggles and the opening logo fade. Awake picks the
 * language and builds Notice_Image as one sprite list per LANGUAGE value. Start gathers the
 * scene's buttons and then either fades the logo or hides it. When the fade finishes, it also sets
 * up audio, GameManager and the ads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour{
    private static UIManager instance = null;
    public enum LANGUAGE {EG,CN,DE,ES,JP,KR}
    public static LANGUAGE _language;

    public Sprite[] Notice_Image_eg;
    public Sprite[] Notice_Image_cn;
    public Sprite[] Notice_Image_de;
    public Sprite[] Notice_Image_es;
    public Sprite[] Notice_Image_jp;
    public Sprite[] Notice_Image_kr;

    /// <summary>
    /// Indexed by (int)LANGUAGE, so the lists must be added in enum order, EG first; Awake adds six
    /// lists, one per value.
    /// </summary>
    public List<List<Sprite>> Notice_Image = new List<List<Sprite>>();

    [SerializeField]
    Button[] UIButton;
    public Canvas UICanvas;
    [SerializeField]
    private UICanvasAnimationControler UICanvasAnim;

    [SerializeField]
    private SpineControl TitleAnim;

    public Animator GameIntro;
    public Sprite[] ComboSprite;

    public RectTransform GamePointImageTr;

    public GameObject[] soundMove;

    public GameObject ShopbuyParticle;
    public GameObject ShopBack;

    public GameObject[] Remove_Ads;

    public GameObject Logo;
    public bool RemoveAds;

    public static bool AnimEventCheck;

    public static UIManager GetInstance(){
        if (!instance)
        {
            instance = FindObjectOfType<UIManager>();

            if (instance == null)
                Debug.LogError("현재 씬에 싱글톤 매니저가 없습니다.");
        }
        return instance;
    }

    private void Awake()
    {
        AnimEventCheck = false;
        // LanguageChange overwrites the saved Language key from the system language on every call,
        // so _language always follows the device setting.
        _language = LanguageChange();
        for (int i = 0; i < 6; i++) {
            Notice_Image.Add(new List<Sprite>());
        }
        Notice_Image[(int)LANGUAGE.EG].AddRange(Notice_Image_eg);
        Notice_Image[(int)LANGUAGE.CN].AddRange(Notice_Image_cn);
        Notice_Image[(int)LANGUAGE.DE].AddRange(Notice_Image_de);
        Notice_Image[(int)LANGUAGE.ES].AddRange(Notice_Image_es);
        Notice_Image[(int)LANGUAGE.JP].AddRange(Notice_Image_jp);
        Notice_Image[(int)LANGUAGE.KR].AddRange(Notice_Image_kr);

        RemoveAds = System.Convert.ToBoolean(PlayerPrefs.GetInt("RemoveAds", 0));
    }

    void Start(){
        // Replaces the serialized array. FindObjectsOfType returns only active objects, so buttons
        // that are hidden now are not in the list.
        UIButton = FindObjectsOfType<Button>();
        if (!GameManager.LogoCheck) StartCoroutine(Fade_In_Out(Logo, 0, 1, 1f));
        else Logo.SetActive(false);
    }

    /// <summary>
    /// The #,### pattern prints nothing for 0, so values below 1, negatives included, return "0".
    /// For example, 1234567 gives 1,234,567 in a culture that groups digits with commas.
    /// </summary>
    public static string GetThousandCommaText(int data){
        if (data >= 1)
        {
            return string.Format("{0:#,###}", data);
        }
        return "0";
    }

    public void UICanvasAnimation(int state) {
        // The coroutine is started on this component, so it keeps running even when the canvas
        // controller stops its own coroutines.
        StartCoroutine(UICanvasAnim.UICanvasAnimationCoroutine(state));
    }

    public UICanvasAnimationControler GetUICanvas() {
        return UICanvasAnim;
    }

    public void AllButtonActive() {
        for (int i = 0; i < UIButton.Length; i++) {
            UIButton[i].enabled = true;
        }
        // Re-scans after enabling, so the next AllButtonNotActive also covers buttons shown since
        // the last scan.
        UIButton = FindObjectsOfType<Button>();
    }

    public void AllButtonNotActive() {
        for (int i = 0; i < UIButton.Length; i++) {
            UIButton[i].enabled = false;
        }
    }

    public Animator GetTitleAnim() {
        return TitleAnim.GetAnimator();
    }

    public LANGUAGE LanguageChange() {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Korean:  PlayerPrefs.SetInt("Language", (int)LANGUAGE.KR);  break;
            case SystemLanguage.Japanese: PlayerPrefs.SetInt("Language", (int)LANGUAGE.JP); break;
            // ChineseTraditional and every language not listed here fall through to EG.
            case SystemLanguage.Chinese: PlayerPrefs.SetInt("Language", (int)LANGUAGE.CN); break;
            case SystemLanguage.ChineseSimplified: PlayerPrefs.SetInt("Language", (int)LANGUAGE.CN); break;
            case SystemLanguage.German: PlayerPrefs.SetInt("Language", (int)LANGUAGE.DE); break;
            case SystemLanguage.Spanish: PlayerPrefs.SetInt("Language", (int)LANGUAGE.ES); break;
            default: PlayerPrefs.SetInt("Language", (int)LANGUAGE.EG); break;
        }    
        return (LANGUAGE)PlayerPrefs.GetInt("Language", (int)LANGUAGE.EG);
    }

    public Sprite GetLanguageImage(int index) {
        // Throws if index is outside the chosen language's sprite list.
        return Notice_Image[(int)_language][index];
    }


    public void efxSoundOnOff(bool OnOff) {
        AudioController.Instance.soundaudioSource.enabled = OnOff;
        // Entries 0 and 1 are the effect toggles and entries 2 and 3 the music toggles, so
        // soundMove needs four items.
        soundMove[0].GetComponent<SettingMove>().SoundMove(OnOff);
        soundMove[1].GetComponent<SettingMove>().SoundMove(OnOff);
        PlayerPrefs.SetInt("efxSound", System.Convert.ToInt32(OnOff));
        PlayerPrefs.Save();
        
    }

    public void BGMSoundOnOff(bool OnOff) {
        AudioController.Instance.audioSource.enabled = OnOff;
        // Play restarts the music once the source is enabled again; the setting is saved as 1 or
        // 0.
        if(OnOff) AudioController.Instance.audioSource.Play();
        soundMove[2].GetComponent<SettingMove>().SoundMove(OnOff);
        soundMove[3].GetComponent<SettingMove>().SoundMove(OnOff);
        PlayerPrefs.SetInt("BGMSound", System.Convert.ToInt32(OnOff));
        PlayerPrefs.Save();
    }

    public IEnumerator Fade_In_Out(GameObject img, float start, float end, float animtime) {
        CanvasGroup CG = img.GetComponentInChildren<CanvasGroup>();
        float a = CG.alpha;
        float time = 0;
        while (true){
            // With animtime 1, time grows by deltaTime each frame, so the fade takes about one
            // second. The loops stop only when alpha reaches 1 and then 0, as with Start's call
            // from 0 to 1.
            time += Time.deltaTime / animtime;
            a = Mathf.Lerp(start, end, time);
            CG.alpha = a;
            if (a >= 1) { time = 0; break; }
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(1f);
        while (true){
            time += Time.deltaTime / animtime;
            a = Mathf.Lerp(end, start, time);
            CG.alpha = a;
            if (a <= 0) { time = 0; break; }
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(1f);
        // After the logo is hidden, audio, GameManager and the ad units are set up in this order.
        img.SetActive(false);
        AudioController.Instance.Init();
        GameManager.GetInstance().Init();
        GameManager.GetInstance().MoPub_AD.CreateBanner();
        GameManager.GetInstance().MoPub_AD.CreateRewardedVideos();
        GameManager.GetInstance().MoPub_AD.CreateInterstitials();
    }
}
