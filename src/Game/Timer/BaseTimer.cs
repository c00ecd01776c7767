using System;
using UnityEngine;

namespace Game.Timer
{
    /// <summary>
    /// Counts its duration down on scaled time once activated and then raises OnTimerComplete. It
    /// runs in Update, so it pauses while its object is inactive.
    /// </summary>
    public class BaseTimer : MonoBehaviour
    {
        [SerializeField] private float duration = 1f;

        private float remainingTime;
        private bool running;

        public event Action OnTimerComplete;

        /// <summary>
        /// True starts the countdown from the full duration (again if running); false stops it
        /// without raising the event.
        /// </summary>
        public void ActivateTimer(bool activate)
        {
            running = activate;
            remainingTime = duration;
        }

        private void Update()
        {
            if (!running)
            {
                return;
            }

            remainingTime -= Time.deltaTime;

            if (remainingTime <= 0f)
            {
                // Cleared first, as a handler may restart or stop the timer.
                running = false;
                OnTimerComplete?.Invoke();
            }
        }
    }
}
