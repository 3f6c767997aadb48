/*
 * After waiting starttime seconds, pulses the object's scale forever between about half size and
 * full size, at a rate set by scaletime.
 */
using UnityEngine;
using System.Collections;

public class BestResult_Effect : MonoBehaviour
{
    public float starttime;
    public float scaletime;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(EffectScale());
    }


    // Update is called once per frame
    void Update()
    {
    }
    IEnumerator EffectScale()
    {
        yield return new WaitForSeconds(starttime);
        bool shrinking = true;
        while (true)
        {
            yield return new WaitForEndOfFrame();
            // Slerp only approaches its target and never reaches it exactly, so the direction
            // flips at 0.6 and 0.9 rather than at 0.5 and 1.
            if (shrinking)
            {
                transform.localScale = Vector3.Slerp(transform.localScale, Vector3.one * 0.5f, Time.deltaTime * scaletime);
                if (transform.localScale.x <= 0.6f)
                {
                    shrinking = false;
                }
            }
            else
            {
                transform.localScale = Vector3.Slerp(transform.localScale, Vector3.one, Time.deltaTime * scaletime);
                if (transform.localScale.x >= 0.9f)
                {
                    shrinking = true;
                }
            }
        }
    }
}
