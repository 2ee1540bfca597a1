/*
 * Creates Devices empty child objects named Tracker0, Tracker1 and so on in Start, storing their
 * transforms in Transforms.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class VRprops : MonoBehaviour {
   [FormerlySerializedAs("transforms")]public Transform[] Transforms;
    [FormerlySerializedAs("devices")]public int Devices = 16;

    [SerializeField] private DataSourceVr _vrData;

    [SerializeField] private DataSourceProp _propData;

    private void Start()
    {
        MakeTransforms();

        _vrData.OnDataChange += () =>
        {
            
        };
    }

    /// <summary>
    /// Replaces the array each call; earlier children are neither destroyed nor reused, so repeated
    /// calls add more.
    /// </summary>
    public void MakeTransforms()
    {
        Transforms = new Transform[Devices];

        for ( int i = 0; i < Transforms.Length; i++ )
        {
            Transforms[i] = new GameObject("Tracker" + i).transform;
            Transforms[i].parent = transform;
        }
    }
}
