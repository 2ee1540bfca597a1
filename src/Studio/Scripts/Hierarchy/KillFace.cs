/*
 * Removes from the serialized FaceDataSource the face exposed by the IFaceProvider that
 * GetComponentInParentPerformance finds for this object.
 */
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Face.Shared;
using UnityEngine;

namespace Studio.Scripts.Hierarchy {
    public class KillFace : MonoBehaviour {
        [SerializeField]
        private FaceDataSource _faces;

        public void RemoveFace() {
            _faces.Remove(this.GetComponentInParentPerformance<IFaceProvider>().Face);
        }
    }
}
