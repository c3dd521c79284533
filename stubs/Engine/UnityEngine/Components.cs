// Stand-in for the Unity engine's built-in components and assets that the game's scripts use:
// textures, sprites, materials, renderers, colliders, canvases, audio and the animator.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>The size is read from a PNG's header; other data gives Unity's 8 x 8 placeholder.</summary>
        internal static Texture2D FromBytes(byte[] data)
        {
            bool png = data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            return png ? new Texture2D(BigEndian(data, 16), BigEndian(data, 20)) : new Texture2D(8, 8);
        }

        static int BigEndian(byte[] data, int offset)
        {
            return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture };
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public Material material = new Material();
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>Plays its clip on game time: it is playing for the clip's length after Play.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float stopsAt = -1;

        public bool isPlaying { get { return Time.time < stopsAt; } }

        public void Play()
        {
            stopsAt = clip == null ? -1 : Time.time + clip.length;
        }

        public void Stop()
        {
            stopsAt = -1;
        }
    }

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    /// <summary>A state of an animator controller: the trigger that enters it, how long it plays and its behaviours.</summary>
    public class AnimatorState
    {
        public string name;
        public string trigger;
        public float length;
        public StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0];
    }

    public struct AnimatorStateInfo
    {
        readonly string state;

        internal AnimatorStateInfo(string state)
        {
            this.state = state;
        }

        public bool IsName(string name)
        {
            return state == name;
        }
    }

    /// <summary>
    /// Plays the states of its controller (host data): a trigger enters its state and calls
    /// OnStateEnter; when the state has played, OnStateExit, and the animator is back in the default state.
    /// </summary>
    public class Animator : Behaviour
    {
        public string defaultState = "idle";
        public AnimatorState[] states = new AnimatorState[0];
        AnimatorState current;
        float enteredAt;

        public void SetTrigger(string name)
        {
            AnimatorState next = Array.Find(states, state => state.trigger == name);
            if (next == null)
            {
                return;
            }
            Exit();
            current = next;
            enteredAt = Time.time;
            foreach (StateMachineBehaviour behaviour in next.behaviours)
            {
                behaviour.OnStateEnter(this, new AnimatorStateInfo(next.name), 0);
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(current == null ? defaultState : current.name);
        }

        void Update()
        {
            if (current != null && Time.time >= enteredAt + current.length - 1e-4f)
            {
                Exit();
            }
        }

        void Exit()
        {
            AnimatorState leaving = current;
            current = null;
            if (leaving == null)
            {
                return;
            }
            foreach (StateMachineBehaviour behaviour in leaving.behaviours)
            {
                behaviour.OnStateExit(this, new AnimatorStateInfo(leaving.name), 0);
            }
        }
    }
}
