/*
 * Lists the audio channels a user can pick: an Off entry, one live channel per microphone device,
 * and optionally a single Playback entry. SelectableAudioChannel carries live and playback flags,
 * a value used for equality and hashing, and factory properties. DataSourceAudioChannels rebuilds
 * its list from the current device set, keeps whether a playback entry existed across rebuilds,
 * and notifies listeners after each rebuild.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// A channel that is neither live nor playback is the dummy, which is what the Off entry is.
    /// </summary>
    [Serializable]
    public class SelectableAudioChannel : IValuable
    {
        public string name;

        public bool isLive;

        public bool isPlayback;

        public bool isDummy => !this.isLive && !this.isPlayback;

        public string AsValue()
        {
            // Live names have their first 10 characters dropped and surrounding brackets and
            // spaces trimmed; a name shorter than 10 is kept as it is.
            if (this.isLive && this.name.Length >= 10) return this.name.Remove(0, 10).Trim(new char[] { '(', ' ', ')' });
            return this.name;
        }

        public static SelectableAudioChannel MicrophoneOne
        {
            get
            {
                var ac = new SelectableAudioChannel();
                ac.name = "";
                ac.isLive = true;
                ac.isPlayback = false;
                return ac;
            }
        }

        public static SelectableAudioChannel Playback
        {
            get
            {
                var ac = new SelectableAudioChannel();
                ac.name = "Playback";
                ac.isLive = false;
                ac.isPlayback = true;
                return ac;
            }
        }

        /// <summary>
        /// Equality and hashing both go through AsValue, so two live channels whose names match
        /// after the dropped prefix count as the same channel.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is SelectableAudioChannel)) return false;
            return AsValue() == ((SelectableAudioChannel)obj).AsValue();
        }

        public override int GetHashCode()
        {
            return AsValue().GetHashCode();
        }
    }

    [CreateAssetMenu(fileName = "AudioChannels.Asset", menuName = "Studio/Sources/Audio channels data", order = 12)]
    public class DataSourceAudioChannels : StudioDataSource<SelectableAudioChannel>
    {
        public const string audioOffName = "Off";
        public const string playbackName = "Playback";

        /// <summary>
        /// Playback is removed before the rebuild so UpdateList sees none, and the fresh list holds
        /// only Off and the devices.
        /// </summary>
        public override void Init()
        {
            this.RemovePlayBack();
            this.UpdateList();
        }


        [ContextMenu("UpdateAudioList")]
        public void UpdateList(bool addplayback = false)
        {
            // Playback presence is captured before the list is cleared, since the clear would lose
            // it; when addplayback is set the check is skipped because the entry is added anyway.
            bool hasPlayback = !addplayback && this.HasPlayBack();
            this._data.Clear();

            var cameraOff = new SelectableAudioChannel()
            {
                name = audioOffName,
                isLive = false,
                isPlayback = false
            };

            // Off is added first so it sits at index 0 ahead of the devices, and Playback, when
            // present, comes last.
            this._data.Add(cameraOff);

            foreach (var device in Microphone.devices)
            {
                SelectableAudioChannel audioLive = new SelectableAudioChannel();
                audioLive.name = device;
                audioLive.isLive = true;
                audioLive.isPlayback = false;
                this._data.Add(audioLive);
            }

            if (hasPlayback || addplayback) this.AddPlayBack();
            this.TriggerDataChange();
        }

        void AddPlayBack()
        {
            // Removing first keeps at most one playback entry.
            this.RemovePlayBack();

            var camera = new SelectableAudioChannel();
            camera.name = playbackName;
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


        public SelectableAudioChannel GetPlayback()
        {
            return this._data.FindLast(data => data.isPlayback);
        }

        /// <summary>
        /// Returns the last entry with neither flag, which after UpdateList is the Off entry.
        /// </summary>
        public SelectableAudioChannel GetOff()
        {
            return _data.FindLast(data => data.isDummy);
        }

        /// <summary>
        /// Returns the first microphone entry in device order, or null when the list has none.
        /// </summary>
        public SelectableAudioChannel GetFirstLive()
        {
            return this._data.Find(data => data.isLive);
        }

        public int GetLiveCount()
        {
            return this.Data.Count(a => a.isLive);
        }
    }
}
