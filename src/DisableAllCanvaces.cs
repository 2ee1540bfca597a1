/*
 * F12 toggles hiding every Canvas that FindObjectsOfType returns, and records each one's enabled
 * state so that the next press restores exactly that state.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableAllCanvaces : MonoBehaviour
{
    bool hideAll;

    void Start()
    {
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F12))
        {
            hideAll = !hideAll;
            if (hideAll)
            {
                affected.Clear();
                foreach (Canvas c in FindObjectsOfType<Canvas>())
                {
                    // Canvases that were already disabled are recorded as disabled, so they stay
                    // disabled after the restore.
                    affected.Add(new CanvasState()
                    {
                        canvas = c,
                        wasEnabled = c.enabled
                    });
                    c.enabled = false;
                }
            }
            else
            {
                foreach (CanvasState state in affected)
                {
                    state.canvas.enabled = state.wasEnabled;
                }

                // Cleared so that the next hide starts from a fresh snapshot.
                affected.Clear();
            }
        }
    }

    private List<CanvasState> affected = new List<CanvasState>();
}
