/*
 * Exports the animation of a plain transform hierarchy through a CloneExporter. Init walks the
 * hierarchy to the given depth and records each node with its starting local rotation and
 * position, plus unit scale. Clone hands those recorded values to the exporter as the reference
 * pose, and AddKeys keys the listed nodes against the target. Export writes the file at the frame
 * rate stored by Init, and the T-pose and skinned-mesh calls do nothing here.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Exporters
{
    public class FBXObjectExporter : LibraryExporter, IObjectExporter
    {
        protected Transform transform;
        /// <summary>
        /// Reference local rotations keyed by node name, captured once in Init.
        /// </summary>
        readonly Dictionary<string, Quaternion> lcr = new Dictionary<string, Quaternion>();

        readonly Dictionary<string, Vector3> lct = new Dictionary<string, Vector3>();

        /// <summary>
        /// Scale is recorded as one for every node, not as the node's actual scale.
        /// </summary>
        readonly Dictionary<string, Vector3> lcs = new Dictionary<string, Vector3>();
        readonly List<TransformRelative> toExport = new List<TransformRelative>();
        readonly List<Transform> ignore = new List<Transform>();
        float _fps;

        public virtual ExporterType Target => (ExporterType)100;

        public void Init(Transform target, int depth, float fps)
        {
            exporter = new global::CloneExporter(fps);
            transform = target;
            _fps = fps;
            using (var enumerator = new HierarchyRelativeEnumerator(transform, new List<Transform>(), depth).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var bone = enumerator.Current;
                    // Names are dictionary keys, so two nodes with the same name in the walked
                    // hierarchy make Add throw ArgumentException.
                    lcr.Add(bone.transform.name, bone.transform.localRotation);
                    lct.Add(bone.transform.name, bone.transform.localPosition);
                    lcs.Add(bone.transform.name, Vector3.one);
                    toExport.Add(bone);
                }
            }
        }

        public virtual void AddKeys(float time, int frame)
        {
            exporter.AddKeys(toExport, transform, "", time, CloneExportOptions.interpolationType);
        }

        public virtual void AddKeysTPose(float time)
        {
        }

        public void AddSkinnedMesh(string fbxNode, SkinnedMeshRenderer skinnedMesh)
        {
        }

        public virtual void Clone()
        {
            Debug.Log("Object Exporter Clonning: " + transform.name);
            exporter.Clone(toExport, lcr, lct, lcs);
        }

        public virtual void Export(string fullExportName)
        {
            Debug.Log("Object Exporter Exporting: " + transform.name);
            exporter.ExportFBX(fullExportName, CloneExportOptions.version.ToString(), CloneExportOptions.useUnroll
                , CloneExportOptions.useKeyReducer, CloneExportOptions.useResample, (int)_fps, (int)CloneExportOptions.format);
        }

        public virtual void Dispose()
        {
            exporter.Destroy();
        }
    }
}
