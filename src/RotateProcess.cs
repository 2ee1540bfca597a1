/*
 * Loops the fill of this object's Image once per second.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

public class RotateProcess : MonoBehaviour {
    public float rotSpeed = 180;
    UnityEngine.UI.Image bgImg;

    private void OnEnable() {
        bgImg = this.GetComponentPerformance<Image>();
    }

    void Update() {
        // At Time.time 3.25 the fill is 0.25.
        bgImg.fillAmount = Time.time - (int)Time.time;
    }
}
