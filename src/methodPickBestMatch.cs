/*
 * Demonstrates an average that ignores outliers. Start scatters 19 points within radius of the
 * object, and Update jitters them each frame and draws them along with the BestAverage result as a
 * green circle.
 */
using UnityEngine;

public class methodPickBestMatch : MonoBehaviour
{

    public float radius = 1;

    public Vector3[] testpoints;


    // Start is called before the first frame update
    void Start()
    {
        testpoints = new Vector3[19];
        for (int i = 0; i < testpoints.Length; i++)
        {
            testpoints[i] = transform.position + Random.insideUnitSphere * radius;
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < testpoints.Length; i++)
        {
            testpoints[i] += Random.insideUnitSphere * 0.01f;
            drawCircle(testpoints[i], testpoints[i], 0.1f, Color.yellow);
        }

        drawCircle(BestAverage(testpoints, testpoints.Length, true), Vector3.up, 1f, Color.green);
    }

    public static Vector3 BestAverage(Vector3[] points, int size, bool debug)
    {
        size = Mathf.Min(size, points.Length);

        Vector3 sum = Vector3.zero;
        int count = 1;

        float[] distavg=new float[size];

        float minavg = float.MaxValue;

        for (int i = 0; i < size; i++)
        {
            for(int j = 0; j < size; j ++)
            {
                // Each point's mean squared distance to all points, itself included, measures how
                // far it lies from the group.
                distavg[i]+=((points[i] - points[j]).sqrMagnitude);
            }
            distavg[i] /= size;

            if (distavg[i] < minavg)
            {
                minavg = distavg[i];
            }
        }

        for (int i = 0; i < size; i++)
        {
            // Only points whose mean is under twice the smallest are averaged. For points at 0, 1
            // and 10 on a line, the means are about 33.7, 27.3 and 60.3, so 10 is dropped and the
            // result is 0.5.
            if (distavg[i] < minavg * 2 || distavg[i] <= minavg)
            {
                // Lerp by 1/count keeps a running mean: the first kept point sets sum, the second
                // moves it halfway, and the third moves it a third of the way.
                sum = Vector3.Lerp(sum, points[i], 1f / (count++));
            }
            
            if (debug)
            {
                drawCircle(points[i], points[i], 0.1f, Color.yellow);
                
            }
        }

        if (debug)
        {
            drawCircle(sum,Vector3.up , 0.5f, Color.cyan);
            for(int i = 0; i < size; i ++)
            {
                Debug.DrawLine(points[i], sum, Color.cyan);
            }
        }

        return sum;
    }

    public static void drawCircle(Vector3 pos, Vector3 axis, float radius, Color color)
    {

        Vector3 start = pos + Quaternion.LookRotation(axis) * Vector3.up * radius;

        int c = 24;


        for (int i = 0; i < c; i ++)
        {
            // Stepping 360/23 degrees puts the last of the 24 points back on the first, which
            // closes the circle.
            Vector3 end = pos + Quaternion.LookRotation(axis) * Quaternion.Euler(0, 0, (360f / (c - 1)) * i) * Vector3.up * radius;
            Debug.DrawLine(start, end, color);
            start = end;
        }
    }
}
