/*
 * Drives the UI canvas Animator and tells UIManager when animation events fire.
 * UICanvasAnimationCoroutine plays the Back transition and waits for the event flag. It then
 * switches the State parameter and waits again before running GameManager's start handler and
 * re-enabling the buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UICanvasAnimationControler : MonoBehaviour{
    Animator UICanvasAnim;

    void Awake() {
        UICanvasAnim = GetComponent<Animator>();
        UICanvasAnim.SetInteger("State", -1);
    }
    
    IEnumerator Start()
    {
        // Yielding a plain value waits only one frame.
        yield return SceneManager.GetActiveScene().isLoaded;
        yield return new WaitUntil(() => GameManager.GetInstance().PlayUIStartCheck);
        SetUICanvasAnimReStart((int)GameManager.m_state, GameManager.isStart);
    }

    void Update(){
        
    }

    public void AnimationEventCheck() {
        // Counts the event only while the state plays forward; AnimationBackEventCheck counts it
        // only during reverse playback, so each event marks one direction.
        if (UICanvasAnim.GetCurrentAnimatorStateInfo(0).speed > 0.0f) UIManager.AnimEventCheck = true;
    }

    public void AnimationBackEventCheck() {
        if (UICanvasAnim.GetCurrentAnimatorStateInfo(0).speed < 0.0f) UIManager.AnimEventCheck = true;
    }

    public Animator GetUICanvasAnim() {
        return UICanvasAnim;
    }

    public void SetUICanvasAnimReStart(int state, bool restart) {
        UICanvasAnim.SetInteger("State", state);
        UICanvasAnim.SetBool("ReStart", restart);
    }

    public IEnumerator UICanvasAnimationCoroutine(int state) {
        UIManager.GetInstance().AllButtonNotActive();
        UIManager.AnimEventCheck = false;
        UICanvasAnim.SetTrigger("Back");
        yield return new WaitUntil(() => UIManager.AnimEventCheck);
        UIManager.AnimEventCheck = false;

        // This branch returns before AllButtonActive, so the buttons stay disabled after the
        // handler runs. UIManager starts this coroutine on itself, so StopAllCoroutines here does
        // not end it; yield break does.
        if (GameManager.startHandler.Method.Name == "AnimSceneState")
        {
            GameManager.startHandler.Invoke();
            StopAllCoroutines();
            yield break;
        }
        UICanvasAnim.SetInteger("State", state);
        GameManager.GetInstance().AnimStateToPanel();
        yield return new WaitUntil(() => UIManager.AnimEventCheck);
        UIManager.AnimEventCheck = false;

        if (GameManager.startHandler != null)
        {
            GameManager.startHandler.Invoke();
        }
        UIManager.GetInstance().AllButtonActive();

        yield return null;
    }
}
