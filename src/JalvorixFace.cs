/*
 * Face record with a point buffer sized by the constructor; count starts at 0 and time at -1.
 */
using UnityEngine;


[System.Serializable]
public struct JalvorixFace
{
	public int count;
	public cvPoint[] points;

	public cvPoint leftEye;
	public cvPoint rightEye;
	public float time;

	public JalvorixFace(int n)
	{
        count = 0;
        points = new cvPoint[n];

        rightEye = new cvPoint();
        leftEye = new cvPoint();
        time = -1;
    }
}
