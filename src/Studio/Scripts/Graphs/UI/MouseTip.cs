/*
 * Tooltip for graph hover hits. OnHover shows it by restoring unit scale, moves it to the hit's
 * position and prints the name, time, value and frame. HideTip hides it by zeroing the scale, and
 * Start calls HideTip so the tooltip begins hidden.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.TextCore;
using UnityEngine.UI;

namespace Studio.Scripts.Graphs.UI
{
    public class MouseTip : MonoBehaviour
    {
        Text text;
        void Start(){
            text = this.GetComponentInChildrenPerformance<Text>();
            HideTip();
        }

        public void OnHover(GraphHoverData data){
            transform.localScale = Vector3.one;
            transform.localPosition = data.position;
            // Time is shown with two decimals and value with three, for example "T: 4.50" and "V:
            // 0.123".
            text.text = string.Format("N: {0}\nT: {1:0.00}\nV: {2:0.000}\nF: {3}",data.graph.ID, data.time, data.value, data.frame);
        }

        public void HideTip(){
            transform.localScale = Vector3.zero;
        }

    }
}
