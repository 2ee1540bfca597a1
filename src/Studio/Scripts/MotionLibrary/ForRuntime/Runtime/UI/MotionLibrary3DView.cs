/*
 * Renders a character model through its own camera into a render texture for UI previews, and
 * orbits that camera around a pivot that can follow the character's spine. Awake initializes once:
 * it clones the texture template, records the pivot and zoom that resets restore, and applies the
 * start state. UpdateCharacterModel swaps in a model and builds its HumanPoseHandler, and
 * UpdateHumanPose then writes clip curve values into that pose. Pose and camera-follow calls
 * return early until a model has been set.
 */
using System;
using System.Collections;
using UnityEngine;
using Jalvorix.MotionLibrary;
using Jalvorix.MotionLibrary.Models;
using Newtonsoft.Json.Linq;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
  [Serializable]
  public class MotionLibrary3DView : MonoBehaviour {
    public bool FollowCharacter = true;
    public bool StartDisabled = true;
    public bool ShowGridFloor = true;

    public float ZoomSpeed = 1f;
    /// <summary>
    /// Clamp range for the camera's local z, with x the minimum and y the maximum; with the
    /// default, -12 becomes -10 and 0 becomes -2.
    /// </summary>
    public Vector2 MinMaxZoomAmount = new Vector2(-10f, -2f);

    /// <summary>
    /// Template only; each view builds its own texture from it at start and on resize.
    /// </summary>
    [SerializeField] private RenderTexture renderToTexture;

    #region CAMERA

    public Camera RenderCamera;
    public Transform CameraPivot;

    public bool canRotate { get; private set; } = true;

    /// <summary>
    /// Pivot local position, rotation and camera local z recorded at initialization and restored by
    /// ResetCamera.
    /// </summary>
    private Vector3 initialCameraOffset;
    private Vector3 initialCameraRotation;
    private float initialCameraZoom;
    /// <summary>
    /// Set when a frame update is asked for while the object is inactive in the hierarchy; OnEnable
    /// runs the update then.
    /// </summary>
    private bool pendingUpdateFrame;

    /// <summary>
    /// Raised after a resize assigns the new texture and before the old one is destroyed, so
    /// listeners rebind first.
    /// </summary>
    public event EventHandler<EventArgs> onRenderTargetChanged;
    
    public RenderTexture renderTexture { get; private set; }

    #endregion

    #region CHARACTER MODEL

    public bool isActive { get; private set; }

    public Transform CharacterContainer;
    public Transform EnvironmentContainer;
    public Transform GridFloor;
    public Transform FloorContainer;

    protected GameObject Character { get; private set; }
    bool isInitialized;
    protected Animator characterAnimator;

    private HumanPoseHandler humanPoseHandler;
    private HumanPose humanPose;
    /// <summary>
    /// True when a parent has a MotionLibraryCharacterEntry; such views do their first frame update
    /// at initialization rather than after a model is set.
    /// </summary>
    private bool isCharacterModelPlaceholder;

    #endregion


    protected virtual void Awake() {
      Initialiaze();
    }

    protected virtual void OnEnable() {
      if (pendingUpdateFrame) {
        UpdateCameraFrameOnce();
        pendingUpdateFrame = false;
      }
    }

    protected virtual void OnCharacterChanged(GameObject characterModel) { }

    private void Initialiaze() {
      // Only the first successful call does the setup; a missing camera logs and returns before
      // the flag is set.
      if (isInitialized) return;

      if (RenderCamera == null) {
        Debug.LogError("No Camera assigned to MotionLibrary3DView", transform);
        return;
      }

      if (renderToTexture != null) {
        renderTexture = new RenderTexture(renderToTexture);
        RenderCamera.targetTexture = renderTexture;
      }

      initialCameraOffset = CameraPivot.localPosition;
      initialCameraRotation = CameraPivot.localRotation.eulerAngles;
      initialCameraZoom = RenderCamera.transform.localPosition.z;
      isCharacterModelPlaceholder = GetComponentInParent<MotionLibraryCharacterEntry>() != null;
      ToggleActive(!StartDisabled);
      
      if (isCharacterModelPlaceholder) {
        UpdateCameraFrameOnce(!StartDisabled);
      }
      
      ToggleGridFloor(ShowGridFloor);
      // The model already under CharacterContainer becomes the character; GetChild(0) needs at
      // least one child here.
      Character = CharacterContainer.GetChild(0).gameObject;
      isInitialized = true;
    }

    #region CAMERA 

    // CAMERA 
    private float ThresholdCheckValue(Quaternion rotation, float change) {
      // Limits a pitch change so the pivot's pitch stays under 90 degrees either way. Example:
      // euler x 350 becomes -10; a change of -85 would reach -95, so it returns -(89.99 - 10) =
      // -79.99. Changes that stay within range pass unchanged.
      var angle = SanitizeAngle(rotation.eulerAngles.x);
      if (Mathf.Abs(angle + change) > 90) {
        var howMuchPossibleLeft = (89.99f - Mathf.Abs(angle));
        return howMuchPossibleLeft * Mathf.Sign(change);
      }

      return change;
    }

    private float SanitizeAngle(float a) {
      // Maps euler angles from 0..360 to the signed range, e.g. 350 to -10.
      if (a > 180) return a - 360f;
      else if (a < -180) return a + 360f;
      return a;
    }


    private IEnumerator UpdateCameraFrameOnceIE(bool enabled) {
      var enabledState = isActive;
      // Enables camera and environment without recording isActive, so even a view meant to stay
      // off renders.
      ToggleActive(true, false);
      UpdateCameraPosition();
      // Two frames with the camera on let the render texture receive the new view before the
      // requested state applies.
      yield return null;
      yield return null;
      ToggleActive(enabled);
    }

    private void SetZoomLevel(float zoomVal) {
      var localPos = RenderCamera.transform.localPosition;
      zoomVal = Mathf.Clamp(zoomVal, MinMaxZoomAmount.x, MinMaxZoomAmount.y);
      RenderCamera.transform.localPosition = new Vector3(localPos.x, localPos.y, zoomVal);
    }

    public void SetFollowCharacter(bool follow) {
      FollowCharacter = follow;
    }

    public void UpdateCameraPosition() {
      if (characterAnimator == null) {
        return;
      }

      if (FollowCharacter) {
        var spine = characterAnimator.GetBoneTransform(HumanBodyBones.Spine).position;
        // Within 3 units the pivot moves 80 percent of the gap per call, so a pivot 1 unit away
        // ends 0.2 away; larger gaps snap straight to the spine.
        if (Vector3.Distance(CameraPivot.position, spine) < 3f) {
          CameraPivot.position = Vector3.Lerp(CameraPivot.position, spine, 0.8f);
        }
        else {
          CameraPivot.position = spine;
        }
      }

      var spinePosition = characterAnimator.GetBoneTransform(HumanBodyBones.Spine).position;

      // The floor tracks the spine horizontally but keeps its own height.
      FloorContainer.transform.position =
        new Vector3(spinePosition.x, FloorContainer.position.y, spinePosition.z);
    }

    public void ResetCamera() {
      CameraPivot.localPosition = initialCameraOffset;
      CameraPivot.localRotation = Quaternion.Euler(initialCameraRotation);
      SetZoomLevel(initialCameraZoom);
    }

    public void ResetFloor() {
      FloorContainer.transform.position = new Vector3(0, FloorContainer.position.y, 0);
    }

    public void ResizeRenderTarget(Vector2 size) {
      // Zero or negative sizes are ignored and the current texture stays.
      if (size.x <= 0 || size.y <= 0) return;

      var previousTexture = renderTexture;
      renderTexture = new RenderTexture(renderToTexture);
      renderTexture.width = (int)size.x;
      renderTexture.height = (int)size.y;
      RenderCamera.targetTexture = renderTexture;
      onRenderTargetChanged?.Invoke(this, EventArgs.Empty);
      if (previousTexture != null) {
        previousTexture.Release();
        Destroy(previousTexture);
      }
    }
    
    public void UpdateCameraFrameOnce() {
      UpdateCameraFrameOnce(isActive);
    }

    public void UpdateCameraFrameOnce(bool enabled) {
      if (gameObject.activeInHierarchy) {
        StartCoroutine(UpdateCameraFrameOnceIE(enabled));
        return;
      }
      // Only the flag is stored, not the requested state; OnEnable later refreshes with whatever
      // isActive holds at that time.
      pendingUpdateFrame = true;
    }

    public void RotateCameraAroundPivot(Vector3 angle) {
      // Blocked while the view is inactive, since ToggleActive also sets canRotate.
      if (!canRotate) {
        return;
      }

      if (CameraPivot == null) return;

      // Pitch passes through the threshold and rotates in local space; yaw rotates in world space,
      // so it turns around world up whatever the pitch. The input's z is ignored.
      var tempAngle = new Vector3(ThresholdCheckValue(CameraPivot.localRotation, angle.x), 0f, 0f);
      var tempAngle2 = new Vector3(0f, angle.y, 0f);

      CameraPivot.Rotate(tempAngle, Space.Self);
      CameraPivot.Rotate(tempAngle2, Space.World);
    }

    public void ZoomCamera(float increaseAmount) {
      // Adds the scaled scroll to the current local z and clamps the result: at speed 1, -3 plus 2
      // gives -1, clamped to -2.
      SetZoomLevel(RenderCamera.transform.localPosition.z + (increaseAmount * ZoomSpeed));
    }

    public void ToggleActive(bool enable) {
      ToggleActive(enable, true);
    }

    public void ToggleActive(bool enable, bool alsoSetState = true) {
      // With alsoSetState false only the visible state changes; the frame coroutine uses this to
      // show the view temporarily.
      if (alsoSetState) isActive = enable;

      EnvironmentContainer.gameObject.SetActive(enable);
      ToggleRendering(enable);
      ToggleRotation(enable);
    }

    public void ToggleRendering(bool render) {
      RenderCamera.enabled = render;
    }

    public void ToggleGridFloor(bool enable) {
    }

    public void ToggleRotation(bool enable) {
      canRotate = enable;
    }

    #endregion

    #region CHARACTER MODEL

    public void UpdateCharacterModel(GameObject characterModel) {
      CameraPivot.localPosition = initialCameraOffset;

      if (Character != null) Destroy(Character);

      // worldPositionStays false keeps the prefab's local transform relative to
      // CharacterContainer.
      Character = Instantiate(characterModel, CharacterContainer, false);
      
      MotionLibraryHelperFunctions.ApplyLayerToSelfAndChildren(Character, 9);
      
      // The model needs an Animator with an avatar on its root for the pose handler.
      characterAnimator = Character.GetComponent<Animator>();
      humanPoseHandler = new HumanPoseHandler(characterAnimator.avatar, characterAnimator.transform);
      ResetCharacter();
      ResetCamera();
      ResetFloor();
      UpdateCameraPosition();

      if (!isCharacterModelPlaceholder) {
        UpdateCameraFrameOnce(!StartDisabled);
      }
      OnCharacterChanged(Character);
    }

    internal void UpdateHumanPose(AnimationPlaceholder placeholder, float time) {
      if (humanPoseHandler == null) return;

      // Starts from the current pose, so muscles with no curve in the clip keep their values.
      humanPoseHandler.GetHumanPose(ref humanPose);

      var muscleNames = HumanTrait.MuscleName;
      // Root position and rotation start at zero and identity and are filled component by
      // component from RootT and RootQ curves; components absent from the clip keep those
      // defaults.
      var bodyPosition = Vector3.zero;
      var bodyRotation = Quaternion.identity;

      foreach (var pair in placeholder.curveBindings) {
        var propertyName = pair.binding.propertyName;
        var val = pair.curve.Evaluate(time);

        // Standard muscle names index humanPose.muscles directly; other names go to the root and
        // finger cases.
        var muscleId = Array.IndexOf(muscleNames, propertyName);
        if (muscleId < 0) {
          switch (propertyName) {
            case "RootT.x":
              bodyPosition.x = val;
              break;
            case "RootT.y":
              bodyPosition.y = val;
              break;
            case "RootT.z":
              bodyPosition.z = val;
              break;
            case "RootQ.x":
              bodyRotation.x = val;
              break;
            case "RootQ.y":
              bodyRotation.y = val;
              break;
            case "RootQ.z":
              bodyRotation.z = val;
              break;
            case "RootQ.w":
              bodyRotation.w = val;
              break;
            default:
              var fingerIndex = FingerIndex(propertyName);
              // FingerIndex gives -1 for unknown names; only indexes above zero are written.
              if (fingerIndex > 0) {
                humanPose.muscles[fingerIndex] = val;
              }

              break;
          }
        }
        else {
          humanPose.muscles[muscleId] = val;
        }
      }

      humanPose.bodyPosition = bodyPosition;
      humanPose.bodyRotation = bodyRotation;
      humanPoseHandler.SetHumanPose(ref humanPose);
    }

    /// <summary>
    /// Maps finger curve names to humanPose.muscles indices, 55 to 74 for the left hand and 75 to
    /// 94 for the right, thumb through little finger; unknown names give -1.
    /// </summary>
    private int FingerIndex(string name) {
      switch (name) {
        case "LeftHand.Thumb.1 Stretched":
          return 55;

        case "LeftHand.Thumb.Spread":
          return 56;

        case "LeftHand.Thumb.2 Stretched":
          return 57;

        case "LeftHand.Thumb.3 Stretched":
          return 58;

        case "LeftHand.Index.1 Stretched":
          return 59;

        case "LeftHand.Index.Spread":
          return 60;

        case "LeftHand.Index.2 Stretched":
          return 61;

        case "LeftHand.Index.3 Stretched":
          return 62;

        case "LeftHand.Middle.1 Stretched":
          return 63;

        case "LeftHand.Middle.Spread":
          return 64;

        case "LeftHand.Middle.2 Stretched":
          return 65;

        case "LeftHand.Middle.3 Stretched":
          return 66;

        case "LeftHand.Ring.1 Stretched":
          return 67;

        case "LeftHand.Ring.Spread":
          return 68;

        case "LeftHand.Ring.2 Stretched":
          return 69;

        case "LeftHand.Ring.3 Stretched":
          return 70;

        case "LeftHand.Little.1 Stretched":
          return 71;

        case "LeftHand.Little.Spread":
          return 72;

        case "LeftHand.Little.2 Stretched":
          return 73;

        case "LeftHand.Little.3 Stretched":
          return 74;

        case "RightHand.Thumb.1 Stretched":
          return 75;

        case "RightHand.Thumb.Spread":
          return 76;

        case "RightHand.Thumb.2 Stretched":
          return 77;

        case "RightHand.Thumb.3 Stretched":
          return 78;

        case "RightHand.Index.1 Stretched":
          return 79;

        case "RightHand.Index.Spread":
          return 80;

        case "RightHand.Index.2 Stretched":
          return 81;

        case "RightHand.Index.3 Stretched":
          return 82;

        case "RightHand.Middle.1 Stretched":
          return 83;

        case "RightHand.Middle.Spread":
          return 84;

        case "RightHand.Middle.2 Stretched":
          return 85;

        case "RightHand.Middle.3 Stretched":
          return 86;

        case "RightHand.Ring.1 Stretched":
          return 87;

        case "RightHand.Ring.Spread":
          return 88;

        case "RightHand.Ring.2 Stretched":
          return 89;

        case "RightHand.Ring.3 Stretched":
          return 90;

        case "RightHand.Little.1 Stretched":
          return 91;

        case "RightHand.Little.Spread":
          return 92;

        case "RightHand.Little.2 Stretched":
          return 93;

        case "RightHand.Little.3 Stretched":
          return 94;

        default:
          return -1;
      }
    }

    public void ResetCharacter() {
      if (Character != null) Character.transform.localPosition = Vector3.zero;
    }

    #endregion
  }
}
