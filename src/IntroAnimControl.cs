/*
 * Steps the intro through its animator states and swaps the language image as animation events
 * fire. It starts intro play at step two and, when the intro animation ends, sets the canvas to
 * the in-game state.
 */
using UnityEngine;

public class IntroAnimControl : MonoBehaviour
{
    public Animator animator;
    public UnityEngine.UI.Image Imagetext;
    private int StateCount;

    // Use this for initialization
    void Start()
    {
        StateCount = 0;
        animator = GetComponent<Animator>();
        Imagetext.sprite = UIManager.GetInstance().GetLanguageImage(0);
        Imagetext.SetNativeSize();
    }
    // Update is called once per frame
    void Update()
    {
    }
    public void EventAnimTextChange()
    {
        Imagetext.sprite = UIManager.GetInstance().GetLanguageImage(StateCount);
        Imagetext.SetNativeSize();
    }
    public void IntroState()
    {
        // StateCount stops at 3, so taps after the last step do nothing. Each accepted tap
        // advances the animator's State by one.
        if (StateCount == 3)
            return;
        StateCount++;
        animator.SetInteger("State", StateCount);
        if (StateCount == 2) //인트로 두번쨰 누르면 패러미터 실행
        {
            GameManager.GetInstance().IntroPlay();
        }
        if(StateCount == 3)
        {
            AudioController.Instance.IntroSoundSwapCoroutine(AudioController.Instance.audioSource, AudioController.Instance.introaudioSource, 0, 0, 1f);
        }
    }

    public void EventAnimIntroEnd()
    {
        UIManager.GetInstance().GetUICanvas().GetUICanvasAnim().SetInteger("State", (int)GameManager.STATE.INGAME);
        UIManager.GetInstance().GetUICanvas().GetUICanvasAnim().SetBool("ReStart", true);
        // Saving the flag in PlayerPrefs makes later launches skip the intro, because GameManager
        // reads it in Awake.
        GameManager.GameIntroCheck = true;
        PlayerPrefs.SetInt("GameIntroCheck", 1);
        AudioController.Instance.IntroSoundSwapCoroutine(AudioController.Instance.audioSource, AudioController.Instance.introaudioSource, 3, 0, 0.1f);
        GameManager.GetInstance().gameWallActive(true);
    }
}
