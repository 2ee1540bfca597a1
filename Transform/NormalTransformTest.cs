using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class NormalTransformTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Times 10 million writes of localPosition, each followed by a world position read, so
        // every read follows a fresh change.
        var s = new System.Diagnostics.Stopwatch();
        s.Start();
        for (int i = 0; i < 10000000; i++)
        {
            transform.localPosition = new Vector3(
                UnityEngine.Random.Range(0f, 1f),
                UnityEngine.Random.Range(0f, 1f),
                UnityEngine.Random.Range(0f, 1f)
            );
            var p = transform.position;
        }
        s.Stop();
        Debug.Log($"Unity: {s.ElapsedMilliseconds}");
        
        // Runs the same loop on Jalvorix.Transform so the two logged millisecond counts can be
        // compared.
        Jalvorix.Transform jalvorix = new Jalvorix.Transform();
        s = new System.Diagnostics.Stopwatch();
        s.Start();
        for (int i = 0; i < 10000000; i++)
        {
            jalvorix.localPosition = new Vector3(
                UnityEngine.Random.Range(0f, 1f),
                UnityEngine.Random.Range(0f, 1f),
                UnityEngine.Random.Range(0f, 1f)
            );
            // On Jalvorix.Transform this read always recomputes, because the setter just flagged
            // _positionChanged.
            var p = jalvorix.position;
        }
        s.Stop();
        Debug.Log($"Jalvorix: {s.ElapsedMilliseconds}");
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
