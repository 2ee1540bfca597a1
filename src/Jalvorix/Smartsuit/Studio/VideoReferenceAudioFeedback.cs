/*
 * Drives a slider as an audio level meter, updating it at most once per updateStep seconds. Peaks
 * show at once and then fall by at most updateStep per update.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class VideoReferenceAudioFeedback : StudioBehavior
    {
        public DataSourceAudio audioSrc;

        public Slider slider;

        public AudioSource audioSource;

        public float updateStep = 0.05f;
        private float currentUpdateTime = 0;

        private void LateUpdate()
        {
            currentUpdateTime += Time.deltaTime;

            if (slider && audioSrc && currentUpdateTime >= updateStep)
            {
                currentUpdateTime = 0;
                var level = audioSrc.LevelMax(1024);
                // For example, with the slider at 0.6, a level of 0.2 and a step of 0.05, the
                // slider becomes 0.55.
                slider.value = Mathf.Max(slider.value - updateStep, level);

            }
        }
    }
}
