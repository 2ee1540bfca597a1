/*
 * Declares the IBrain prediction interface and a BrainTrain Unity component whose Start and Update
 * callbacks are empty.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public interface IBrain
{
    string Predict(string       values);
    /// <summary>
    /// Takes a three-dimensional float grid and returns a flat float array.
    /// </summary>
    float[] Predict(float[,,]   values);
    void    Shutdown();
}

public class BrainTrain : MonoBehaviour
{
    private void Start()
    {
    }

    float[,,] ReadFeatures()
    {
        throw new UnityException("Not implemented yet...");
    }
    float[,]  ReadActions()
    {
        throw new UnityException("Not implemented yet...");
    }
    void Update ()
	{
	}
}
