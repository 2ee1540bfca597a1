using System.Collections.Generic;
using System.Linq;
using Jalvorix.Smartsuit.Extensions;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

/// <summary>
/// Feeds its actor's filter inputs to the pose predictor each frame and keeps the last answer,
/// which ML_GAME reads as the guessed word.
/// </summary>
public class ML_outPlot : MonoBehaviour
{
    private FilteredActor actor;
    private string prediction = "";

    private void Start()
    {
        actor = GetComponentInParent<FilteredActor>();
    }

    private void Update()
    {
        if (actor == null)
        {
            return;
        }
        List<double> input = actor.GetMLData().values.Select(v => (double)v).ToList();
        PosePredictor.Predict(input, result => prediction = result.Trim());
    }

    public string GetPrediction()
    {
        return prediction;
    }
}
