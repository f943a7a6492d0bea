// Stand-in for the HOTween plugin (Holoville.HOTween): tweens a Vector3 property of an object on the player loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    public enum EaseType { EaseOutBack }

    public class TweenParms
    {
        internal readonly List<(string name, Vector3 to)> props = new List<(string, Vector3)>();
        internal EaseType ease;
        public TweenParms Prop(string propName, object endVal)
        {
            // Only Vector3 end values are accepted here, whereas HOTween also tweens other types
            // such as float and Color.
            if (!(endVal is Vector3 v)) throw new NotSupportedException("HOTween stand-in: only Vector3 properties");
            props.Add((propName, v));
            return this;
        }
        public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
    }

    public static class HOTween
    {
        /// <summary>
        /// Returns nothing here, while HOTween.To returns the Tweener it creates.
        /// </summary>
        public static void To(object target, float duration, TweenParms parms)
        {
            if (HOTweenComponent.instance == null)
            {
                var go = new GameObject("HOTween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                HOTweenComponent.instance = go.AddComponent<HOTweenComponent>();
            }
            foreach (var (name, to) in parms.props)
            {
                var p = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance) ?? throw new ArgumentException("HOTween: no property " + name);
                HOTweenComponent.instance.tweens.Add(new Tween { target = target, prop = p, from = (Vector3)p.GetValue(target), to = to, duration = duration, ease = parms.ease });
            }
        }
    }

    internal class Tween
    {
        public object target;
        public PropertyInfo prop;
        public Vector3 from, to;
        public float duration, elapsed;
        public EaseType ease;

        // Moves on by dt; true when done (or the target is destroyed).
        public bool Step(float dt)
        {
            if (target is UnityEngine.Object o && o == null) return true;
            elapsed += dt;
            float t = duration > 0 ? Math.Min(1, elapsed / duration) - 1 : 0;
            float k = t * t * (2.70158f * t + 1.70158f) + 1; // EaseOutBack
            prop.SetValue(target, from + (to - from) * k);
            return t >= 0;
        }
    }

    // Drives the tweens each frame, as HOTween's own object does.
    public class HOTweenComponent : MonoBehaviour
    {
        internal static HOTweenComponent instance;
        internal readonly List<Tween> tweens = new List<Tween>();
        void Update() { foreach (var t in tweens.ToArray()) if (t.Step(Time.deltaTime)) tweens.Remove(t); }
    }
}
