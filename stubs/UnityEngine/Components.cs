// Stand-in for the Unity engine (UnityEngine): built-in components (camera, canvas, audio, animator, renderers, collider).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private static Camera _main;

        public float orthographicSize { get; set; } = 5f;

        // The first enabled camera tagged "MainCamera"; one (with an AudioListener) is created on demand.
        public static Camera main
        {
            get
            {
                if (_main != null && _main.enabledState && _main.gameObject.tag == "MainCamera") return _main;
                var tagged = GameObject.FindGameObjectWithTag("MainCamera");
                _main = tagged != null ? tagged.GetComponent<Camera>() : null;
                // When no tagged camera is found, one is created here, whereas Unity's Camera.main
                // returns null.
                if (_main == null)
                {
                    var go = new GameObject("Main Camera") { tag = "MainCamera" };
                    _main = go.AddComponent<Camera>();
                    go.AddComponent<AudioListener>();
                    go.transform.position = new Vector3(0f, 0f, -10f);
                }
                return _main;
            }
        }

        private Vector3 HalfExtents { get { return new Vector3(orthographicSize * Screen.width / Screen.height, orthographicSize, 1f); } }

        // Orthographic projection looking down +z.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var e = HalfExtents;
            var p = transform.position;
            return new Vector3(p.x + (position.x * 2f - 1f) * e.x, p.y + (position.y * 2f - 1f) * e.y, p.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var e = HalfExtents;
            var p = transform.position;
            return new Vector3((position.x - p.x) / e.x * 0.5f + 0.5f, (position.y - p.y) / e.y * 0.5f + 0.5f, position.z - p.z);
        }
    }

    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// Does nothing here, whereas Unity recalculates the layout of all canvases.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public sealed class AudioListener : Behaviour { }

    public sealed class AudioSource : Behaviour
    {
        private bool _paused;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; _paused = false; }
        public void Stop() { isPlaying = false; _paused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; _paused = true; } }
        public void UnPause() { if (_paused) { isPlaying = true; _paused = false; } }
        /// <summary>
        /// Plays nothing and leaves isPlaying unchanged, whereas Unity plays the clip once on this
        /// source.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;
        public AnimatorStateInfo(string name, float normalizedTime) { _name = name; this.normalizedTime = normalizedTime; }
        public float normalizedTime { get; }
        public bool IsName(string name) { return name == _name; }
    }

    // A state machine without clips: SetTrigger(t) enters the state TriggerTargets[t] (else the state named t);
    // the transition lasts for the rest of that frame and every later frame adds 1 to the state's normalizedTime.
    public sealed class Animator : Behaviour
    {
        // Trigger -> target state of the animator controllers the project's panels use ("Close" leads to "Closed").
        public static readonly Dictionary<string, string> TriggerTargets = new Dictionary<string, string> { { "Close", "Closed" } };

        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private string _state = "Default";
        private int _enteredFrame;

        public bool isInitialized { get { return isActiveAndEnabled; } }

        public void SetTrigger(string name)
        {
            _state = TriggerTargets.TryGetValue(name, out var target) ? target : name;
            _enteredFrame = Time.frameCount;
        }

        public void SetBool(string name, bool value) { _bools[name] = value; }
        public bool GetBool(string name) { return _bools.TryGetValue(name, out var v) && v; }
        public bool IsInTransition(int layerIndex) { return Time.frameCount == _enteredFrame && _state != "Default"; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(_state, Time.frameCount - _enteredFrame);
        }

        public void Rebind()
        {
            _state = "Default";
            _enteredFrame = Time.frameCount;
        }
    }

    public class Renderer : Component
    {
        private Material _material;
        public Material material { get { return _material ?? (_material = new Material()); } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class BoxCollider2D : Behaviour { }
}
