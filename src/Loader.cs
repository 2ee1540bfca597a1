/*
 * Grows an Image's fill by speed per second each frame, wrapping back after full unless once is
 * set.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class Loader : MonoBehaviour {

    public bool once;

    Image filler;
    public float speed = 10;

    void Start ( ) {
        filler = this.GetComponentPerformance<Image>();
        filler.fillAmount = 0;
    }

    /// <summary>
    /// OnEnable runs before Start on first enable, so filler may still be null here.
    /// </summary>
    private void OnEnable ( ) {
        if( filler ) {
            filler.fillAmount = 0;
        }
    }

    void Update ( ) {
        filler.fillAmount += Time.deltaTime * speed;

        if( !once && filler.fillAmount >= 1 ) {
            filler.fillAmount = 1 - filler.fillAmount;
        }
    }
}
