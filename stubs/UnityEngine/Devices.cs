// Stand-in for the Unity engine, which does not run here: a plain replacement with only the members
// that the game's scripts and the example call. Sprites, sound, the animator, particles, UI and the
// scene loader have no device here: each keeps its state and writes a line when it acts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public void Play() => Console.WriteLine($"[sound] {gameObject.name} plays {clip?.name}{(loop ? ", looping" : "")}");
    }

    public class Animator : Behaviour
    {
        public List<string> triggers = new List<string>();

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            Console.WriteLine($"[animator] {gameObject.name} trigger {name}");
        }
    }

    // Particles are alive from Play until the duration ends (never, when looping) or Stop is called.
    public class ParticleSystem : Component
    {
        public float duration = 5;
        public bool loop = true;
        bool playing;
        float startTime;

        public void Play()
        {
            playing = true;
            startTime = Time.time;
            Console.WriteLine($"[particles] {gameObject.name} play");
        }

        public void Stop(bool withChildren)
        {
            playing = false;
            Console.WriteLine($"[particles] {gameObject.name} stop");
        }

        public bool IsAlive(bool withChildren) =>
            playing && (loop || Time.time < startTime + duration)
            || withChildren && transform.Cast<Transform>().Any(child => child.GetComponent<ParticleSystem>()?.IsAlive(true) == true);
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static int requested = -1;

        public static void LoadScene(int sceneBuildIndex)
        {
            requested = sceneBuildIndex;
            Console.WriteLine($"[scene] load scene {sceneBuildIndex}");
        }
    }
}
