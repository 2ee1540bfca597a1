using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Networking;
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Sends simulated left and right glove frames into the glove data source every frame so the
/// pipeline runs without hardware.
/// </summary>
public class GloveDummyReciever : MonoBehaviour
{
    public DataSourceSmartGloves smartgloves;
    public SmartGlovesRaw rawGlove;

    [System.Serializable]
    public struct FakeGlove
    {
        public string gloveID;
        public bool right;
        public Transform presentation;
        public Transform[] Transforms;
        private SmartGloveSensor[] sensors;
        private Pose[] poses;
        public float size;
        /// <summary>
        /// Builds one raw frame from the scene transforms; sensor 0 is in world space and the
        /// others are relative to it.
        /// </summary>
        public SmartGlovesRaw fakedata()
        {
            // A size of zero falls back to 0.19, which also serves as the presentation's reference
            // scale.
            if(size == 0)
            {
                size = 0.19f;
            }

            if (presentation)
            {
                // Example: size 0.2 scales the model by 0.2 / 0.19, about 1.05.
                presentation.localScale = (Vector3.one * (size / 0.19f));
            }
            if (sensors == null || sensors.Length != Transforms.Length)
            {
                sensors = new SmartGloveSensor[Transforms.Length];
            }
            if (poses == null || poses.Length != Transforms.Length)
            {
                poses = new Pose[Transforms.Length];
            }
            for (int i = 0; i < Transforms.Length; i++)
            {
                // This is the rotation stored from the previous call, so gyro and acceleration
                // show change since that frame.
                Quaternion oldRotation = poses[i].rotation;
                Vector3 oldPosition = Transforms[i].position;
                Quaternion oldTransformRotation = Transforms[i].rotation;
                poses[i].position = Transforms[i].position;
                // Stores the live rotation for the next call; the reads above must capture the
                // previous values before this.
                poses[i].rotation = oldTransformRotation;


                if (i > 0)
                {
                    Quaternion rot = Quaternion.Inverse(Transforms[0].rotation);
                    sensors[i].position = rot * (oldPosition - Transforms[0].position);
                    sensors[i].rotation =  rot * oldTransformRotation;
                }
                else
                {
                    sensors[i].position = oldPosition;
                    sensors[i].rotation = oldTransformRotation;
                }
                sensors[i].id = i;
                sensors[i].data = 128;

                var diff = Quaternion.Inverse(oldRotation) * oldTransformRotation;

                sensors[i].gyro = new UnityEngine.Vector3(diff.x, diff.y, diff.z) + randomVector3 * 0.001f;
                sensors[i].acceleration = Quaternion.Inverse(oldRotation) * Vector3.up + randomVector3 * 0.01f;
            }

            // Ranges over 0..90 degrees with a period of about 3.14 seconds, overriding finger
            // sensors 1 to 5.
            float middleRot = (Mathf.Sin(Time.time * 2) * 0.5f + 0.5f) * 90;

            // Requires at least six transforms, or the array index goes out of range.
            sensors[4].rotation = Quaternion.Euler(middleRot, 0, 0);
            sensors[5].rotation = Quaternion.Euler(middleRot, 0, 0);
            sensors[3].rotation = Quaternion.Euler(middleRot, 0, 0);
            sensors[2].rotation = Quaternion.Euler(middleRot, 0, 0);
            sensors[1].rotation = Quaternion.Euler(middleRot, 0, 0);

            SmartGlovesRaw smartGloves = new SmartGlovesRaw();
            smartGloves.gloveID = gloveID;
            smartGloves.right = right;
            // Each frame gets its own copy, since recorders keep the frames they are given.
            smartGloves.Sensors = (SmartGloveSensor[]) sensors.Clone();
            smartGloves.timestamp = Time.time; // latest timestap
            return smartGloves;
        }
    }
    public FakeGlove[] FakeGloves;
    public FakeGlove LeftFakeGlove;
    public FakeGlove RightFakeGlove;

    public GameObject LeftHandTemplate;
    public GameObject RightHandTemplate;

    private static System.Random random = new System.Random();
    private static Vector3 randomVector3
    {
        get
        {
            // The static field is set at startup, so this null check only covers a cleared field.
            if (random == null)
            {
                random = new System.Random();
            }

            return new UnityEngine.Vector3(
                    (float)(random.NextDouble() * 2.0 - 1.0),
                    (float)(random.NextDouble() * 2.0 - 1.0),
                    (float)(random.NextDouble() * 2.0 - 1.0)
                    );
        }
    }
    private void Start()
    {
        // Clears any gloves left over so this component's fake IDs start new entries.
        smartgloves.Clear();
    }


    [Sirenix.OdinInspector.Button]
    private void Update()
    {
        // Rebuilt each frame from the two struct fields, so Inspector edits to those fields take
        // effect; the copies are written back after the loop so the fields keep the sensor arrays
        // that fakedata creates.
        FakeGloves = new FakeGlove[] {
            LeftFakeGlove, 
            RightFakeGlove
        };
        var gloveCount = FakeGloves.Length;
        for (var gloveIndex = 0; gloveIndex < gloveCount; ++gloveIndex)
        {
            rawGlove = FakeGloves[gloveIndex].fakedata();
            rawGlove.timestamp = UnityEngine.Time.time;

            // Add this glove data frame to the list of glove data frames
            var glove = smartgloves.FindByStringValue(rawGlove.gloveID);
            if (glove == null)
            {
                // if glove id is unknown then create a new glove
                glove = new SmartGloves(rawGlove);
                glove.IsLive = true;

                // The template side follows the raw frame's flag, so each side needs its template
                // assigned.
                var template = rawGlove.right ? RightHandTemplate.transform : LeftHandTemplate.transform;
                glove.SetBoneBase(template);
                smartgloves.Add(glove);
            }

            glove.Size = FakeGloves[gloveIndex].size;

            glove.RawData = rawGlove;

            // When a new dataframe is received the glove is set as updated so the connection status
            // displays correctly in the 3dview.
            glove.sensorsHasPosition = true;
            glove.IsLive = true;
            

            if (!glove.IsPosed)
            {
                glove.PoseHandSkeleton();
            }

            onSmartGlovesReceived?.Invoke(glove);
        }
        LeftFakeGlove = FakeGloves[0];
        RightFakeGlove = FakeGloves[1];
    }

    [SerializeField]
    UnitySmartGlovesEvent onSmartGlovesReceived;
}
