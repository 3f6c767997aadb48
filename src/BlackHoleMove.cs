/*
 * Grows the object from zero scale at half a unit per second and clamps it at one. It rotates
 * every frame whether or not the game is playing.
 */
using UnityEngine;

public class BlackHoleMove : ObjectMove
{

    // Use this for initialization
    public float mRotateSpeed;
    void Start()
    {
        Init();
    }

    public override void Init()
    {
        transform.localScale = Vector2.zero;
    }
    // Update is called once per frame            
    void Update()
    {
        if (transform.localScale.x >= 1)
        {
            transform.localScale = Vector2.one;
        }
        else
        {
            transform.localScale += Vector3.one * Time.deltaTime * 0.5f;
        }
        transform.Rotate(Vector3.forward * Time.deltaTime * mRotateSpeed);
    }
}
