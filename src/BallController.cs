using UnityEngine;

/// <summary>
/// The ball that the player shoots from hoop to hoop. A drag launches it opposite to the drag; it
/// comes to rest in the target hoop when it falls through it, and is lost when it falls
/// loseMargin below its own hoop.
/// </summary>
public class BallController : MonoBehaviour
{
    public int basketCounter;                   //지나온 링 수
    public static GameObject destroyColl;       //공이 있는 링, 다음 링에 닿으면 풀로 돌아간다
    public float shootPower = 0.03f;            //드래그 1픽셀당 속도
    public float loseMargin = 3f;               //링 아래로 이만큼 떨어지면 실패
    private Rigidbody2D rb;
    private bool isRest = true;
    private bool isFly;
    private bool isDrag;
    private bool continued;
    private Vector3 dragStart;
    private float lastY;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        if (!destroyColl)
        {
            return;
        }
        if (isRest)
        {
            Rest();
            if (!GameManager.isStart || GameManager.m_state != GameManager.STATE.INGAME)
            {
                return;
            }
            if (Input.GetMouseButtonDown(0))
            {
                dragStart = Input.mousePosition;
                isDrag = true;
            }
            else if (Input.GetMouseButtonUp(0) && isDrag)
            {
                Shoot((Vector2)(dragStart - Input.mousePosition) * shootPower);
            }
        }
        else if (isFly)
        {
            Fly();
        }
    }

    void Shoot(Vector2 velocity)
    {
        isDrag = false;
        isRest = false;
        isFly = true;
        rb.isKinematic = false;
        rb.velocity = velocity;
        lastY = transform.position.y;
        GameManager.isPlaying = true;
    }

    void Fly()
    {
        GameObject target = Target();
        Vector3 pos = transform.position;
        if (target && rb.velocity.y < 0 && lastY >= target.transform.position.y && pos.y <= target.transform.position.y
            && Mathf.Abs(pos.x - target.transform.position.x) <= target.transform.localScale.x * 0.5f)
        {
            Goal(target);
        }
        else if (pos.y < destroyColl.transform.position.y - loseMargin)
        {
            Lose();
        }
        lastY = pos.y;
    }

    // The other active hoop is the one to reach.
    public GameObject Target()
    {
        foreach (GameObject ring in BasketPoolManager.Instance.pooledObjects)
        {
            if (ring.activeInHierarchy && ring != destroyColl)
            {
                return ring;
            }
        }
        return null;
    }

    void Goal(GameObject target)
    {
        basketCounter++;
        ScoreManager.scoreValue++;
        destroyColl.SetActive(false);
        destroyColl = target;
        // The next hoop goes on the other side, 4 to 6 higher.
        GameObject next = BasketPoolManager.Instance.GetPooledObject();
        next.transform.position = new Vector2(-target.transform.position.x, target.transform.position.y + Random.Range(4f, 6f));
        next.SetActive(true);
        BasketPoolManager.Instance.ObstaclePlay(basketCounter);
        BasketPoolManager.Instance.CoroutineObstacleStart(next);
        isFly = false;
        isRest = true;
        Rest();
    }

    // The first loss of a run offers to continue; a loss after continuing ends the game.
    void Lose()
    {
        isFly = false;
        rb.isKinematic = true;
        rb.velocity = Vector2.zero;
        GameManager.isPlaying = false;
        if (!continued)
        {
            continued = true;
            GameManager.GetInstance().Continue();
        }
        else
        {
            GameManager.GetInstance().GameOver();
        }
    }

    void Rest()
    {
        rb.isKinematic = true;
        rb.velocity = Vector2.zero;
        transform.position = destroyColl.transform.position;
    }

    public void SetContinue()
    {
        GameManager.startHandler -= SetContinue;
        isRest = true;
        Rest();
    }
}
