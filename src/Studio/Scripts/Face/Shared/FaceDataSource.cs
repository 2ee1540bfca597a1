/*
 * A ScriptableObject asset that stores Face entries and finds one by its faceId.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Face;
using UnityEngine;

namespace Studio.Scripts.Face.Shared
{
    [CreateAssetMenu(
        fileName = "FaceActionUnits.Asset",
        menuName = "Studio/Sources/Face/Faces",
        order = 10)]
    public class FaceDataSource : StudioDataSource<Studio.Scripts.Definitions.Face.Face>
    {
        /// <summary>
        /// Checks the entries in order and returns the first one whose faceId matches exactly, or
        /// the default value when none does.
        /// </summary>
        public Studio.Scripts.Definitions.Face.Face GetFace(string faceId)
        {
            return Data.FirstOrDefault(face => face.faceId == faceId);
        }
    }
}
