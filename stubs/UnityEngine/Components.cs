// Stand-in for the Unity engine: physics, animation, audio, camera and the rendering parts that
// the scripts set. Nothing is drawn or heard; art and sound are named placeholders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class RectTransform : Component
    {
        public Vector2 anchoredPosition;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindWithTag("MainCamera");
                return go ? go.GetComponent<Camera>() : null;
            }
        }
    }

    // No colliders: each frame an active body falls by gravity and moves by its velocity.
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public bool isKinematic;

        public void AddForce(Vector2 force)
        {
            velocity += force / mass * Time.fixedDeltaTime;
        }

        internal void Step(float dt)
        {
            if (isKinematic) return;
            velocity += new Vector2(0, -9.81f) * gravityScale * dt;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public struct AnimatorStateInfo
    {
        public float speed;
    }

    // Clips are assets and are not written. The scene gives each Animator a table of its clips:
    // the parameter (and value) that starts one, its speed, and the animation event it ends with.
    // One frame after such a parameter is set, that event is sent to the object's behaviours.
    public class Animator : Behaviour
    {
        public class Clip
        {
            public string parameter;
            public int? value;
            public float speed;
            public string endEvent;
        }

        public List<Clip> clips = new List<Clip>();
        private Dictionary<string, int> parameters = new Dictionary<string, int>();
        private Clip playing;
        private int playFrame;
        private float speed = 1f;

        public void AddClip(string parameter, int? value, float speed, string endEvent)
        {
            clips.Add(new Clip { parameter = parameter, value = value, speed = speed, endEvent = endEvent });
        }

        public void SetBool(string name, bool value)
        {
            Set(name, value ? 1 : 0);
        }

        public bool GetBool(string name)
        {
            return parameters.TryGetValue(name, out int value) && value != 0;
        }

        public void SetInteger(string name, int value)
        {
            Set(name, value);
        }

        public void SetTrigger(string name)
        {
            Set(name, 1);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            return new AnimatorStateInfo { speed = speed };
        }

        private void Set(string name, int value)
        {
            parameters[name] = value;
            Clip clip = clips.FirstOrDefault(c => c.parameter == name && (c.value == null || c.value == value));
            if (clip == null) return;
            playing = clip;
            playFrame = EngineLoop.frame;
        }

        internal void Step()
        {
            if (playing == null || playFrame >= EngineLoop.frame || !enabled) return;
            Clip clip = playing;
            playing = null;
            speed = clip.speed;
            foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToArray()) EngineLoop.Call(b, clip.endEvent);
        }

        internal void ResetParameters()
        {
            parameters.Clear();
            playing = null;
        }
    }

    // Nothing is heard. What starts playing is kept in played, so the start can show it.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public List<AudioClip> played = new List<AudioClip>();
        private bool playing;

        public bool isPlaying
        {
            get { return playing && enabled; }
        }

        public void Play()
        {
            if (!enabled) return;
            playing = true;
            played.Add(clip);
        }

        public void Stop()
        {
            playing = false;
        }

        public void PlayOneShot(AudioClip shot)
        {
            if (enabled) played.Add(shot);
        }
    }
}
