/*
 * Turns a Slider into a picker over the snaps array. The slider holds whole-number indices from 0
 * to snaps.Length - 1, and each change writes that snap's value into reference and raises OnSnap
 * with the SnapValue. Start places the slider on the snap nearest reference's current value.
 * ExecuteInEditMode lets Start run in the editor too.
 */
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Definitions;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Slider))]
    public class SliderSnapperWholeKeys : MonoBehaviour
    {
        public FloatReference reference;

        [Serializable]
        public struct SnapValue
        {
            public float value;
            public string label;
        }

        public int defaultIndex;

        public SnapValue[] snaps;

        public OnSnapEvent OnSnap;

        private Slider slider;

        void Start()
        {
            slider = this.GetComponentPerformance<Slider>();
            slider.wholeNumbers = true;
            slider.minValue = 0;
            slider.maxValue = snaps.Length - 1;

            slider.onValueChanged.AddListener(OnChange);
            RefreshValue();
        }

        void RefreshValue()
        {
            // The nearest snap wins, and ties go to the earlier index: snaps 0.5, 1 and 2 with a
            // reference of 1.2 give differences 0.7, 0.2 and 0.8, so index 1. A snap more than
            // 1000 away is never picked, which leaves index 0.
            int index = 0;
            float diff = 1000;
            for (int i = 0; i < snaps.Length; i++)
            {
                if (Mathf.Abs(snaps[i].value - reference.Value) < diff)
                {
                    diff = Mathf.Abs(snaps[i].value - reference.Value);
                    index = i;
                }
            }

            slider.value = index;
        }

        void OnChange(float value)
        {
            if(snaps.Length == 0)
            {
                Debug.LogError("No snaps to snap.");
                return;
            }

            int index = (int)value;
            if (index >= snaps.Length)
            {
                index = snaps.Length - 1;
            }

            reference.Value = snaps[index].value;
            if (index >= 0)
            {
                OnSnap.Invoke(snaps[index]);
            }
            else
                Debug.LogError("Couldn't snap " + value);
        }
    }

    [Serializable]
    public class OnSnapEvent : UnityEvent<SliderSnapperWholeKeys.SnapValue>
    { }
}
