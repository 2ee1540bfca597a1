/*
 * Each frame blends the Image color between color1 and color2 with PingPong, so at speed 1.8 one
 * full back-and-forth takes 2 / 1.8 ≈ 1.11 s.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageColorPulseEffect : MonoBehaviour
{
    public Color color1;
    public Color color2;
    public float speed = 1.8f;

    Image image;

    void Start()
    {
        image = this.GetComponentPerformance<Image>();
    }

    void Update()
    {
        image.color = Color.Lerp(color1, color2, Mathf.PingPong(Time.time * speed, 1f));
    }
}
