// Stand-in for the Unity engine's AudioClip, AudioSource and Animator: silent, plain state (an animator's clips
// are only their animation events); only the members the game calls.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        bool playing;

        /// <summary>True from Play until Stop (clips never end here).</summary>
        public bool isPlaying { get { return playing; } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly List<object[]> clipEvents = new List<object[]>();

        /// <summary>A bool turning true plays the clip the controller ties to it: its animation events go,
        /// each after its time, to the scripts on this object (on an enabled animator).</summary>
        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            bools[name] = value;
            MonoBehaviour receiver = GetComponent<MonoBehaviour>();
            if (value && !was && receiver != null)
                foreach (object[] e in clipEvents)
                    if ((string)e[0] == name) receiver.StartCoroutine(Fire((float)e[1], (string)e[2], e[3]));
        }

        /// <summary>Stand-in only: what the controller's clips hold (the scene builders set it): the clip that
        /// the bool parameter plays sends the message, with its argument or null, that many seconds in.</summary>
        public void AddEvent(string parameter, float seconds, string message, object argument)
        {
            clipEvents.Add(new object[] { parameter, seconds, message, argument });
        }

        IEnumerator Fire(float seconds, string message, object argument)
        {
            yield return new WaitForSeconds(seconds);
            if (enabled) gameObject.SendMessage(message, argument);
        }

        public bool GetBool(string name)
        {
            bool v;
            return bools.TryGetValue(name, out v) && v;
        }
    }
}
