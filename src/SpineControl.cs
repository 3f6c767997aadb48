using UnityEngine;

/// <summary>
/// The title in the menu. Its Animator takes "GameStart" when play begins.
/// </summary>
public class SpineControl : MonoBehaviour
{
    public Animator GetAnimator()
    {
        return GetComponent<Animator>();
    }
}
