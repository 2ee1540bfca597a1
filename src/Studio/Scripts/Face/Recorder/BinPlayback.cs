/*
 * Fills the shared DataSourceBin with the bins read from a recording file and empties it on
 * unload. Files below version 19 leave it empty; otherwise the bin block is read from
 * recInfo.pointers.binData.
 */
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources;
using UnityEngine;

namespace Studio.Scripts.Face.Recorder
{
    public class BinPlayback : MonoBehaviour
    {
        //
        // PLAYBACK
        //

        [SerializeField] private DataSourceBin _bins = null;

        public void LoadBins(RecInfo recInfo)
        {
            _bins.Clear();

            if (recInfo.Version < 19)
                return;

            _bins.AddRange(BinSerializer.ReadBins(recInfo.fullpath, recInfo.pointers.binData));
        }

        public void UnloadBins()
        {
            _bins.Clear();
        }
    }
}
