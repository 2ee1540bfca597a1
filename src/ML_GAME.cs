using UnityEngine;
using Jalvorix.Smartsuit.Studio.Research;

public class ML_GAME : MonoBehaviour
{
    public WordGame wordgame;
    public ML_outPlot[] plots;

    /// <summary>
    /// Plots created after Start are not found by this search.
    /// </summary>
    private void Start()
    {
        //finds all scripts in scene tht outputs data for ML
        plots = FindObjectsOfType<ML_outPlot>();

    }

    private void Update()
    {
        foreach(ML_outPlot plot in plots)
        {
            //try to play game with everyone in the scene
            wordgame.TryWord(plot.GetPrediction());
        }
    }
}
