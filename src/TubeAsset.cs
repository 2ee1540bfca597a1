using System;
using UnityEngine;

/// <summary>
/// list of links to video 
/// </summary>
[CreateAssetMenu(fileName = "Tube.Asset", menuName = "Studio/Other/Youtube List", order = 2)]
public class TubeAsset : ScriptableObject
{
  /// <summary>
  /// video struct
  /// </summary>
  [Serializable]
  public struct YouTubeMovie
  {
    /// <summary>
    /// When set, this is shown in place of the video's own title.
    /// </summary>
    [Tooltip("Video Title override")] public string name;
    /// <summary>
    /// Only the bare video id is kept, not a full link.
    /// </summary>
    [Tooltip("Id only of video")] public string id;
    [Tooltip("Extra info for tool tip.")] public string info;
  }

  /// <summary>
  /// all available videos
  /// </summary>
  [Header("Youtube videos")] public YouTubeMovie[] list;
}
