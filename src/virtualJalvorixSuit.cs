/*
 * Writes a rotation for sensorId into suit every frame. With useTransform set, the rotation is
 * first copied from this transform, so the sensor follows the object's orientation.
 */
using UnityEngine;

public class virtualJalvorixSuit : MonoBehaviour
{   
    public JalvorixSuit suit;
    public string SuitID = "";
    public string sensorId = "";
    public Quaternion sensorRotation;
    public bool useTransform = false; 
    void Start()
    {
        
    }

    void testSuitConnection()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        testSuitConnection();
        if (useTransform) {
            sensorRotation = transform.rotation;
            suit.setRotation(sensorId, sensorRotation);
        }
        suit.setRotation(sensorId, sensorRotation);
    }
}
