/*
 * On start, fills the path field with the user's Documents folder and initializes Predictor with
 * that path. It then shows Success, or Predictor.error if initialization failed.
 */
using System;
using SmartsuitPosePredictor;
using UnityEngine;
using UnityEngine.UI;

public class PredictorInitializer : MonoBehaviour
{
    public Text msg;
    public InputField filesPath;

    void Start()
    {
        UseDefaultPath();
        Initialize();
    }

    public void UseDefaultPath()
    {
        this.filesPath.text = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
    }

    public void Initialize()
    {
        Predictor.Initialize(this.filesPath.text);
        if (Predictor._initialized)
        {
            this.msg.text = "Success";
        }
        else
        {
            this.msg.text = Predictor.error;
        }
    }
}
