/*
 * Keeps the current score, the saved best score and points in static fields, redraws their texts
 * every frame, and spawns decorative objects as the score passes set values. Start loads the best
 * score and points from PlayerPrefs and starts four coroutines. Each coroutine builds its own
 * small pool of instances, adds them to objList, then loops: it waits for a trigger score, picks a
 * random target within the next ten scores, and activates an instance when the score lands on that
 * target. ScoreUp tears all of this down, rebuilds it and jumps the score forward. Apart from
 * ScoreUp, nothing here raises scoreValue; it is public and static.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour{
    private static ScoreManager instance;

    public GameObject bestscore;
    public GameObject bestscoreName;
    public GameObject scoreName;

    public Image bestscoreResultImage;
    public Text[] scoreText;
    public Text[] pointText;
    public Text bestscoreText;

    /// <summary>
    /// These are static, so every ScoreManager shares them and they outlive scene reloads; Start
    /// and OnEnable set scoreValue back to 0.
    /// </summary>
    public static int scoreValue;
    public static int bestscoreValue;
    public static int pointValue;
    /// <summary>
    /// Set once the current run beats the saved best, and stays true until Start or OnEnable clears
    /// it; BestScoreUpdate switches the result UI on this flag.
    /// </summary>
    public static bool bestscorecheck;

    public Color bestcolor;
    public Color scorecolor;

    public Transform LeftWall;
    public Transform RightWall;

    public bool AstroCheck;
    public GameObject AstroPrefab;

    public bool WhaleCheck;
    public GameObject[] WhalePrefab;

    public bool AuroraCheck;
    public GameObject AuroraPrefab;

    public bool BlackHoleCheck;
    public GameObject BlackHolePrefab;

    /// <summary>
    /// Every pooled instance built by the four spawn coroutines, kept so ScoreUp can destroy them
    /// all before new pools are made.
    /// </summary>
    public List<GameObject> objList = new List<GameObject>();

    /// <summary>
    /// Finds the scene's ScoreManager on the first call and caches it. Unity's bool test on
    /// instance also treats a destroyed object as missing, so in that case a new search runs. If no
    /// ScoreManager exists, it logs an error and returns null.
    /// </summary>
    public static ScoreManager GetInstance(){
        if (!instance)
        {
            instance = FindObjectOfType<ScoreManager>();

            if (instance == null)
                Debug.LogError("현재 씬에 싱글톤 매니저가 없습니다.");
        }
        return instance;
    }

    private void Start()
    {
        // Missing keys read as 0, so a first launch starts with no best score and no points.
        bestscoreValue = PlayerPrefs.GetInt("BestScore", 0);
        pointValue = PlayerPrefs.GetInt("Point", 0);
        scoreValue = 0;
        bestscorecheck = false;
        // All flags are set true before the coroutines start; each coroutine sets its own flag
        // false only between its trigger and its spawn.
        ObjectInit();
        StartCoroutine(ObjectAstroPool());
        StartCoroutine(ObjectWhalePool());
        StartCoroutine(ObjectAuroraPool());
        StartCoroutine(ObjectBlackHolePool());
    }

    private void OnEnable()
    {
        scoreValue = 0;
        bestscorecheck = false;
    }

    private void Update()
    {
        for(int i =0; i < scoreText.Length; i++) scoreText[i].text = UIManager.GetThousandCommaText(scoreValue);
        for (int i = 0; i < pointText.Length; i++) pointText[i].text = UIManager.GetThousandCommaText(pointValue);
        bestscoreText.text = UIManager.GetThousandCommaText(bestscoreValue);
        // BestScore runs before BestScoreUpdate, so the frame that sets a new best already shows
        // the best-score styling.
        BestScore();
        BestScoreUpdate();
    }

    /// <summary>
    /// Writes to PlayerPrefs on every frame where the score passes the best; for example, with a
    /// best of 40, the scores 41, 42 and 43 each save once.
    /// </summary>
    public static void BestScore()
    {
        if (scoreValue > bestscoreValue)
        {
            bestscoreValue = scoreValue;
            bestscorecheck = true;
            PlayerPrefs.SetInt("BestScore", bestscoreValue);
            PlayerPrefs.Save();
        }
    }

    public void BestScoreUpdate()
    {
        if (bestscorecheck) {
            bestscore.SetActive(true);
            bestscoreResultImage.color = bestcolor;
            bestscoreText.color = bestcolor;
            bestscoreName.SetActive(true);
            scoreName.SetActive(false);
        }
        else {
            bestscore.SetActive(false);
            bestscoreResultImage.color = scorecolor;
            bestscoreText.color = scorecolor;
            bestscoreName.SetActive(false);
            scoreName.SetActive(true);
        }
    }

    /// <summary>
    /// Uses two instances in turn, so one can still be moving while the other launches. It triggers
    /// at 11, 21, 31 and so on. Random.Range with ints excludes the upper bound, so from 21 the
    /// target is 21 to 30, and the spawn happens only when scoreValue equals the target exactly.
    /// </summary>
    public IEnumerator ObjectAstroPool() {
        List<GameObject> obj = new List<GameObject>();
        obj.Add(Instantiate(AstroPrefab)); 
        obj.Add(Instantiate(AstroPrefab));
        objList.Add(obj[0]);
        objList.Add(obj[1]);
        obj[0].SetActive(false);
        obj[1].SetActive(false);

        int index = 0;
        while (true)
        {
            yield return new WaitUntil(() => scoreValue > 10 && scoreValue % 10 == 1);
            AstroCheck = false;
            yield return new WaitUntil(() => AstroCheck == false);
            int rand = Random.Range(scoreValue, scoreValue + 10);
            yield return new WaitUntil(() => rand == scoreValue);
            obj[index].GetComponent<ObjectMove>().Init();
            obj[index].SetActive(true);
            // Placed 7 units right of the left wall and 8 to 10 units above it.
            obj[index].transform.position = LeftWall.position + Vector3.up * Random.Range(8.0f, 10.0f) + Vector3.right * 7.0f;
            if (index == 0) index = 1;
            else index = 0;
            AstroCheck = true;
            // Waits for the score to move on, so a spawn on the trigger score does not start the
            // round again.
            yield return new WaitUntil(() => scoreValue != rand);
        }
    }
    
    /// <summary>
    /// Triggers at 21, 41, 61 and so on, and picks one of the two whale instances at random. When
    /// the score reaches the target, the sound plays first and the whale appears 23 seconds of
    /// scaled time later; index 0 enters from the left wall and index 1 from the right.
    /// </summary>
    public IEnumerator ObjectWhalePool() {
        List<GameObject> obj = new List<GameObject>();
        obj.Add(Instantiate(WhalePrefab[0]));
        obj.Add(Instantiate(WhalePrefab[1]));
        objList.Add(obj[0]);
        objList.Add(obj[1]);
        obj[0].SetActive(false);
        obj[1].SetActive(false);

        while (true)
        {
            yield return new WaitUntil(() => scoreValue > 20 && scoreValue % 20 == 1);
            WhaleCheck = false;
            yield return new WaitUntil(() => WhaleCheck == false);
            int rand = Random.Range(scoreValue, scoreValue + 10);
            int index = Random.Range(0,2);
            yield return new WaitUntil(() => rand == scoreValue);

            AudioController.Instance.PlayClipAudio(AudioController.Instance.objectSound[2]);
            yield return new WaitForSeconds(23f);

            obj[index].GetComponent<ObjectMove>().Init();
            obj[index].SetActive(true);

            if (index == 0) obj[index].transform.position = LeftWall.position + Vector3.up * Random.Range(3.0f, 5.0f) + Vector3.right * 12.0f;
            else obj[index].transform.position = RightWall.position + Vector3.up * Random.Range(3.0f, 5.0f) + Vector3.left * 12.0f;
            WhaleCheck = true;
            yield return new WaitUntil(() => scoreValue != rand);
        }
    }

    /// <summary>
    /// Triggers at 11, 31, 51 and so on, where score % 20 is 11. It uses one instance, placed 15 to
    /// 18 units above the camera, so it appears relative to the current view rather than to the
    /// walls.
    /// </summary>
    public IEnumerator ObjectAuroraPool() {
        GameObject obj;
        obj = Instantiate(AuroraPrefab);
        objList.Add(obj);
        obj.SetActive(false);
        while (true)
        {
            yield return new WaitUntil(() => scoreValue > 10     &&    scoreValue % 20 == 11);
            AuroraCheck = false;
            yield return new WaitUntil(() => AuroraCheck == false);
            int rand = Random.Range(scoreValue, scoreValue + 10);
            yield return new WaitUntil(() => rand == scoreValue);
            obj.SetActive(true);
            
            Vector2 newpos = Camera.main.transform.position;
            obj.transform.position = (newpos + Vector2.up * Random.Range(15f, 18f));
            AuroraCheck = true;
            yield return new WaitUntil(() => scoreValue != rand);
        }
    }

    /// <summary>
    /// Triggers at every score ending in 1, including 1 itself, since there is no lower bound. On
    /// scores where score % 20 is 11 it spawns two instances, at distinct random targets.
    /// </summary>
    public IEnumerator ObjectBlackHolePool() {
        List<int> randlist = new List<int>();
        List<GameObject> obj = new List<GameObject>();
        obj.Add(Instantiate(BlackHolePrefab));
        obj.Add(Instantiate(BlackHolePrefab));
        objList.Add(obj[0]);
        objList.Add(obj[1]);
        obj[0].SetActive(false);
        obj[1].SetActive(false);

        int count;
        while (true)
        {
            yield return new WaitUntil(() => scoreValue % 10 == 1);
            BlackHoleCheck = false;
            yield return new WaitUntil(() => BlackHoleCheck == false);
            count = 1;
            if(scoreValue % 20 == 11) count = 2;
            randlist.Clear();
            // Redraws the second target while it equals the first, so the two spawns fall on
            // different scores; i advances only when a value is accepted.
            for (int i = 0; i < count;)
            {
                int rand = Random.Range(scoreValue, scoreValue + 10);
                if (count > 0 && i > 0 && randlist[0] == rand)
                {
                    continue;
                }
                randlist.Add(rand);
                i++;
            }
            // Sorted so the waits below come in rising order; for example, from 31 with targets 37
            // and 33, the first instance appears at 33 and the second at 37.
            randlist.Sort();
            
            for(int i = 0; i < count; i++)
            {
                // The lambda reads i each time it is checked, but i does not change while the
                // coroutine waits here, so each wait uses its own target.
                yield return new WaitUntil(() => randlist[i] == scoreValue);
                obj[i].GetComponent<ObjectMove>().Init();
                obj[i].SetActive(true);
                Vector2 newpos = Camera.main.transform.position;
                obj[i].transform.position = (newpos + Vector2.up * Random.Range(0f, 12f) + Vector2.right * Random.Range(-4f, 5f));
            }            
            BlackHoleCheck = true;
            // Waits until the score is past the last target, so the trigger check does not fire
            // again on a target that itself ends in 1.
            yield return new WaitUntil(() => scoreValue != randlist[count - 1]);
        }
    }

    public void ObjectInit() {
        AstroCheck = true;
        WhaleCheck = true;
        AuroraCheck = true;
        BlackHoleCheck = true;
    }

    public void ScoreUp() {
        // Stops the four spawn coroutines, including any that are mid-wait, so no old coroutine
        // touches destroyed objects. Destroying the instances and clearing objList lets the
        // restarted coroutines build fresh pools into an empty list.
        StopAllCoroutines();
        for (int i = 0; i < objList.Count; i++) {
            Destroy(objList[i]);
        }
        objList.Clear();
        ObjectInit();
        StartCoroutine(ObjectAstroPool());
        StartCoroutine(ObjectWhalePool());
        StartCoroutine(ObjectAuroraPool());
        StartCoroutine(ObjectBlackHolePool());

        // Jumps to one past the next multiple of ten: 23 gives ceil(2.3) = 3, so 31, which is a
        // trigger score for the Astro round, the Aurora round and the two-instance BlackHole
        // round.
        scoreValue = Mathf.CeilToInt(scoreValue * 0.1f) * 10 + 1;
    }
}
