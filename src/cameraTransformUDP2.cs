using Jalvorix;
using UnityEngine;

/// <summary>
/// listener class
/// </summary>
public class cameraTransformUDP2 : MonoBehaviour
{
  /// <summary>
  /// reference for the udp listener
  /// </summary>
  public UDPreceiverST2 UDP;

  /// <summary>
  /// push to other camera.
  /// </summary>
  public bool copyPoseToCam;

  private Vector3 offset;

  void Start()
  {
  }

  void LateUpdate()
  {
    //lerp data:
    if (copyPoseToCam)
    {
      // The pose is copied as received every frame after Update, with no smoothing or offset.
      transform.position = UDP.getPosition();
      // The received rotation is treated as Euler angles in degrees.
      transform.rotation = Quaternion.Euler(UDP.getRotation());
    }
  }
}
