/*
 * During play, eases the camera's height toward four units above the target, keeping x and z
 * fixed. Each frame it moves a fraction of deltaTime times cameraSpeed of the remaining distance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraFollow : MonoBehaviour
{
    public static bool cameraIsMove = false;
    public GameObject target;
    public float cameraSpeed;

    // Use this for initialization            
    void Start()
    {
    }
    void Update()
    {
        if(GameManager.isPlaying)
        transform.position = new Vector3(transform.position.x, Mathf.Lerp(transform.position.y, target.transform.position.y + 4, Time.deltaTime * cameraSpeed), transform.position.z);
    }
}
