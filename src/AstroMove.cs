/*
 * Pushes the object left once through its Rigidbody2D and, while the game is playing, spins it
 * each frame in a direction chosen at random. Init is the ObjectMove hook that sets up both.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class AstroMove : ObjectMove
{
    // Use this for initialization
    private int spinDirection;
    public float mSpeed = 50f;
    public float mRotateSpeed = 30f;
    void Start()
    {
        Init();
    }

    public override void Init()
    {
        // Integer Random.Range excludes its maximum, so this is 0 or 1, picking one of the two
        // spin directions.
        spinDirection = Random.Range(0, 2);
        GetComponent<Rigidbody2D>().AddForce(Vector2.left * mSpeed);//행성 이동

    }
    // Update is called once per frame            
    void Update()
    {
        if (GameManager.isPlaying)
        {
            if (spinDirection == 0)
            {
                transform.Rotate(Vector3.forward * Time.deltaTime * mRotateSpeed);
            }
            else
            {
                transform.Rotate(-Vector3.forward * Time.deltaTime * mRotateSpeed);
            }
        }
    }
}
