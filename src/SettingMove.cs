/*
 * Shows one on/off toggle, whose state is stored under the PlayerPrefs key in PlayerPrefsName, and
 * slides it between two x positions. Start takes the two endpoints from where SoundOn and SoundOff
 * sit in the layout. It then snaps both to the endpoint for the saved state and shows the matching
 * one; SoundMove later animates the same switch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SettingMove : MonoBehaviour
{
    public string PlayerPrefsName;
    public RectTransform SoundOn;
    public RectTransform SoundOff;
    public float posX1;
    public float posX2;

    void Start()
    {
        posX1 = SoundOn.anchoredPosition.x;
        posX2 = SoundOff.anchoredPosition.x;
        // A missing key reads as 1, so the toggle starts on.
        bool isOn = System.Convert.ToBoolean(PlayerPrefs.GetInt(PlayerPrefsName, 1));
        if (isOn) {
            SoundOn.anchoredPosition = new Vector2(posX1, 0);
            SoundOff.anchoredPosition = new Vector2(posX1, 0);
            SoundOn.gameObject.SetActive(true);
            SoundOff.gameObject.SetActive(false);
        }
        else {
            SoundOn.anchoredPosition = new Vector2(posX2, 0);
            SoundOff.anchoredPosition = new Vector2(posX2, 0);
            SoundOn.gameObject.SetActive(false);
            SoundOff.gameObject.SetActive(true);
        }
    }

    void Update()
    {
        
    }

    public void SoundMove(bool onoff) {
        // Unity cannot start a coroutine on an inactive object, so a hidden toggle is left as it
        // is.
        if (!gameObject.activeInHierarchy) return;
        StartCoroutine(SoundOnOffMove(onoff));
    }

    IEnumerator SoundOnOffMove(bool onoff) {
        // Moves at 1500 units per second of unscaled time, so it still runs while the game is
        // paused; going from posX2 = 100 to posX1 = -50 takes 0.1 s. Each slide starts from the
        // far endpoint, not from the current position, and ends by snapping exactly onto the
        // target and swapping which object shows.
        float speed = 1500f;
        float x1 = posX1;
        float x2 = posX2;
        if (onoff)  {
            while(true) {
                // If posX2 is not to the right of posX1, this check is true at once and the toggle
                // snaps without sliding.
                if (x2 <= x1){
                    SoundOn.anchoredPosition = new Vector2(posX1, 0);
                    SoundOff.anchoredPosition = new Vector2(posX1, 0);
                    SoundOn.gameObject.SetActive(true);
                    SoundOff.gameObject.SetActive(false);
                    break;
                }
                x2 -= speed * Time.unscaledDeltaTime;
                SoundOn.anchoredPosition = new Vector2(x2, 0);
                SoundOff.anchoredPosition = new Vector2(x2, 0);
                yield return new WaitForEndOfFrame();
            }
        }
        else {
            while (true){
                if (x1 >= x2)
                {
                    SoundOn.anchoredPosition = new Vector2(posX2, 0);
                    SoundOff.anchoredPosition = new Vector2(posX2, 0);
                    SoundOn.gameObject.SetActive(false);
                    SoundOff.gameObject.SetActive(true);
                    break;
                }
                x1 += speed * Time.unscaledDeltaTime;
                SoundOn.anchoredPosition = new Vector2(x1, 0);
                SoundOff.anchoredPosition = new Vector2(x1, 0);
                yield return new WaitForEndOfFrame();
            }
        }
        yield return null;
    }
}
