/*
 * Contract exposing a read-only string identifier for a face.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions.Face
{
    public interface IHaveFace
    {
        string FaceId { get; }
    }
}
