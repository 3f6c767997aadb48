/*
 * Builds a fixed pool of hoop objects, places the first two, and hands out inactive ones on
 * request. Each level, ObstaclePlay rolls a hoop skill and appends the matching coroutine method
 * to the static ObstacleStart delegate, whose first entry is EmptyObstacle. CoroutineObstacleStart
 * then drains that chain onto one hoop. Each started skill removes itself from the delegate, so a
 * queued skill applies to a single hoop. m_skilltype is static and is set back to EMPTY after
 * every ObstacleSkillSet call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public delegate IEnumerator Obstacle(GameObject obj);

/// <summary>
/// Builds the pool of hoops and decides which hoop behaviour each new level adds. It is reached
/// through the static Instance set in Awake.
/// </summary>
public class BasketPoolManager : MonoBehaviour
{
    public static Obstacle ObstacleStart;
    public static BasketPoolManager Instance { get; private set; }//싱글톤

    [SerializeField] private int StageLevel;

    [Header("장애물 패시브 레벨")]
    public SkillPassive m_skillpassive; //장애물 패시브 레벨

    [Header("장애물 오브젝트 풀")]
    public List<GameObject> pooledObjects; //오브젝트 풀에 들어가는 오브젝트
    public GameObject objectToPool; //오브잭트 풀에 넣는 오브젝트
    public int amountToPool;        //오브젝트 풀에 넣는 갯수


    public enum SKILLTYPE
    {
        EMPTY,      //빈
        BLINK,      //깜빡임
        UPDOWNMOVE, //위아래운동
        SCALING,    //스케일업
        LENGTH,      //길이
        MOVEMETEOR,
        STOPMETEOR,
    }
    public static SKILLTYPE m_skilltype { get; set; } //현재 장애물 타입

    [System.Serializable]
    public class SkillPercentage
    {
        public SKILLTYPE type;
        public int percentage;
        [HideInInspector]
        public int value;
    }
    /// <summary>
    /// Only entries 0 to 3 are read by RandSkillType. Start overwrites each entry's type with its
    /// index, so index 0 is EMPTY, 1 BLINK, 2 UPDOWNMOVE and 3 SCALING, whatever the Inspector
    /// says.
    /// </summary>
    [Header("장애물스킬")]
    [SerializeField]
    SkillPercentage[] m_skillpercentage = new SkillPercentage[4];

    #region SkillPassive
    [System.Serializable]
    public class SkillPassive
    {
        public int StopMeteorStartLevel; //시작레벨
        public int StopMeteorPlusLevel; //더하는 레벨

        public void StopMeteorLevel() //레벨적용~~
        {
            // Each time the stop-meteor level is reached, this moves the next trigger further
            // away; for example, a start of 10 with a plus of 15 gives triggers at 10, 25 and 40.
            StopMeteorStartLevel += StopMeteorPlusLevel;
        }
    }
    #endregion
    void Awake()
    {
        Instance = this; //싱글톤 인스턴스에 자기자신을 넣는다
    }

    void Start()
    {
        m_skilltype = SKILLTYPE.EMPTY;

        for (int a = 0; a < m_skillpercentage.Length; a++)
        {
            m_skillpercentage[a].type = (SKILLTYPE)a;
        }
        // Replaces any chain left in the static delegate with one holding only EmptyObstacle,
        // which no code removes.
        ObstacleStart = new Obstacle(EmptyObstacle);


        // Initialize the list             
        pooledObjects = new List<GameObject>();
        // Initialize game objects             
        for (int i = 0; i < amountToPool; i++)
        {
            // Setup the objects                   
            var obj = Instantiate(objectToPool);
            obj.name = "Ring" + i;
            if (i == 0)
            {
                if(GameManager.GameIntroCheck == true)
                {
                    obj.SetActive(true);
                    obj.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().color = new Color32(255, 237, 161, 255);
                    obj.transform.GetChild(0).GetChild(1).GetComponent<SpriteRenderer>().color = new Color32(255, 237, 161, 255);
                }
                else
                {
                    // Path taken before the intro is finished: the starting ring is mirrored
                    // across x, raised by one and hidden. The ball is mirrored to match and its
                    // basket counter starts at 1.
                    obj.SetActive(true);
                    obj.transform.position = new Vector2(-obj.transform.position.x, obj.transform.position.y + 1);
                    //링 안보임
                    obj.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                    obj.transform.GetChild(0).GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                    //색상 투명화 셋팅
                    obj.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().color = new Color32(255, 237, 161, 0);
                    obj.transform.GetChild(0).GetChild(1).GetComponent<SpriteRenderer>().color = new Color32(255, 237, 161, 0);
                    //1번링 생성후 볼워치
                    Transform ball = GameObject.FindWithTag("Ball").transform;
                    BallController _ball = ball.GetComponent<BallController>();
                    _ball.basketCounter = 1;
                    ball.position = new Vector2(-ball.position.x, ball.position.y);
                }
            }
            else
            {
                obj.SetActive(false);
            }

            // Add them to the list                   
            pooledObjects.Add(obj);
        }
        // GetPooledObject returns Ring1 here, the first inactive entry, because only Ring0 is
        // active. Ring1 becomes the second hoop, and Ring0 is set as the ball's destroyColl.
        if (GameManager.GameIntroCheck == true)
        {
            // Get a pooled object             
            GameObject pooledObject = GetPooledObject();
            pooledObject.transform.position = new Vector2(2.5f, pooledObjects[0].transform.position.y + 4);

            pooledObject.SetActive(true);
            BallController.destroyColl = pooledObjects[0];
        }
        else
        {
            // Get a pooled object             
            GameObject pooledObject = GetPooledObject();
            Transform obj = pooledObject.transform.GetChild(0);
            // In the intro layout the second ring is fully transparent and sits on the left, six
            // units above the first, instead of on the right and four above.
            obj.GetChild(0).GetComponent<SpriteRenderer>().color = new Color32(255, 26, 130, 0);
            obj.GetChild(1).GetComponent<SpriteRenderer>().color = new Color32(255, 26, 130, 0);
            pooledObject.transform.position = new Vector2(-2.5f, pooledObjects[0].transform.position.y + 6f);

            pooledObject.SetActive(true);
            BallController.destroyColl = pooledObjects[0];
        }
    }
    public void IntroRingActive()
    {
        pooledObjects[1].GetComponentInChildren<Animator>().SetBool("Tutorial", true);
    }
    /// <summary>         
    ///  Returns an object from the pooled objects.          
    /// </summary>         
    /// <returns>The pooled object .</returns>         
    public GameObject GetPooledObject()
    {
        // Loop through the objects             
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            // Look for an inactive object                 
            if (!pooledObjects[i].activeInHierarchy)
            {
                // Return the object                     
                return pooledObjects[i];
            }
        }
        // Returns null when every pooled ring is active; the pool never grows, so callers must
        // handle this.
        return null;
    }

    void ObstacleSkillSet()
    {
        switch (m_skilltype)
        {
            case SKILLTYPE.BLINK:
                ObstacleStart += Blink;
                break;
            case SKILLTYPE.STOPMETEOR:
                ObstacleStart += StopMeteor;
                break;
            case SKILLTYPE.UPDOWNMOVE:
                ObstacleStart += UpDownMove;
                break;
            case SKILLTYPE.MOVEMETEOR:
                ObstacleStart += MoveMeteor;
                break;
            case SKILLTYPE.SCALING:
                ObstacleStart += Scaling;
                break;
        }
        m_skilltype = SKILLTYPE.EMPTY;
    }
    IEnumerator EmptyObstacle(GameObject obj)
    {
        Debug.Log("장애물 능력이 없다.");
        yield return null;
    }
    IEnumerator Blink(GameObject obj)
    {
        obj.transform.GetChild(0).GetComponent<Animator>().SetInteger("BasketSkill", 1);
        // Each skill removes itself from ObstacleStart before its first yield.
        // CoroutineObstacleStart depends on this to move on to the next queued skill.
        ObstacleStart -= Blink;
        yield return null;
    }
    IEnumerator Scaling(GameObject obj)
    {
        obj.transform.GetChild(0).GetComponent<Animator>().SetInteger("BasketSkill", 2);
        ObstacleStart -= Scaling;
        yield return null;
    }
    IEnumerator UpDownMove(GameObject obj)
    {
        ObstacleStart -= UpDownMove;
        Animator RingBody = obj.transform.GetChild(0).GetComponent<Animator>();
        // Runs until UpDownMoveRing is cleared on the ring's animator. The ring bounces between 4
        // and 8 units above the ball's position, read once here, at a random speed from 1 to 5.1
        // units per second.
        RingBody.SetBool("UpDownMoveRing", true);

        Vector2 PlayerPos = GameObject.Find("Basketball").transform.position;
        //전환시키는 bool값
        bool UpDownCheck = Convert.ToBoolean(UnityEngine.Random.Range(0, 2));
        //0이면 상찍 1이면 하
        float speed = UnityEngine.Random.Range(1f, 5 + 0.1f);
        while (RingBody.GetBool("UpDownMoveRing"))
        {
            if (UpDownCheck)
            {
                obj.transform.Translate(Vector2.up * Time.deltaTime * speed);
                if (obj.transform.position.y >= PlayerPos.y + 8)
                {
                    UpDownCheck = !UpDownCheck;
                }
            }
            else
            {
                obj.transform.Translate(Vector2.down * Time.deltaTime * speed);
                if (obj.transform.position.y <= PlayerPos.y + 4)
                {
                    UpDownCheck = !UpDownCheck;
                }
            }
            yield return new WaitForEndOfFrame();
        }
        yield return null;
    }
    IEnumerator MoveMeteor(GameObject obj)
    {
        ObstacleStart -= MoveMeteor;
        GameObject Meteor = Instantiate(gameObject);
        Vector2 PlayerPos = GameObject.Find("Basketball").transform.position;
        yield return null;
    }
    IEnumerator StopMeteor(GameObject obj)
    {
        obj.transform.GetChild(2).gameObject.SetActive(true);
        ObstacleStart -= StopMeteor;
        yield return null;
    }
    SKILLTYPE RandSkillType(int value) // 계산된 레벨과 운을 계산해서 타입을 반환
    {
        // The band widens the candidate range: value 1 allows only index 0 (EMPTY), 2 adds BLINK,
        // 3 adds UPDOWNMOVE, and 4 or more caps at SCALING. A value of 0 or less leaves the loop
        // empty and returns EMPTY.
        int lv = value <= 4 ? value - 1 : 3;//레벨 값에 따른 스킬의 범위확장  
        SKILLTYPE type = SKILLTYPE.EMPTY; //타입
        int a = 99999;

        for (int i = 0; i <= lv; i++)
        {
            // Each candidate rolls 0 to its percentage inclusive, and the lowest roll wins, with
            // earlier entries winning ties. A larger percentage therefore makes a type less
            // likely; for example, EMPTY at 100 against BLINK at 20 usually picks BLINK.
            m_skillpercentage[i].value = UnityEngine.Random.Range(0, m_skillpercentage[i].percentage + 1);

            if (a > m_skillpercentage[i].value)
            {
                a = m_skillpercentage[i].value;
                type = m_skillpercentage[i].type;
            }
        }
        return type;
    }
    public void ObstaclePlay(int level)
    {
        // Integer division groups levels into bands. With StageLevel 5, levels 4 to 8 give band 1
        // and levels 9 to 13 give band 2.
        m_skilltype = RandSkillType((level + 1) / StageLevel);
        ObstacleSkillSet();
        if (level == m_skillpassive.StopMeteorStartLevel)
        {
            m_skilltype = SKILLTYPE.STOPMETEOR;
            m_skillpassive.StopMeteorLevel();
        }
        ObstacleSkillSet();
    }
    public void CoroutineObstacleStart(GameObject obj)
    {
        // For a multicast delegate, Method is its last entry, and invoking it returns only the
        // last iterator. So each pass starts just the newest queued skill, which StartCoroutine
        // runs to its first yield, where the skill removes itself. This repeats until only
        // EmptyObstacle is left.
        while (ObstacleStart.Method.Name != "EmptyObstacle")
        {
            StartCoroutine(ObstacleStart(obj));
        }
    }
}
