/*
 * Drains a slider from full to empty over a set number of seconds and allows it to be topped up.
 * InitGameTimer fills the slider and stores the duration. StartTimer runs TimerProcess as a
 * coroutine that subtracts deltaTime/curTimePerSec each frame until the value reaches 0. StopTimer
 * and ReleaseTimer halt that coroutine.
 */
using FENLEVIA.Base;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
    public class GameTimer : MonoBehaviour
    {
        [SerializeField] private Slider slider;
        [SerializeField] private float curTimePerSec;
        private Coroutine timer_co;

        public void PreInitGameTimer()
        {
            
        }

        public void InitGameTimer(float perSec)
        {
            slider.value = 1f;
            this.curTimePerSec = perSec;
        }

        public void ReleaseTimer()
        {
            StopTimer();
        }

        public void StartTimer()
        {
            timer_co = StartCoroutine(TimerProcess());
        }

        public IEnumerator TimerProcess()
        {
            while(slider.value > 0)
            {
                // With curTimePerSec 10 at 60 frames per second, each frame removes about 0.0017,
                // so a full bar empties in 10 s.
                slider.value -= Time.deltaTime / curTimePerSec;
                yield return null;
            }
        }

        public void FillTime(float fillRate)
        {
            slider.value += fillRate;
        }

        public void StopTimer()
        {
            if(timer_co != null)
                StopCoroutine(timer_co);
        }

        public void PauseTimer()
        {
            
        }

        public void ResumeTimer()
        {
            
        }
    }
}
