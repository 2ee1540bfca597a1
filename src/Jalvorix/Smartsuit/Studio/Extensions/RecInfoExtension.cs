/*
 * Builds new recordings from an existing RecInfo and writes them next to the source file.
 * DuplicateFirstSuit copies every frame of the first suit twice, under the names "CP1" and "CP2".
 * ExtractSnip copies each suit between two times. Both then copy VR data and props, call Calculate
 * and write the result under a unique file name. GetInfo and AddInfo find or create the per-suit
 * SSRInfo that CopyFullInfo fills frame by frame.
 */
using Jalvorix.Smartsuit.Studio.Data;
using System.Text;
using Jalvorix.Smartsuit;
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Extensions

{
    public static class RecInfoExtension
    {
        /// <summary>
        /// Looks up suit info by copyName. It first registers any existing ssrInfo entry with that
        /// suitname, and only then creates a new one from copy when allowed. Returns null when none
        /// exists and creation is off.
        /// </summary>
        private static SSRInfo GetInfo(RecInfo rec, SSRInfo copy, string copyName, bool createIfNotFound = true)
        {
            if (!rec.HasSuitInfo(copyName))
            {
                foreach (var s in rec.ssrInfo)
                {
                    if (s.suitname == copyName)
                    {
                        rec.AddSuitInfo(copyName, s);
                    }
                }
            }
            if (createIfNotFound && !rec.HasSuitInfo(copyName))
            {
                rec.AddSuitInfo(copyName, AddInfo(rec, copy, copyName));
            }

            if (!rec.HasSuitInfo(copyName))
            {
                return null;
            }
            return rec.GetInfoFromSuit(copyName);
        }

        /// <summary>
        /// The new SSRInfo takes a Clone of the body model, while suitIds and sensorInfo are
        /// assigned directly; it is then appended to rec.ssrInfo.
        /// </summary>
        private static SSRInfo AddInfo(RecInfo rec, SSRInfo info, string copyName)
        {
            var bodyModel = info.bodyModel.Clone();
            var suitIds = info.suitIds;
            var sensorInfo = info.sensorInfo;
            SSRInfo newSsrInfo = new SSRInfo()
            {
                basename = rec.basename, 
                suitname = copyName, bodyModel = bodyModel,
                suitIds = suitIds, 
                sensorInfo = sensorInfo
            };
            rec.ssrInfo.Add(newSsrInfo);
            return newSsrInfo;
        }

        /// <summary>
        /// Copies frames startFrame through endFrame inclusive, then every T-pose. With an empty
        /// newSuitName the suit keeps its name and raw frames are passed on as they are.
        /// </summary>
        private static void CopyFullInfo(RecInfo rec, SSRInfo suit, int startFrame, int endFrame, string newSuitName = "")
        {
            var crucialSuitBytes = Encoding.ASCII.GetBytes(newSuitName);
            var target = GetInfo(rec, suit, string.IsNullOrEmpty(newSuitName) ? suit.suitname : newSuitName);
            for (int i = startFrame; i <= endFrame; i++)
            {
                target.AddHipPosition(suit.hipPositions[i]);
                byte[] sData;

                if (!string.IsNullOrEmpty(newSuitName))
                {
                    // Renamed copies get a fresh byte array whose first three bytes are the first
                    // three ASCII bytes of the new name, e.g. "CP1", so the name must have at
                    // least three characters.
                    sData = new byte[suit.rawData[i].Length];
                    System.Buffer.BlockCopy(suit.rawData[i], 0, sData, 0, suit.rawData[i].Length);
                    sData[0] = crucialSuitBytes[0];
                    sData[1] = crucialSuitBytes[1];
                    sData[2] = crucialSuitBytes[2];
                } else
                {
                    sData = suit.rawData[i];
                }

                target.AddRaw(sData);
                target.AddS(suit.sData[i]);
            }
            foreach (var pose in suit.tPoses)
            {
                target.AddTp(pose);
            }
        }

        /// <summary>
        /// Rebases VR frames to startTime: a frame stamped 2.5 with a startTime of 2.0 is added at
        /// 0.5. When startTime falls before the frame found for it, an interpolated frame is first
        /// added at time 0.
        /// </summary>
        private static void CopyVrData(RecInfo rec, RecInfo copy, float startTime, float endTime)
        {
            int fromFrame = copy.GetVrFrameAtTime(startTime);
            int endFrame = copy.GetVrFrameAtTime(endTime);

            if (startTime < copy.VrData[fromFrame].timestamp)
            {
                rec.AddVRs(0, copy.GetVRTransformsAtLerp(startTime));
            }

            // endFrame is exclusive here, and only frames strictly after startTime are taken.
            for (int i = fromFrame; i < endFrame; i++)
            {
                if (copy.VrData[i].timestamp > startTime)
                {
                    rec.AddVRs(copy.VrData[i].timestamp - startTime, copy.VrData[i]);
                }
            }
        }

        /// <summary>
        /// Copies all VR frames with their original timestamps.
        /// </summary>
        private static void CopyVrData(RecInfo rec, RecInfo copy)
        {
            for (int i = 0; i < copy.VrData.Count; i++)
            {
                rec.AddVRs(copy.VrData[i].timestamp, copy.VrData[i]);
            }
        }

        private static void CopyProps(RecInfo rec, RecInfo copy)
        {
            rec.SaveProps(copy.props);
        }

        public static RecInfo DuplicateFirstSuit(this RecInfo recInfo, string filename)
        {
            var rec = new RecInfo();
            var folder = Jalvorix.CrossPlatform.ParentFolder(recInfo.fullpath);
            rec.basename = Jalvorix.CrossPlatform.Purename(Jalvorix.CrossPlatform.MakeUniqueFileName(filename, ".srec", folder));
            
            // Indexes 0 through FramesCount - 1 cover every frame; the source must have at least
            // one suit.
            CopyFullInfo(rec, recInfo.ssrInfo[0], 0, recInfo.ssrInfo[0].FramesCount - 1, "CP1");
            CopyFullInfo(rec, recInfo.ssrInfo[0], 0, recInfo.ssrInfo[0].FramesCount - 1, "CP2");
            CopyVrData(rec, recInfo);
            CopyProps(rec, recInfo);
            
            rec.Calculate();
            rec.fullpath = Jalvorix.CrossPlatform.Path(folder, rec.basename + ".srec");
            new RecordingSerializer12().WriteRecording(rec, rec.fullpath);
            return rec;
        }

        /// <summary>
        /// Throws when end is not greater than start.
        /// </summary>
        public static RecInfo ExtractSnip(this RecInfo recInfo, string filename, float start, float end)
        {
            if (end <= start)
            {
                throw new UnityException("Start time must be lower than the end time");
            }

            var rec = new RecInfo();
            var folder = Jalvorix.CrossPlatform.ParentFolder(recInfo.fullpath);
            rec.basename = Jalvorix.CrossPlatform.Purename(Jalvorix.CrossPlatform.MakeUniqueFileName(filename, ".srec", folder));
            float suitStartTime = -1;
            
            foreach (var suit in recInfo.ssrInfo)
            {
                int fromFrame = suit.GetFrameByTime(start);
                // The sData value at the start frame becomes the VR start time. With several suits
                // the last suit's value is used; with no suits, -1 sends the code to the VR frame
                // lookup below.
                suitStartTime = suit.sData[fromFrame];
                int toFrame = suit.GetFrameByTime(end);
                CopyFullInfo(rec, suit, fromFrame, toFrame);
            }

            var vrStartTime = 0f;
            if (suitStartTime != -1)
            {
                vrStartTime = suitStartTime;
            } else
            {
                int fromVrFrame = recInfo.GetVrFrameAtTime(start);
                vrStartTime = recInfo.VrData[fromVrFrame].timestamp;
            }

            Debug.LogError($"Suit: {suitStartTime} - VP: {vrStartTime}");
            
            CopyVrData(rec, recInfo, vrStartTime, end);
            CopyProps(rec, recInfo);
            
            rec.Calculate();
            rec.fullpath = Jalvorix.CrossPlatform.Path(folder, rec.basename + ".srec");
            // Writes with StudioSerializer_v1_2, while DuplicateFirstSuit uses
            // RecordingSerializer12.
            StudioSerializer_v1_2.WriteRecording(rec, rec.fullpath);
            return rec;
        }
    }
}
