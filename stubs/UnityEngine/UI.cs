// Stand-in for the Unity engine's UI (UnityEngine.UI), events (UnityEngine.Events) and scene loading
// (UnityEngine.SceneManagement). Nothing is drawn: the graphics keep the state that a screen would show.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public bool enabled { get; set; } = true;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public float fillAmount = 1f;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static string pending;

        /// <summary>The program's builder for a scene: it makes the scene's objects.</summary>
        public static void Register(string sceneName, Action builder) => builders[sceneName] = builder;

        /// <summary>At the end of this frame, everything not kept is destroyed and the scene is built.</summary>
        public static void LoadSceneAsync(string sceneName, LoadSceneMode mode) => pending = sceneName;

        internal static void FinishLoad()
        {
            if (pending == null) return;
            Action builder = builders[pending];
            pending = null;
            foreach (GameObject go in Engine.objects.Where(g => g.transform.parent == null && !g.dontDestroy).ToList()) Engine.DestroyNow(go);
            Engine.Build(builder);
        }
    }
}
