/*
 * Builds a golden-angle spiral of points on a unit sphere and redraws it every frame as debug
 * lines. Each point gets a spoke from 0.75 radius out to the sphere, and consecutive points are
 * linked. When steps is above 2 each link is drawn as a curve that keeps a fixed horizontal radius
 * with a fading colour; otherwise it is a straight line. Points are rebuilt every frame, so with
 * random set the spiral turns each frame.
 */
using UnityEngine;

public class FibonacciSphere : MonoBehaviour
{
    [Range(4, 1000)]
    public int sample = 10;

    public bool random;

    public Color path;
    public Color star;

    public int steps;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        var circles = Points(sample, random);
        // The loop stops one short so i + 1 stays in range, which means the last point gets no
        // spoke.
        for (int i = 0; i < circles.Length - 1; i++)
        {
            Debug.DrawLine(circles[i] * 0.75f, circles[i], star);
            if (steps > 2)
            {
                curvebetween(circles[i], circles[i + 1], path, path * 0.2f);
            }
            else
            {
                Debug.DrawLine(circles[i], circles[i + 1], path);
            }
        }
    }

    private void curvebetween(Vector3 v1, Vector3 v2, Color color1, Color color2)
    {
        Vector3 v = v1;
        Vector3 w = v2;
        v.y = 0;
        w.y = 0;
        // Radius comes from v1 only, so every segment keeps v1's distance from the y axis while
        // height interpolates linearly.
        float radius = v.magnitude;
        for (int i = 0; i < steps; i++)
        {
            var v_1 = Vector3.Lerp(v1, v2, 1f / steps * (i));
            var v_2 = Vector3.Lerp(v1, v2, 1f / steps * (i + 1));

            var start_1 = new Vector3(v_1.x, 0, v_1.z).normalized * radius;
            var end_1 = new Vector3(v_2.x, 0, v_2.z).normalized * radius;
            start_1.y = v_1.y;
            end_1.y = v_2.y;
            // The colour goes from color1 at i = 0 to color2 at i = steps - 1, and the caller only
            // comes here when steps > 2.
            Debug.DrawLine(start_1, end_1, Color.Lerp(color1, color2, 1f / (steps - 1) * i));
        }
    }

    public Vector3[] Points(int samples = 1, bool randomize = true)
    {
        float rnd = 1;
        if (randomize)
        {
            // Adding rnd to the index shifts every angle by the same amount, which rotates the
            // whole spiral about the y axis.
            rnd = Random.value * samples;
        }

        Vector3[] points = new Vector3[samples];
        float inc = 2f / samples;
        float offset = inc / 2;
        float g = Mathf.PI * (3 - Mathf.Sqrt(5f));

        for (int i = 0; i < samples; i++)
        {
            // For 4 samples, inc is 0.5 and offset is 0.25, giving heights -0.75, -0.25, 0.25 and
            // 0.75; planeWidth is that slice's circle radius.
            float k = i * inc - 1 + offset;
            float planeWidth = Mathf.Sqrt(1 - Mathf.Pow(k, 2));
            float phi = ((i + rnd) % samples) * g;
            float x = Mathf.Cos(phi) * planeWidth;
            float z = Mathf.Sin(phi) * planeWidth;
            points[i] = new Vector3(x, k, z);
        }
        return points;
    }
}
