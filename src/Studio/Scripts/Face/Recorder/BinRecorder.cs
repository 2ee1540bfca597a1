/*
 * On a recording flush, appends every bin in the shared DataSourceBin to the file at rec.fullpath
 * through BinSerializer.WriteBins, which also stores the block's start offset in the file header.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources;
using UnityEngine;

namespace Studio.Scripts.Face.Recorder
{
    public class BinRecorder : MonoBehaviour
    {
        //
        // RECORDING
        //

        [SerializeField] private DataSourceBin _bins = null;

        public void OnFlushRecording(RecInfo rec)
        {
            // Write a header and the pointers for every profile
            BinSerializer.WriteBins(rec.fullpath, _bins.DataList);

            Debug.Log("Bins appended recording appended!");
        }
    }
}
