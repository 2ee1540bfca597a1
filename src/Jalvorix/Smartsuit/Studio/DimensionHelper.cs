/*
 * Drives a body-dimension view from a table of entries, each naming the rulers to show for a
 * dimension, a camera target, a yaw for the avatar pivot and an optional pose. ShowIndicator looks
 * an entry up, hides every ruler, shows its 2D and/or 3D ruler and sets the rotation and camera
 * targets. LateUpdate then eases the pivot and camera toward those targets each frame. Setting
 * snapZoom makes the next LateUpdate jump straight to the targets, after which it is cleared. A
 * context-menu action remaps entries from the rootA hierarchy to same-named transforms under
 * rootB.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class DimensionHelper : MonoBehaviour, IHaveSerializedProperty
    {
        public Animator animator;
        public Transform pivot;

        [Serializable]
        public struct TransformPair
        {
            public JalvorixAvatarPoseAsset overridePose;
            public BodyModel.Dimension dimension;
            public Transform WorldRuler;
            public Transform A;
            public Transform B;
            public float targetRotation;
            public UIRuller.Straightness Constrain;
            public bool tpose;
            public float zoom;
            public Model displayModel;
            public Transform targetCamera;
            
        }

        public enum Model
        {
            Any,
            Newton,
            Skeleton
        }
        [ArrayElementTitle("dimension")]
        public TransformPair[] Pairs;

        public bool rulers3D = true;
        public bool rulers2D = false;

        public float fieldOfViewMultiplier = 30;
        public float speed = 10;
        public float dragSpeed = 1;

        public BodyDimensionsPanel panel;

        /// <summary>
        /// Camera position target from the last shown entry; while null the camera is not moved.
        /// </summary>
        Transform _cameraTarget;
        private float targetRotation;
        public bool doZoom = false;
        public float flooroffset = 0.1f;
        private Vector3 startPos;
        public Camera cam; 

        public ActorPoser[] actorposers;
        public ScaleAvatar[] scaleavatars;
        
        public int _currrentAvatar = 0;
        /// <summary>
        /// One-frame flag: the next LateUpdate moves the pivot and camera all the way instead of
        /// easing.
        /// </summary>
        bool snapZoom = false;

        /// <summary>
        /// Filled on the first clear and reused afterwards; see ClearWorldRulers.
        /// </summary>
        RulerRules[] _rulers = null;

        public Transform rootA;
        public Transform rootB;

        private void SetPose(BalancedAvatar.AvatarPose newpose)
        {
            foreach (var actorposer in actorposers)
            {
                actorposer.SetPose(newpose);
            }
        }

        private void AssumeTpose()
        {
		
            foreach (var actorposer in actorposers)
            {
                actorposer.AssumeTpose();
            }
            
        }

        public void Center()
        {
            foreach (var actorposer in actorposers)
            {
                actorposer.Center();
            }
            snapZoom = true;
            
        }

        public int currentAvatar
        {
            get
            {
                // The getter writes the clamped value back, so an out-of-range field is corrected
                // on read.
                _currrentAvatar = Mathf.Clamp(_currrentAvatar, 0, actorposers.Length);
                return _currrentAvatar;
            }
            set
            {
                _currrentAvatar = Mathf.Clamp(value, 0, actorposers.Length);
            }
        }

        public void setBodyModel(BodyModel bodyModel)
        {
            foreach (var caller in scaleavatars)
            {
                caller.AvatarBodyModel = bodyModel;
                // Refresh follows the assignment so each scaler works from the new model.
                caller.Refresh();
            }
        }

        // Use this for initialization
        void Start () {
		
            if (!animator)
            {
                animator = this.GetComponentPerformance<Animator>();
            }

            if (panel == null)
            {
                panel = FindObjectOfType<BodyDimensionsPanel>();
            }

            // Starts with every world ruler hidden, and this first call fills the ruler cache
            // while the rulers are still active.
            ClearWorldRulers();
        }



        private void LateUpdate()
        {
            float newTarget = pivot.eulerAngles.y;

            // LerpAngle clamps its factor to 0..1 and wraps across 360 degrees, so 100 reaches the
            // target in one frame. With speed 10 at 60 fps the factor is about 0.17, covering
            // roughly a sixth of the remaining angle each frame.
            newTarget = Mathf.LerpAngle(newTarget, targetRotation, snapZoom ? 100 : speed * Time.deltaTime);

            // Only yaw is kept; any pitch or roll on the pivot is reset to zero.
            pivot.eulerAngles = new Vector3(0,newTarget,0);
            
            // The camera moves only when zooming is enabled and both a camera and a target exist.
            if (doZoom && cam && _cameraTarget)
            {
                    cam.transform.localPosition = Vector3.Lerp(cam.transform.localPosition,_cameraTarget.localPosition, snapZoom ? 100 : speed * Time.deltaTime);
            }

            snapZoom = false;
        }

        public void ClearIndicators()
        {
            this.panel.ruller.Show(-1);
        }

        public void ClearWorldRulers()
        {
            if (_rulers == null || _rulers.Length == 0)
            {
                // GetComponentsInChildren without includeInactive skips inactive objects, so a
                // query made after the rulers were hidden would find none. The array is therefore
                // cached and queried again only while it is empty.
                this._rulers = transform.GetComponentsInChildren<RulerRules>();
            }

            foreach (var ruler in _rulers)
            {
                ruler.gameObject.SetActive(false);
            }
            
        }

        public void ActivateRuller(TransformPair pair)
        {
            this.panel.ruller.setTargets(pair.A,pair.B,pair.Constrain);
        }

        public void ShowBody()
        {
            ShowIndicator(BodyModel.Dimension.BODY_HEIGHT);
        }
        
        public void ShowHand()
        {
            ShowIndicator(BodyModel.Dimension.HAND_WIDTH);
        }

        /// <summary>
        /// Passing false for changeRotation keeps the current yaw target, such as one set by
        /// dragging.
        /// </summary>
        public void ShowIndicator(BodyModel.Dimension dimension, bool changeRotation = true)
        {
            
            TransformPair pair = this.getPair(dimension);
            
            // getPair's fallback entry has neither A nor WorldRuler set, so an unknown dimension
            // ends in the log branch.
            if (pair.A || pair.WorldRuler)
            {
                //disable exsisting ruler
                ClearWorldRulers();
                ClearIndicators();
                
                if (this.rulers2D)
                {
                    this.ActivateRuller(pair);
                }

                if (this.rulers3D)
                {
                    if (pair.WorldRuler) pair.WorldRuler?.gameObject.SetActive(true);
                }
                
                _cameraTarget =  pair.targetCamera;

                if (changeRotation)
                {
                    this.targetRotation = pair.targetRotation;
                }

                // An override pose takes precedence over the tpose flag; with neither, the actors
                // keep their current pose.
                if (pair.overridePose)
                {
                    SetPose(pair.overridePose.pose);
                }
                else if(pair.tpose)
                {
                    AssumeTpose();
                }
                
            }
            else
            {
                Debug.Log("Failed to ShowIndicator "+dimension);
            }
            // Set on both branches, so even a failed lookup snaps to the current targets on the
            // next frame.
            snapZoom = true;
        }

        /// <summary>
        /// The first entry with the dimension wins when there are duplicates. With no match, a
        /// blank entry tagged FACE_HEIGHT is returned, with every transform null.
        /// </summary>
        public TransformPair getPair(BodyModel.Dimension dim)
        {
            for (var i = 0; i < Pairs.Length; i++)
            {
                if (Pairs[i].dimension == dim)
                {
                    return Pairs[i];
                }
            }

            return new TransformPair()
            {
                dimension = BodyModel.Dimension.FACE_HEIGHT
            };
        }
        
        public void RotateDrag(PointerEventData eventData)
        {
            // Horizontal pointer movement turns the yaw target: dragging 5 units right with
            // dragSpeed 1 lowers it by 5 degrees, and snapZoom makes the pivot follow immediately.
            targetRotation -= eventData.delta.x * dragSpeed;
            snapZoom = true;
        }

        public Color AvatarColor { get; set; }
        
        /// <summary>
        /// Exposes this component itself as the serialized property, and SaveProperty has nothing
        /// to persist.
        /// </summary>
        public object Property
        {
            get { return this; }
        }
        GameObject IHaveSerializedProperty.gameObject { get { return base.gameObject; } }
        public void SaveProperty() { }  
        
        
        /// <summary>
        /// Breadth-first search that checks aParent itself first, so the shallowest transform whose
        /// name matches exactly is returned, or null when none does.
        /// </summary>
        public static Transform FindDeepChild(Transform aParent, string aName) 
        {
            Queue<Transform> queue = new Queue<Transform>();
            queue.Enqueue(aParent);
            while (queue.Count > 0)
            {
                var c = queue.Dequeue();
                if (c.name == aName)
                    return c;
                foreach(Transform t in c)
                    queue.Enqueue(t);
            }
            return null;
        }
        
        /// <summary>
        /// Editor action: each A or B lying under rootA is replaced by the transform of the same
        /// name under rootB. Transform.IsChildOf also counts rootA itself. Names without a match
        /// are logged, and the entry keeps its old transform.
        /// </summary>
        [ContextMenu("SwapRoot_A_to_B")]
        private void UpdateTransformPairNames()
        {
            for (int i = 0; i < Pairs.Length; i++)
            {
                if (Pairs[i].A.IsChildOf(rootA))
                {
                    Transform candidate = FindDeepChild(rootB, Pairs[i].A.name);

                    if (candidate)
                    {
                        Pairs[i].A = candidate;
                    }
                    else
                    {
                        Debug.Log("A not found "+Pairs[i].A.name);
                    }
                }
                
                if (Pairs[i].B.IsChildOf(rootA))
                {
                    Transform candidate = FindDeepChild(rootB, Pairs[i].B.name);

                    if (candidate)
                    {
                        Pairs[i].B = candidate;
                    }
                    else
                    {
                        Debug.Log("B not found "+Pairs[i].B.name);
                    }
                }
            }
        }
    }
}
