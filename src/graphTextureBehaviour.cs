/*
 * A demo driver that plots three phase-shifted sine curves into a graphTexture each frame,
 * advances its column every fixed step, and draws it over the whole screen.
 */
using UnityEngine;

public class graphTextureBehaviour : MonoBehaviour
{
    private graphTexture graph;

    void Start()
    {
        graph = new graphTexture();
        graph.Init();
    }

    void Update()
    {
        graph.plot(Mathf.Sin(Time.time), Color.red);
        graph.plot(Mathf.Sin(Time.time + 1), Color.green);
        graph.plot(Mathf.Sin(Time.time + 2), Color.blue);
    }

    void FixedUpdate()
    {
        graph.advance();
    }

    void OnGUI()
    {
        graph.drawGUI(new Rect(0, 0, Screen.width, Screen.height));
    }
}
