// Working replacement for the DOTween parts used (DG.Tweening): y-scale tweens with a delay and a back-out ease, advanced each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { OutBack }

    public class DOTween : MonoBehaviour
    {
        static DOTween runner;
        List<Tweener> tweens = new List<Tweener>();

        /// <summary>
        /// The three options are ignored here, while DOTween's Init applies them as defaults.
        /// </summary>
        public static void Init(bool? recycleAllByDefault, bool? useSafeMode, object logBehaviour)
        {
            if (runner != null) return;
            GameObject go = new GameObject("[DOTween]");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<DOTween>();
        }

        internal static Tweener Add(Tweener tween) { runner.tweens.Add(tween); return tween; }

        void Update() => tweens.RemoveAll(t => t.Step(Time.deltaTime));
    }

    public class Tweener
    {
        internal Transform target;
        internal float to, duration;
        float from, delay, elapsed = -1;
        bool back;

        public Tweener SetDelay(float delay) { this.delay = delay; return this; }
        public Tweener SetEase(Ease ease) { back = ease == Ease.OutBack; return this; }

        // Returns true once the tween has ended or its target is gone.
        internal bool Step(float deltaTime)
        {
            if (target == null) return true;
            delay -= deltaTime;
            if (delay > 0) return false;
            if (elapsed < 0) { from = target.localScale.y; elapsed = 0; }
            elapsed += deltaTime;
            // Without SetEase the progress stays linear here, whereas DOTween's default ease is
            // OutQuad.
            float p = Math.Min(1f, elapsed / duration), q = p - 1;
            if (back) p = 1 + 2.70158f * q * q * q + 1.70158f * q * q;
            target.localScale = new Vector3(target.localScale.x, from + (to - from) * p, target.localScale.z);
            return elapsed >= duration;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            DOTween.Add(new Tweener { target = target, to = endValue, duration = duration });
    }
}
