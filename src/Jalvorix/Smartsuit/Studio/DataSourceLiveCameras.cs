/*
 * Lists the cameras a user can pick: an Off entry, one live camera per webcam device with its
 * facing, and optionally one Playback entry. It follows the same rebuild rules as the audio
 * channel list: UpdateList remembers whether playback was present, rebuilds from
 * WebCamTexture.devices, re-adds playback at the end and notifies listeners.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [Serializable]
    public class LiveCamera : IValuable
    {
        public string name;

        public bool isFrontFacing;

        public bool isLive;

        public bool isPlayback;

        public bool isDummy => !this.isLive && !this.isPlayback;

        public string AsValue()
        {
            return this.name;
        }
        
        /// <summary>
        /// Cameras compare and hash by name alone, so two devices with the same name are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is LiveCamera)) return false;
            return AsValue() == ((LiveCamera)obj).AsValue();
        }

        public override int GetHashCode()
        {
            return AsValue().GetHashCode();
        }
    }

    [CreateAssetMenu(fileName = "LiveCameres.Asset", menuName = "Studio/Sources/Live Camera data", order = 10)]
    public class DataSourceLiveCameras : StudioDataSource<LiveCamera>
    {
        public const string cameraOffName = "Off";
        public const string playbackName = "Playback";

        /// <summary>
        /// Dropping playback first means the initial list holds only Off and the live devices.
        /// </summary>
        public override void Init()
        {
            this.RemovePlayBack();
            this.UpdateList();
        }

        [ContextMenu("UpdateCameraList")]
        public void UpdateList(bool addplayback = false)
        {
            // Read before the clear below, which would erase the playback entry; skipped when
            // addplayback already asks for one.
            bool hasPlayback = !addplayback && this.HasPlayBack();
            this._data.Clear();

            var cameraOff = new LiveCamera()
            {
                name = cameraOffName,
                isFrontFacing = true,
                isLive = false,
                isPlayback = false
            };

            // The Off entry is first and is marked front facing; live cameras follow in device
            // order.
            this._data.Add(cameraOff);

            foreach (var device in WebCamTexture.devices)
            {
                LiveCamera cameraLive = new LiveCamera();
                cameraLive.name = device.name;
                cameraLive.isFrontFacing = device.isFrontFacing;
                cameraLive.isLive = true;
                cameraLive.isPlayback = false;
                this._data.Add(cameraLive);
            }

            if (hasPlayback || addplayback) this.AddPlayBack();
            this.TriggerDataChange();
        }

        void AddPlayBack()
        {
            // Clearing any existing entry keeps a single Playback item.
            this.RemovePlayBack();

            var camera = new LiveCamera();
            camera.name = playbackName;
            camera.isFrontFacing = false;
            camera.isLive = false;
            camera.isPlayback = true;
            this._data.Add(camera);
        }

        bool HasPlayBack()
        {
            foreach (var data in this._data)
            {
                if (data.isPlayback)
                {
                    return true;
                }
            }

            return false;
        }

        public void RemovePlayBack()
        {
            this._data.RemoveAll(data => data.isPlayback);
        }


        public LiveCamera GetPlayback()
        {
            return this._data.FindLast(data => data.isPlayback);
        }
        
        public int GetLiveCount()
        {
            return this.Data.Count(c => c.isLive);
        }
    }
}
