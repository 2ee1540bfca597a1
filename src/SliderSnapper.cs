/*
 * Pulls the slider onto the nearest snap point whenever its value changes. The value is checked
 * after the frame's updates.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class SliderSnapper : MonoBehaviour
{
    public float[] snaps;
    public float snapThresshold = 0.05f;

    private float lastValue;

    Slider _slider;
    Slider Slider
    {
        get
        {
            if (!_slider)
            {
                _slider = this.GetComponentPerformance<Slider>();
            }
            return _slider;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        lastValue = Slider.value;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Acts once per change: lastValue is updated afterwards, so a value that has settled is
        // not processed again.
        if (Slider.value != lastValue)
        {
            foreach (var e in snaps)
            {
                // For example, with snaps {0.5} and a threshold of 0.05, a value of 0.53 becomes
                // 0.5. Later snap points are compared against the already snapped value.
                if (Mathf.Abs(e - Slider.value) <= snapThresshold)
                {
                    Slider.value = e;
                    Slider.onValueChanged.Invoke(Slider.value);
                }
            }
            lastValue = Slider.value;
        }
    }
}
