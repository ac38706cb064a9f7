using System;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Plays named clips. The art is absent, so every clip lasts m_clipLength; then its callback
    /// runs. A new clip replaces the running one and drops its callback.
    /// </summary>
    public class UIAnimator : Core.Utils.BaseBehaviour
    {
        [SerializeField]
        private float m_clipLength = 0.3f;

        private string m_currentAnim = string.Empty;
        private float m_timer;
        private Action m_onDone;

        public void PlayAnimation(string anim, Action onDone = null)
        {
            m_currentAnim = anim;
            m_onDone = onDone;
            m_timer = m_clipLength;
        }

        public string GetCurrentAnim()
        {
            return m_currentAnim;
        }

        protected override void Update()
        {
            base.Update();
            if (m_onDone == null)
            {
                return;
            }
            m_timer -= Time.deltaTime;
            if (m_timer <= 0.0f)
            {
                Action onDone = m_onDone;
                m_onDone = null;
                onDone();
            }
        }
    }
}
