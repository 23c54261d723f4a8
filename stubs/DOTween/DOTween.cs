// Stand-in for DOTween (DG.Tweening), the tween library: the Transform shortcuts and the Tweener
// calls the game makes. Tweens advance with the engine's frames, through a hidden updater object,
// and move their transform; every Ease runs as Linear.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear
    }

    public class Tweener
    {
        internal Transform m_target;
        internal Vector3 m_from;
        internal Vector3 m_to;
        internal float m_duration;
        internal float m_elapsed;
        internal bool m_active = true;
        private Action m_on_update;
        private Action m_on_complete;

        /// <summary>
        /// The ease argument is ignored and every tween here moves linearly, whereas DOTween
        /// applies the chosen ease and defaults to OutQuad.
        /// </summary>
        public Tweener SetEase(Ease ease)
        {
            return this;
        }

        public Tweener OnUpdate(Action action)
        {
            m_on_update = action;
            return this;
        }

        public Tweener OnComplete(Action action)
        {
            m_on_complete = action;
            return this;
        }

        // Tweens play as soon as they are made.
        public Tweener Play()
        {
            return this;
        }

        public bool IsPlaying()
        {
            return m_active;
        }

        public void Kill()
        {
            m_active = false;
        }

        internal void Advance(float dt)
        {
            m_elapsed = Mathf.Min(m_elapsed + dt, m_duration);
            float k = m_duration > 0 ? m_elapsed / m_duration : 1;
            m_target.localPosition = m_from + (m_to - m_from) * k;
            if (m_on_update != null)
            {
                m_on_update();
            }
            if (k >= 1)
            {
                m_active = false;
                if (m_on_complete != null)
                {
                    m_on_complete();
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 end_value, float duration)
        {
            // The start position is read when the tween is created, whereas DOTween reads it when
            // the tween starts on a later update.
            var tween = new Tweener { m_target = target, m_from = target.localPosition, m_to = end_value, m_duration = duration };
            TweenUpdater.Add(tween);
            return tween;
        }

        public static int DOKill(this Transform target, bool complete)
        {
            var killed = TweenUpdater.tweens.FindAll(t => t.m_active && t.m_target == target);
            foreach (var tween in killed)
            {
                if (complete)
                {
                    tween.Advance(tween.m_duration);
                }
                tween.m_active = false;
            }
            return killed.Count;
        }
    }

    // The hidden object whose frames advance every tween; made again after the scene is reset.
    internal class TweenUpdater : MonoBehaviour
    {
        internal static List<Tweener> tweens = new List<Tweener>();
        private static TweenUpdater s_updater;

        internal static void Add(Tweener tween)
        {
            if (s_updater == null)
            {
                tweens.Clear();
                s_updater = new GameObject("[DOTween]").AddComponent<TweenUpdater>();
            }
            tweens.Add(tween);
        }

        private void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tween.m_active && tween.m_target == null)
                {
                    tween.m_active = false;
                }
                if (tween.m_active)
                {
                    tween.Advance(Time.deltaTime);
                }
            }
            tweens.RemoveAll(t => !t.m_active);
        }
    }
}
