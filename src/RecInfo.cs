using System.Collections.Generic;
using System.IO;
using System;
using System.Runtime.Serialization;
using Jalvorix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using Object = UnityEngine.Object;

/// <summary>
/// rec data normally for the recfile
/// </summary>
[Serializable]
[DataContract]
public class RecInfo
{
  public const string extension = ".srec";

  /// <summary>
  /// round about fix for json storage.
  /// </summary>
  [DataMember]
  public string basename;

  /// <summary>
  /// can be local full path.
  /// </summary>
  [NonSerialized] public string fullpath;

  /// <summary>
  /// what file version is it
  /// </summary>
  public string version;

  /// <summary>
  /// infomation about each suit in the recording
  /// </summary>
  [DataMember]
  public List<SSRInfo> ssrInfo = new List<SSRInfo>();

  /// <summary>
  /// props in the client that were recorded.
  /// </summary>
  public List<Jalvorix.Smartsuit.Studio.Prop> props = new List<Jalvorix.Smartsuit.Studio.Prop>();

  /// <summary>
  /// original data kept in memory, before serialization it going to private files
  /// </summary>
  public List<SSRInfo.VRTransform> VrData = new List<SSRInfo.VRTransform>();

  /// <summary>
  /// <para>internal use dictionary for ssrInfo list to query from suitname -> ssrinfo</para>
  /// </summary>
  private Dictionary<string, SSRInfo> suitToInfo = new Dictionary<string, SSRInfo>();

  /// <summary>
  /// Offsets of the data sections in a recording file, written as 8-byte longs.
  /// </summary>
  [Serializable]
  public struct FilePointers
  {
    //the original base implementation that all the older files use
    private const int POINTER_LENGTH = sizeof(long);
    private const int POINTER_COUNT_VERSION_13 = 3;
    private const int POINTER_COUNT_VERSION_14 = 4;

    public long pointer;
    public long suitData;
    public long binData;
    public long faceData;

    //FROM now on we will support an extended pointer data section in the file format.
    public long gloveData; // added in version 20 

    private static int GetPointerCount(byte version)
    {
      // From version 20 on a fourth pointer for glove data is stored; older files hold only three.
      return version >= 20 ? POINTER_COUNT_VERSION_14 : POINTER_COUNT_VERSION_13;
    }

    public static int GetPointerDataSize(byte version)
    {
      // Three pointers of 8 bytes give 24 bytes for files before version 20, and four give 32
      // after.
      return GetPointerCount(version) * POINTER_LENGTH;
    }

    public byte[] ToBytesArray(byte version)
    {
      byte[] tL = BitConverter.GetBytes(suitData);
      byte[] bL = BitConverter.GetBytes(binData);
      byte[] fL = BitConverter.GetBytes(faceData);

      // The size depends on the version, so gloveData is dropped for versions below 20.
      byte[] ret = new byte[GetPointerDataSize(version)];
      // Layout is suit, bin, face, then glove, each 8 bytes in host byte order.
      System.Buffer.BlockCopy(tL, 0, ret, 0, POINTER_LENGTH);
      System.Buffer.BlockCopy(bL, 0, ret, POINTER_LENGTH, POINTER_LENGTH);
      System.Buffer.BlockCopy(fL, 0, ret, 2 * POINTER_LENGTH, POINTER_LENGTH);
      if (version >= 20)
        System.Buffer.BlockCopy(BitConverter.GetBytes(gloveData), 0, ret, 3 * POINTER_LENGTH, POINTER_LENGTH);

      return ret;
    }

    public static FilePointers FromByteArray(byte[] data, int pointer, byte version)
    {
      // Reads from the start of data, so the caller must pass only the pointer section, at least
      // 24 or 32 bytes long.
      FilePointers ret = new FilePointers
      {
        suitData = BitConverter.ToInt64(data, 0 * POINTER_LENGTH),
        binData = BitConverter.ToInt64(data, 1 * POINTER_LENGTH),
        faceData = BitConverter.ToInt64(data, 2 * POINTER_LENGTH),
      };
      if (version >= 20)
      {
        ret.gloveData = BitConverter.ToInt64(data, 3 * POINTER_LENGTH);
      }
      // The pointer argument is kept as given and not read from the bytes.
      ret.pointer = pointer;
      return ret;
    }

    public override string ToString()
    {
      // gloveData is not printed.
      return $"P({pointer}, {suitData}, {binData}, {faceData})";
    }

    private static string BytesToReadable(byte[] bytes)
    {
      var res = "";
      for (var i = 0; i < bytes.Length; i++)
      {
        res += bytes[i].ToString();
      }

      res += $" ({bytes.Length}/{res.Length})";
      return res;
    }

    private static byte[] GetPartOfBytes(byte[] bytes, int startIndex, int count = POINTER_LENGTH)
    {
      var ret = new byte[count];
      for (var i = 0; i < count; i++)
      {
        ret[i] = bytes[startIndex + i];
      }
      return ret;
    }
  }

  public FilePointers pointers { get; set; }

  public Guid Guid { get; set; }

  public int Version { get; set; }

  public byte[] Hash { get; set; }

  public long LengthInBinaryFile { get; set; }

  /// <summary>
  /// Recordings of format version 18 and later support 8G.
  /// </summary>
  public bool Supports8G => Version >= 18;

  public string MetafilePath => fullpath + ".meta";

  /// <summary>
  /// GetInfoFromSuit
  /// </summary>
  /// <param name="suitname"></param>
  /// <returns></returns>
  public SSRInfo GetInfoFromSuit(string suitname)
  {
    // Reads only the lookup cache and throws if the suit was never added or looked up through
    // GetInfo.
    return suitToInfo[suitname];
  }

  /// <summary>
  /// <para>used for comparing if the </para>
  /// </summary>
  /// <param name="suitname"></param>
  /// <returns></returns>
  public bool HasSuitInfo(string suitname)
  {
    return suitToInfo.ContainsKey(suitname);
  }

  /// <summary>
  /// <para>used for comparing if the </para>
  /// </summary>
  /// <param name="suitname"></param>
  /// <returns></returns>
  public void AddSuitInfo(string suitname, SSRInfo info)
  {
    // Throws when the name is already present, and it does not add to the ssrInfo list.
    suitToInfo.Add(suitname, info);
  }

  /// <summary>
  /// <para>used for comparing if one pipe recording as the same suits to do the stitching</para>
  /// </summary>
  /// <param name="suitname"></param>
  /// <returns></returns>
  public bool HasInfo(string suitname)
  {
    // Looks up without creating, but can still add matches from the list to the cache.
    return GetInfo(suitname, false) != null;
  }

  /// <summary>
  /// GetInfo
  /// </summary>
  /// <param name="suitname"></param>
  /// <param name="autoCreate"></param>
  /// <returns></returns>
  public SSRInfo GetInfo(string suitname, bool autoCreate = true)
  {
    //slow: (should be needed)
    if (!suitToInfo.ContainsKey(suitname))
    {
      // Fills the cache from the list on a miss; if two entries share a name, Add throws on the
      // second.
      foreach (SSRInfo ssrInfo in this.ssrInfo)
      {
        if (ssrInfo.suitname == suitname)
        {
          suitToInfo.Add(suitname, ssrInfo);
        }
      }
    }

    //create the info if needed
    if (autoCreate && !suitToInfo.ContainsKey(suitname))
    {
      //create info
      suitToInfo.Add(suitname, AddInfo(suitname));
    }

    //return stored info.
    if (suitToInfo.ContainsKey(suitname))
    {
      return suitToInfo[suitname];
    }

    return null;
  }

  /// <summary>
  /// total count of frames
  /// </summary>
  public int FramesCount
  {
    get
    {
      // Suit frames take priority; tracker frames count only when there is no suit info.
      return ssrInfo.Count > 0 ? ssrInfo.MaxSlow(info => info.FramesCount) : VrData.Count;
    }
  }

  /// <summary>
  /// take the max
  /// </summary>
  public float Duration
  {
    get
    {
      if (ssrInfo.Count > 0)
      {
        return ssrInfo.MaxSlow(info => info.Duration);
      }
      // With two or fewer tracker frames the duration is reported as 0.
      if (VrData.Count > 2)
      {
        return VrData[VrData.Count - 1].timestamp - VrData[0].timestamp;
      }

      return 0;
    }
  }


  public string filename => Jalvorix.CrossPlatform.Filename(fullpath);

  /// <summary>
  /// calculate the timing of each of the suits -
  /// before saving.
  /// </summary>
  public void Calculate()
  {
    // All suits are synchronized to the longest duration, and only when there are more than two
    // frames.
    if (FramesCount > 2)
    {
      ssrInfo.ForEach((info) => { info.Synchronize(Duration); });
    }
  }

  /// <summary>
  /// store clones of the live props, marked as playback.
  /// </summary>
  public void SaveProps(IEnumerable<Jalvorix.Smartsuit.Studio.Prop> liveProps)
  {
    props.Clear();
    liveProps.ForeachAct(p =>
    {
      props.Add(p.Clone(true));
    });

    // The flag is set on the clones only, never on the live props.
    props.ForeachAct(p => p.IsPlayback = true);
  }

  /// <summary>
  /// Gets the tracking transformations at given time from VrData.
  /// </summary>
  /// <param name="time">Time.</param>
  public SSRInfo.VRTransform GetVRTransformAt(float time)
  {
    if (VrData != null && VrData.Count > 0)
    {
      int index = VrData.FindIndexApproximateBinarySearch(time);
      // The clamp keeps the search result within the list when the time is before the first frame
      // or after the last.
      index = UnityEngine.Mathf.Clamp(index, 0, VrData.Count - 1);
      return VrData[index];
    }
    else
    {
      return new SSRInfo.VRTransform();
    }
  }

  /// <summary>
  /// get index at time
  /// </summary>
  /// <param name="time"></param>
  /// <returns></returns>
  public int GetVrFrameAtTime(float time)
  {
    return VrData.FindIndexApproximateBinarySearch(time);
  }

  /// <summary>
  /// Gets the tracking transformations at given time from VrData. Transforms are lerped.
  /// </summary>
  /// <param name="time">Time.</param>
  public SSRInfo.VRTransform GetVRTransformsAtLerp(float time)
  {
    if (VrData.Count == 0)
      return new SSRInfo.VRTransform();

    // This index is not clamped like in GetVRTransformAt, so the search result must be a valid
    // index.
    var a = VrData.FindIndexApproximateBinarySearch(time);
    var b = a + 1;
    // On the last frame there is nothing to blend with, so that frame is returned as is.
    return b < VrData.Count
      ? SSRInfo.VRTransform.Lerp(VrData[a], VrData[b], time)
      : VrData[a];
  }

  /// <summary>
  /// Appends a VRTransform to VrData.
  /// </summary>
  /// <param name="timestamp">Timestamp.</param>
  /// <param name="trans">Transform.</param>
  public void AddVRs(float timestamp, SSRInfo.VRTransform trans)
  {
    SSRInfo.VRTransform item = new SSRInfo.VRTransform();
    item.timestamp = timestamp;
    // Each tracker is copied into a new item, so later changes to trans.trackers do not reach
    // VrData.
    for (int i = 0; i < item.trackers.Length; i++)
    {
      item.trackers[i] = trans.trackers[i];
    }
    VrData.Add(item);
  }

  /// <summary>
  /// Appends a VRTransform to VrData - in byte format
  /// </summary>
  /// <param name="source">Serialized transform.</param>
  public void AddVRs(byte[] source, bool readTrackingResults = true, bool readTrackerTypes = false)
  {
    VrData.Add(SSRInfo.VRTransform.FromBytes(source, readTrackingResults, readTrackerTypes));
  }

  /// <summary>
  /// Appends a VRTransform to VrData - in byte format
  /// </summary>
  /// <param name="source">Serialized transform.</param>
  public void AddVRsV9(byte[] source)
  {
    VrData.Add(SSRInfo.VRTransform.FromBytesV9(source));
  }

  private SSRInfo AddInfo(string suitname)
  {
    // Body model and ids come from the live actor when one exists; otherwise defaults are used.
    var liveobj = SuitDataRecorder.I.GetLiveActorByName(suitname);
    BodyModel bm;
    SmartsuitHubInfo sids;
    SmartsuitSensorsInfo ssens;
    if (liveobj)
    {
      bm = liveobj.GetComponentInChildrenPerformance<Jalvorix.Smartsuit.ScaleAvatar>().AvatarBodyModel.Clone();
      sids = liveobj.SuitIds;
      ssens = liveobj.SuitInfo;
      UnityEngine.Debug.Log("Got dimensions from avatar : " + bm.TotalHeight);
    }
    else
    {
      bm = BodyModel.Default();
      sids = new SmartsuitHubInfo();
      ssens = new SmartsuitSensorsInfo();
      UnityEngine.Debug.Log("Got dimensions from default : " + bm.TotalHeight);
    }
    SSRInfo info = new SSRInfo
    {
      basename = basename,
      parentConnection = liveobj ? liveobj.Parent.ElementUid : default,
      suitname = suitname,
      bodyModel = bm,
      suitIds = sids,
      sensorInfo = ssens
    };

    ssrInfo.Add(info);
    return info;
  }

  public void AddInfo(SSRInfo info)
  {
    ssrInfo.Add(info);
  }

  /// <summary>
  /// <para>create new instance</para>
  /// </summary>
  /// <param name="directory"></param>
  /// <param name="baseFileName"></param>
  /// <returns></returns>
  public static RecInfo Create(string directory, IEnumerable<Jalvorix.Smartsuit.Studio.Prop> props, string baseFileName = "take-1")
  {
    RecInfo info = new RecInfo();
    // The name is made unique in the directory, then the extension is stripped; Replace removes
    // every occurrence in the name, not only the ending.
    info.basename = CrossPlatform.MakeUniqueFileName(baseFileName, extension, directory).Replace(extension, "");
    info.fullpath = CrossPlatform.Path(directory, info.basename + extension);
    info.SaveProps(props);
    return info;
  }

  /// <summary>
  /// write to file if we were keeping all in memory.
  /// </summary>
  public void FlashToFile()
  {
    UnityEngine.Debug.Log("Flashing to file... " + basename);
    // Writes to the recorder's current directory, which may differ from fullpath.
    StudioSerializer_v1_2.WriteRecording(this, CrossPlatform.Path(SuitDataRecorder.I.GetDirectory, basename + extension));
  }

  /// <summary>
  /// get frame at time
  /// </summary>
  public int GetFrameByTime(float t)
  {
    if (ssrInfo.Count <= 0)
    {
      // With no suit info, frames are counted on the tracker data instead.
      return VrData.FindIndexApproximateBinarySearch(t);
    }
    return ssrInfo[0].GetFrameByTime(t);
  }

  /// <summary>
  /// <para>getter for querying file</para>
  /// </summary>
  /// <param name="path"></param>
  /// <returns></returns>
  public static RecInfo Load(string path)
  {
    if (File.Exists(path))
    {
      return NorreNix.StudioSerializer.ReadRecording(path);
    }

    // Returns null when the file is missing, so callers must check the result.
    return null;
  }
}
