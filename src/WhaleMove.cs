/*
 * Moves a whale sideways while GameManager.isPlaying, with its direction set by the skeleton's
 * initialFlipX, and tilts it once to mAngle and back.
 */
using UnityEngine;

public class WhaleMove : ObjectMove{
    bool easingBack = false;
    private Spine.Unity.SkeletonAnimation skeletonAnimation;

    private void Start(){
        skeletonAnimation = GetComponent<Spine.Unity.SkeletonAnimation>();
        Init();
    }
    /// <summary>
    /// Resets only the rotation; easingBack is not cleared, so a whale that has already levelled
    /// out stays level.
    /// </summary>
    public override void Init() {
        transform.eulerAngles = Vector3.zero;
    }

    private void Update()
    {
        if(GameManager.isPlaying){
            // Translate works in local space, so the tilt also bends the whale's path.
            if (skeletonAnimation.initialFlipX)
                transform.Translate(Vector3.right * Time.deltaTime * mSpeed);
            else
                transform.Translate(Vector3.left * Time.deltaTime * mSpeed);

            // easingBack is false while tilting away and true while tilting back. eulerAngles.z
            // always reads in 0..360, so a leftward tilt shows up just below 360. With mAngle 45,
            // the tilt stops once z drops under 315, and easing back stops once z wraps past 0.
            if (!easingBack) {
                if (skeletonAnimation.initialFlipX) {
                    transform.Rotate(Vector3.forward * Time.deltaTime * mRotateSpeed);
                    if(transform.eulerAngles.z > mAngle) easingBack = true;
                }
                else {
                    transform.Rotate(-Vector3.forward * Time.deltaTime * mRotateSpeed);
                    if (transform.eulerAngles.z < 360 - mAngle) easingBack = true;
                }
            }
            else {
                if (skeletonAnimation.initialFlipX)
                {
                    // For a reading in 0..360, z <= 0 holds only at exactly 0; the z > 180 case
                    // catches the step that wraps past 0 to just under 360.
                    if (transform.eulerAngles.z <= 0 || transform.eulerAngles.z > 180){
                        transform.eulerAngles = Vector3.zero; return;
                    }
                    else transform.Rotate(-Vector3.forward * Time.deltaTime * mRotateSpeed);
                }
                else {
                    if (transform.eulerAngles.z < 180){
                        transform.eulerAngles = Vector3.zero; return;
                    }
                    else transform.Rotate(Vector3.forward * Time.deltaTime * mRotateSpeed);
                }
            }
        }
    }
    /// <summary>
    /// Units per second along the whale's local axis.
    /// </summary>
    public float mSpeed= 50.0f;
    /// <summary>
    /// Degrees per second; with mAngle at 45, tilting out and tilting back take about 1.5 s each.
    /// </summary>
    public float mRotateSpeed = 30.0f;
    public float mAngle = 45.0f;
}
