/*
 * Binds undo and redo to keyboard shortcuts and empties the command history whenever a recording
 * file is loaded or unloaded, unsubscribing when destroyed.
 */
using UnityEngine;
using UnityEngine.AI;
using Jalvorix.Smartsuit.Studio;

public class CommandBehaviour : MonoBehaviour {


	void Start () {

        RawPlayback.OnFileLoaded += ClearHistory;
        RawPlayback.OnFileUnload += ClearHistory;
    }

    private void OnDestroy()
    {
        RawPlayback.OnFileLoaded -= ClearHistory;
        RawPlayback.OnFileUnload -= ClearHistory;
    }

    private static void ClearHistory()
    {
        CommandManager.Clear ();
    }

    void Update () {
        // The redo combination is tested first because it also satisfies the undo test; tested the
        // other way round, Shift+Z would undo.
        if(StudioInput.SpecialControl() && Input.GetButton("Shift") && Input.GetKeyDown(KeyCode.Z)){
            CommandManager.Redo();
        } else if(StudioInput.SpecialControl() && Input.GetKeyDown(KeyCode.Z)){
            CommandManager.Undo();
        }
    }
}
