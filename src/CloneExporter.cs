using System;
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class CloneExporter
{                                                                                                                                                                                           
    //FBX SDK expects, and uses meters
    //Export works under centimeter scale, so this converts to it
    //This will alter troslations, skeleton settings and mesh transforms
    private const double UnitScaleFactor = 100.0;

    private const string libName = "FbxLibrary";

    [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr CloneAnimator_New(double fps);

    [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
    private static extern void CloneAnimator_SetNode(IntPtr cl, StringBuilder parentName, StringBuilder nodeName, double[] translation, double[] rotation, double[] scale, int boneType);
    
    [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
    private static extern void CloneAnimator_AddKey(IntPtr cl, StringBuilder nodeName, double time, double[] translation, double[] rotation, double[] scale, int interpolationType, bool applyTranslation, bool applyRotation, bool applyScale);
    
    [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
    private static extern void CloneAnimator_Export(IntPtr cl, int fileFormat, StringBuilder filename, StringBuilder fileVersion, bool useUnroll, bool useKeyReducer, bool useResampler, int fps);
    
    
    [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
    private static extern int CloneAnimator_ExportBVH(IntPtr cl, StringBuilder nodeName, double spf, StringBuilder filename, int positionLevel);
    
    [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
    private static extern void CloneAnimator_Destroy(IntPtr cl);
    
    [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
    private static extern int TestInt();

    [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
    private static extern void CloneAnimator_CreateHead(IntPtr cl, StringBuilder sourcePath, StringBuilder nodeName);

    [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
    private static extern void CloneAnimator_AddBlendAnimation(IntPtr cl, StringBuilder nodeName, StringBuilder blendName, float time, float value);

    [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
    private static extern void CloneAnimator_CreateHeadAtNode(IntPtr cl, StringBuilder sourceFilePath, StringBuilder parentName, StringBuilder nodeName);

    
    
    [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
    private static extern void CloneAnimator_CreateTriangleMeshAtNode(
        IntPtr fbxScene,
        int noControlPoints,
        double[] controlPoints,
        int noTriangles,
        int[] triangleVertexToControlPointMap,
        StringBuilder nodeName
    );

    /// <summary>
    /// Declaration, type, code adopted from FbxFile FbxLayerElement.h file.
    /// Keys defined in EMappingMode
    /// </summary>
    private enum FbxLayerElement_EMappingMode
    {
        eNone,
        eByControlPoint,
        eByPolygonVertex,
        eByPolygon,
        eByEdge,
        eAllSame
    };
    /// <summary>
    /// Declaration, type, code adopted from FbxFile FbxLayerElement.h file.
    /// Keys defined in EReferenceMode
    /// </summary>
    private enum FbxLayerElement_EReferenceMode
    {
        eDirect,
        eIndex,
        eIndexToDirect
    };

    [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
    private static extern void CloneAnimator_AppendNormalsToMeshAtNode(
        IntPtr fbxScene,
        StringBuilder nodeName,
        FbxLayerElement_EMappingMode mappingMode,
        FbxLayerElement_EReferenceMode referenceMode,             
        int noNormals,
        double[] normals,
        int[] referenceMap
    );

    [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
    private static extern void CloneAnimator_AppendUVToMeshAtNode(
        IntPtr fbxScene,
        StringBuilder nodeName,
        FbxLayerElement_EMappingMode mappingMode,
        FbxLayerElement_EReferenceMode referenceMode,
        int noTextureCoords,
        double[] textureCoords,
        int[] referenceMap
    );
    
    /// <summary>
    /// Declaration, type, code adopted from FbxFile FbxSkeleton.h file.
    /// Keys defined in EType
    /// </summary>
    private enum FbxSkeleton_EType
    {
        eRoot,
        eLimb,
        eLimbNode,
        eEffector
    };
        
    [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
    private static extern void CloneAnimator_SetSkeletonAtNode(
        IntPtr fbxScene,
        StringBuilder nodeName,
        double[] pos,
        double[] rot,
        double[] scale,
        FbxSkeleton_EType boneType,
        double skeletonSize
    );
    
    [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
    private static extern void CloneAnimator_AppendSkinningToMeshAtNode(
        IntPtr fbxScene,
        StringBuilder nodeName,
        int noClusters,
        StringBuilder[] boneNames,
        int[] weightCounts,
        int[] controlPointIndex,
        double[] weights
    );
    
    [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
    private static extern void CloneAnimator_CreateBindPoseForMesh(
        IntPtr fbxScene,
        StringBuilder meshNodeName,
        int noBones,
        StringBuilder[] boneNodeNames
    );

    /// <summary>
    /// Does the library exist?
    /// </summary>
    /// <returns></returns>
    public static bool LibraryExists()
    {
        // The library counts as present only if its test function returns exactly 1. If the
        // library cannot be loaded, the call throws instead of returning false.
        int result = TestInt();
        return result == 1;
    }

    /// <summary>
    /// Testing the class...
    /// </summary>
    /// <returns></returns>
    public static bool TestAnimatorClass()
    {
        // Passes the unit scale factor where the constructor passes a frame rate, then destroys
        // the instance immediately.
        IntPtr p = CloneAnimator_New(CloneExporter.UnitScaleFactor);
        CloneAnimator_Destroy(p);
        return true;
    }

    /// <summary>
    /// Bone type for the cloning
    /// </summary>
    public enum BoneType
    {
        NONE,
        ROOT,
        LIMP
    }
    
    private string filename = "clone.clone";

    private IntPtr instance;
    private bool printToFile;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="fps">Frame rate</param>
    /// <param name="printToFile">Do you want to print output to out file?</param>
    /// <param name="filename">Filename for fbx</param>
    public CloneExporter(double fps, bool printToFile = false, string filename = "clone.clone")
    {
        Debug.Log($"Initializing clone exporter with fps : {fps}");
        instance = CloneAnimator_New(fps);
        this.printToFile = printToFile;
        this.filename = filename;

        if (printToFile)
        {
            File.Create("clone.out");
        }

    }

    /// <summary>
    /// Writes the hierarchy, and the rest pose to the library.
    /// </summary>
    /// <param name="transforms"></param>
    /// <param name="lcr">Local(sic) Rotations of the object (euler angles)</param>
    /// <param name="lct">Local(sic) translations</param>
    /// <param name="lcs">Local(sic) Scales</param>
    public void Clone(IEnumerable<TransformRelative> transforms, Dictionary<string, Quaternion> lcr,
        Dictionary<string, Vector3> lct, Dictionary<string, Vector3> lcs)
    {
        // Each parent must be written before its children, because a node is attached by its
        // parent's name. Every transform name must exist as a key in all three dictionaries,
        // otherwise a KeyNotFoundException is thrown.
        foreach (var t in transforms)
        {
            // A root is written with an empty parent name. A non-root needs a parent transform.
            var parentName = new StringBuilder(t.isRoot ? "" : t.transform.parent.name);
            var name = new StringBuilder(t.transform.name);
            var translation = LclTranslation(lct[t.transform.name]);
            var rotation = LclRotation(lcr[t.transform.name]);
            var scale = LclScale(lcs[t.transform.name]);
            // The root flag overrides the transform's own bone type.
            var bType = t.isRoot ? (int) BoneType.ROOT : (int) t.boneType;
            // write data to clone
            CloneAnimator_SetNode(instance, parentName, name, translation, rotation, scale, bType);
        }
    }

    /// <summary>
    /// Exports clone to FBX
    /// </summary>
    /// <param name="filename">Filename to save the animation</param>
    /// <param name="fileVersion">Version of the FBX file</param>
    /// <param name="useUnroll">If you should use unroll filter</param>
    /// <param name="useKeyReducer">If you should use key reducer</param>
    /// <param name="useResampler">If you should use resampler</param>
    /// <param name="fps">Frame rate</param>
    /// <param name="fileFormat">0 - binary, 1 - ASCII, 2 - compressed binary</param>
    public void ExportFBX(string filename, string fileVersion, bool useUnroll, bool useKeyReducer, bool useResampler, int fps, int fileFormat)
    {
        //fileVersion possible values are "FBX201100","FBX201200", "FBX201300", "FBX201400", "FBX201600"
        Debug.LogError("Exporting with file version: " + fileVersion);
        // The .fbx extension is always appended, so filename should be given without it.
        CloneAnimator_Export(instance, fileFormat, new StringBuilder(filename + ".fbx"), new StringBuilder(fileVersion),
            useUnroll, useKeyReducer, useResampler, fps);
    }
    
    /// <summary>
    /// Exports clone to file in BVH format
    /// </summary>
    /// <param name="filename">Filename</param>
    /// <param name="filetype">(0 - .dat, 1 - .raw, 2 - .bvh)</param>
    /// <param name="hipName">Name of the node</param>
    /// <param name="spf">(Sec per Frame) 1/frameRate</param>
    /// <param name="positionLevel">(0 - Hip , 1 - ALl, 2 - None)</param>
    public void ExportBVH(string filename, int filetype, string hipName, double spf, int positionLevel)
    {
        Debug.Log("will use : " + filename + ": " + filetype + ": " + hipName);
        try
        {
            // The .bvh extension is appended regardless of filetype. The native return value is
            // only logged.
            int value = CloneAnimator_ExportBVH(instance, new StringBuilder( hipName), spf, new StringBuilder(filename).Append(".bvh"), positionLevel);
            Debug.Log("bvh returned : " + value);
        }    
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    /// <summary>
    /// Gets the local translation relative to the object. Ignores scale of the object. Takes into account hierarchies.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private double[] LclTranslation(Transform obj, Transform root, bool normalizeScale = true)
    {
        if (normalizeScale)
        {
            // The root's own local position is exported unscaled by its parents.
            if (obj == root)
            {
                return LclTranslation(obj.localPosition);
            }
            var scale = Vector3.one;
            Transform current = obj;
            do
            {
                try
                {
                    current = current.parent;
                    scale = new Vector3(scale.x*current.localScale.x, scale.y*current.localScale.y,
                        scale.z*current.localScale.z);
                }
                catch (Exception e)
                {
                    Debug.LogError(current.name + "\n" + e.Message + "\n" + e.StackTrace);
                }

                    
            } while (current != root);

            return LclTranslation(new Vector3(scale.x *obj.localPosition.x, scale.y*obj.localPosition.y, scale.z*obj.localPosition.z));
            
        }
        return LclTranslation(obj.localPosition);
    }
    
    /// <summary>
    /// Converts meters to centimeters, so 1.5 becomes 150.
    /// </summary>
    private double[] LclTranslation(Vector3 pos)
    {
        return new[] {pos.x * UnitScaleFactor, pos.y * UnitScaleFactor, pos.z * UnitScaleFactor};
    }
    

    /// <summary>
    /// Keys all three channels from the supplied dictionaries. Rotation here is raw Euler with no
    /// continuity correction, unlike the Transform-based overload.
    /// </summary>
    public void AddKeys(IEnumerable<TransformRelative> transforms, Dictionary<string, Quaternion> lcr,
        Dictionary<string, Vector3> lct, Dictionary<string, Vector3> lcs, float time, int interpolationType)
    {
        foreach (var t in transforms)
        {
            var name = new StringBuilder(t.transform.name);
            var translation = LclTranslation(lct[t.transform.name]);
            var rotation = LclRotation(lcr[t.transform.name]);
            var scale = LclScale(lcs[t.transform.name]);
            // set key
            CloneAnimator_AddKey(instance, name, time, translation, rotation, scale, interpolationType, true, true, true);
        }
    }

    /// <summary>
    /// Last exported Euler angles per node name, kept across AddKeys calls so rotations stay
    /// continuous over the whole take.
    /// </summary>
    private Dictionary<string, double[]> rotationContinunity = new Dictionary<string, double[]>();
    
    /// <summary>
    /// Adds one keyframe per transform at the given time. Translation is only keyed for the hip and
    /// for direct children of root, rotation is always keyed and scale is never keyed.
    /// </summary>
    public void AddKeys(IEnumerable<TransformRelative> transforms, Transform root, string hipName, double time,
        int interpolationType)
    {
        foreach (var t in transforms)
        {
            var name = new StringBuilder(t.transform.name);
            var translation = LclTranslation(t.transform, root);
            var rotation = LclRotation(t.transform, rotationContinunity);
            var scale = LclScale(t.transform);

            // set key
            CloneAnimator_AddKey(instance, name, time, translation, rotation, scale, interpolationType, hipName == t.transform.name || t.transform.parent == root, true, false);
        }
    }

    public void CreateHead(string headName = "face", bool createParent = false)
    {
        if (createParent)
        {
            // The optional face root is written as a top-level ROOT node rotated 180 degrees about
            // Z, with the face loaded from streaming assets.
            CloneAnimator_SetNode(instance, SB(""), SB("JalvorixFaceRoot"), 
                LclTranslation(Vector3.zero), 
                LclRotation(Quaternion.Euler(0f,0f,180f)), 
                LclScale(Vector3.one), 1);
        }
        var filepath = CrossPlatform.PathStreaming("Face", "NewtonFace.FBX");
        CloneAnimator_CreateHead(instance, SB(filepath), SB(headName));
    }
    
    public void CreateHeadAtNode(string parentName, string headName = "face", bool createParent = false)
    {
        if (createParent)
        {
            // Creates the named parent as a top-level ROOT node with identity transform before
            // attaching the face under it.
            CloneAnimator_SetNode(instance, SB(""), SB(parentName), 
                LclTranslation(Vector3.zero), 
                LclRotation(Quaternion.identity), 
                LclScale(Vector3.one), 1);
        }
        var filepath = CrossPlatform.PathStreaming("Face", "NewtonFace.FBX");
        CloneAnimator_CreateHeadAtNode(instance, SB(filepath), SB(parentName), SB(headName));
    }

    public void AddBlendAnimation(string nodeName, string blendName, float time, float value)
    {
        CloneAnimator_AddBlendAnimation(instance, SB(nodeName), SB(blendName), time, value);
    }
    
    /// <summary>
    /// Adds skinned mesh to clone.
    /// </summary>
    /// <param name="nodeName">Name of the node with mesh. New name or name of the node in clone. can be transform of a prefab, or stand alone object</param>
    /// <param name="skinnedMesh">SkinnedMeshRenderer of the mesh you want to export</param>
    /// <param name="rootBone">The root bone of the hierarchy</param>
    public void AddSkinnedMesh(string nodeName, SkinnedMeshRenderer skinnedMesh, Transform rootBone)
    {
        if (skinnedMesh == null || skinnedMesh.sharedMesh == null)
        {
            Debug.LogError("No mesh is provided for export");
            return;
        }
        
        //Export teh totla transforms of the node, this is then the 'root' object that everything is appended to
        CloneAnimator_SetNode(instance, SB(""), SB(nodeName), LclTranslation(skinnedMesh.transform.localPosition), LclRotation(skinnedMesh.transform.localRotation), LclScale(skinnedMesh.transform.localScale), 0);
        
        //Store the bone local transforms
        Dictionary<Transform, Vector3> positions = new Dictionary<Transform, Vector3>();
        Dictionary<Transform, Quaternion> rotations = new Dictionary<Transform, Quaternion>();
        Dictionary<Transform, Vector3> scales = new Dictionary<Transform, Vector3>();
        foreach (var t in skinnedMesh.bones)
        {
            positions[t] = t.localPosition;
            rotations[t] = t.localRotation;
            scales[t] = t.localScale;
        }

        //Export the mesh rigged in bindpose rotation but not scaled
        //Recreate mesh by bacing skin
        var m = new Mesh();
        // BakeMesh produces the currently posed vertices, so the exported geometry is the current
        // pose and not the rest mesh.
        skinnedMesh.BakeMesh(m); //The mesh is exported relative here
        Dictionary<int, int> vertexIndexToControlPointIndex;
        ExportStaticMesh(instance, m, nodeName, out vertexIndexToControlPointIndex); 

        //Add bone weights so we don't loose skinning ingo after baking the mesh
        m.boneWeights = skinnedMesh.sharedMesh.boneWeights;

        //Store bone global rotation
        Dictionary<Transform, Vector3> boneRootPosition = new Dictionary<Transform, Vector3>();
        foreach (var t in skinnedMesh.bones)
        {
            boneRootPosition[t] = t.position;
        }
        
        //Reset the transform of decive bones, so they will be unscaled in bindpose
        foreach (var t in skinnedMesh.bones)
        {
            t.localScale = Vector3.one;
        }
        
        //Export bones
        foreach (var t in skinnedMesh.bones)
        {
            t.position = boneRootPosition[t];
        }

        //Export skeleton
        //Skin the mesh
        //Create a bind-pose
        if (ExportSkeleton(instance, skinnedMesh, rootBone))
        {
            ExportSkin(instance, nodeName, skinnedMesh, m, vertexIndexToControlPointIndex);
            ExportBindPose(instance, nodeName, skinnedMesh);
        }
        
        //Reset transform
        foreach (var t in skinnedMesh.bones)
        {
            t.localPosition = positions[t];
            t.localRotation = rotations[t];
            t.localScale = scales[t];
        }
        
    }

    /// <summary>
    /// Build the FBX nodes needed to represent base mesh.
    /// 2 steps:
    ///  1) convert the mesh, which uses both polygon triangles and vertices so that it only uses a single vertex index
    ///     in triangles, and set of control points (vertices) in the mesh. That needs some restructuring and conversion of
    ///     vertices and normals to a double[] unambigious arrays with double[] values, and int[] where each int[] value
    ///     maps to vertex index of double[] control points in FbxMesh in FBX node, where:
    ///         2.1) FbxMesh.FbxControlPoint[3*i] == (x,y,z).m_x
    ///         2.2) FbxMesh.FbxControlPoint[3*i+1] == (x,y,z).m_y
    ///         2.3) FbxMesh.FbxControlPoint[3*i+2] == (x,y,z).m_z
    /// 2) The second step is to map the triangles (int[]) to a mapping that maps each triangle point into a single index
    /// into fbxMesh.ControlPoints (see 2.1, 2.2 and 2.3)
    /// </summary>
    /// <param name="fbxScene">pointer to FBX clone</param>
    /// <param name="mesh">Mesh to be recreated as fbx node</param>
    /// <param name="fbxNode">FBX node name - should match the hieracrhy in MAYA or others!</param>
    /// <param name="vertexIndexToControlPointIndexMap">Maps each vertex index into unique index in fbx node</param>
    private void ExportStaticMesh(IntPtr fbxScene, Mesh mesh, string fbxNode, out Dictionary<int, int> vertexIndexToControlPointIndexMap)
    {   
        // Create control points
        // FBX format requires the mesh to have an array of control points, representing
        // the vertices in the mesh. In addition, each control point must be unique.
        // Resharpen works on this basis, so we have to do some work to handle this
        // requirement.
        var controlPoints = ConvertVerticesToUniqueControlPoints(mesh, out vertexIndexToControlPointIndexMap); // 3 x number of vertices with eliminated duplicates

        // FBX format requires a separate index for each vertex of each
        // polygon in the mesh, but only one control point for each vertex.
        // We already eliminated the duplicates in the FbxControlPoint object,
        // so the duplicates in the Unity control point array will appear
        // removed.  But we still have to resolve the individual vertex indices
        // within each triangle to singular indices for the FbxControlPoint array.
        var tris = mesh.triangles;
        // Each triangle corner is remapped to its merged control point. The count stays 3 per
        // triangle.
        var triSize = tris.Length;
        var newTriIndices = new int[triSize];
        for (var i = 0; i < triSize; i++)
        {
            newTriIndices[i] = vertexIndexToControlPointIndexMap[tris[i]];
        }

        // create node with mesh
        CloneAnimator_CreateTriangleMeshAtNode(fbxScene, controlPoints.Length/3, controlPoints, newTriIndices.Length/3, newTriIndices, SB(fbxNode));

        // add normals
        ExportMeshNormals(fbxScene, fbxNode, mesh);

        // add UVs
        ExportMeshUVs(fbxScene, fbxNode, mesh);
    }
    
    /// <summary>
    /// Converts Vector3 into unique vectors (double[])
    /// </summary>
    double[] ConvertVerticesToUniqueControlPoints(Mesh mesh, out Dictionary<int, int> vertexIndexToControlPointIndexMap)
    {
        vertexIndexToControlPointIndexMap = new Dictionary<int, int>();
        var verts = mesh.vertices;
        //3 x as large as number of vertices
        var doubArray = new List<double>(verts.Length);
        //stores unique vertices
        Dictionary<Vector3, int> dict = new Dictionary<Vector3, int>();
        // Make the control point array
        for (var i = 0; i < verts.Length; i++)
        {
            var point = verts[i];
            if (dict.ContainsKey(point))
            {
                vertexIndexToControlPointIndexMap[i] = dict[point];
            }
            else 
            {
                var index = dict.Count;
                dict[point] = index;
                vertexIndexToControlPointIndexMap[i] = index;
                doubArray.Add(point.x * CloneExporter.UnitScaleFactor);
                doubArray.Add(point.y * CloneExporter.UnitScaleFactor);
                doubArray.Add(point.z * CloneExporter.UnitScaleFactor);
            }
        }
        return doubArray.ToArray();    
    }

    /// <summary>
    /// Builds normals
    /// </summary>
    /// <param name="fbxScene">Pointer to clone object</param>
    /// <param name="fbxNode">Name of the FBX location</param>
    /// <param name="mesh">Mesh object</param>
    private void ExportMeshNormals(IntPtr fbxScene, string fbxNode, Mesh mesh)
    {
        //How many triangles exist?
        var tris = mesh.triangles;
        var triSize = tris.Length;
        //Get normals
        var meshNormals = mesh.normals;

        // Create the normal array
        if (meshNormals != null && meshNormals.Length > 0)
        {
            var normals = new double[3 * triSize];
            for (var i = 0; i < triSize; i++)
            {
                normals[i * 3 + 0] = meshNormals[tris[i]][0];
                normals[i * 3 + 1] = meshNormals[tris[i]][1];
                normals[i * 3 + 2] = meshNormals[tris[i]][2];
            }
            
            CloneAnimator_AppendNormalsToMeshAtNode(fbxScene, SB(fbxNode), FbxLayerElement_EMappingMode.eByPolygonVertex,  FbxLayerElement_EReferenceMode.eDirect, normals.Length/3, normals, null);
        }        
    }

    /// <summary>
    /// Exports UVs from Unity mesh
    /// </summary>
    /// <param name="fbxScene">Pointer to clone object</param>
    /// <param name="fbxNode">Name of the FBX location</param>
    /// <param name="mesh">Mesh object</param>
    private void ExportMeshUVs(IntPtr fbxScene, string fbxNode, Mesh mesh)
    {
        var tris = mesh.triangles;
        var triSize = tris.Length;
        var meshUV = mesh.uv;
        if (meshUV != null && meshUV.Length > 0)
        {
            // We only expect of this data to have one UV per triangle vertex
            var texturecoords = new double[2 * triSize];
            for (var i = 0; i < triSize; i++)
            {
                texturecoords[i * 2 + 0] = meshUV[tris[i]][0];
                texturecoords[i * 2 + 1] = meshUV[tris[i]][1];
            }

            CloneAnimator_AppendUVToMeshAtNode(fbxScene, SB(fbxNode), FbxLayerElement_EMappingMode.eByPolygonVertex, FbxLayerElement_EReferenceMode.eDirect, texturecoords.Length/2, texturecoords, null);            
        }
    }

    private bool ExportSkeleton(IntPtr fbxScene, SkinnedMeshRenderer skinnedMesh, Transform rootBone)
    {
        //This could be changed later. However, from what I can see - this is required by the game engine, so we implement it like this.
        //Jalvorix ALWAYS has a single root bone that controls all other bones and should be a part of heirarchy of any skinned object 
        //exported from this code. Cloner (or whatever you use to attach this object to) should find this root bone, and put the object
        //to the same heirarchy on skeleton. Then everythign should work.
        Transform[] bones = skinnedMesh.bones;
        if (bones == null)
            return false;

        Matrix4x4[] bindPoses = skinnedMesh.sharedMesh.bindposes;
        if (bindPoses == null || (bones.Length != bindPoses.Length))
            return false;

        FbxSkeleton_EType boneType = FbxSkeleton_EType.eLimbNode;
        // rootBone is marked as the FBX root only if one of its direct children is a skinned bone.
        // Otherwise it is written as a limb node.
        foreach (var t in rootBone)
        {
            var thisBone = (Transform)t;
            if (bones.Contains(thisBone))
            {
                boneType = FbxSkeleton_EType.eRoot;
                break;
            }
        }
        
        // Write bone transforms
        foreach (var bone in bones)
        {
            var type = bone == rootBone ? boneType : FbxSkeleton_EType.eLimbNode;
            ExportBoneTransform(fbxScene, bone.gameObject.name, bone, type);
        }

        return true;
    }

    /// <summary>
    /// The skeleton should be placed into the scene already. However, it does not need any other additional
    /// objects, apart from skeletial mesh (rooted at bone which is parent to everything).
    /// </summary>
    private void ExportBoneTransform(IntPtr fbxScene, string fbxNode, Transform unityBone, FbxSkeleton_EType fbxSkeletonType)
    {
        // Position is multiplied by 100 into centimeters. Rotation is the raw Unity Euler in
        // degrees, and the skeleton size is passed as the unit scale factor.
        CloneAnimator_SetSkeletonAtNode(fbxScene, SB(fbxNode), VectorToArray(unityBone.localPosition*100), VectorToArray(unityBone.localRotation.eulerAngles), VectorToArray(unityBone.localScale), fbxSkeletonType, CloneExporter.UnitScaleFactor); 
    }
    
    private void ExportSkin(IntPtr fbxScene, string fbxMeshNode, SkinnedMeshRenderer skinnedMesh, Mesh mesh, Dictionary<int, int> vertexIndexToControlPointIndex)
    {
        //Now the clusters
        StringBuilder[] boneToNodeMap;
        int[] weightCounts;
        int[] controlPointIndex;
        double[] weights;
        GetVertexWeightMapping(skinnedMesh, mesh, vertexIndexToControlPointIndex, out boneToNodeMap, out weightCounts, out controlPointIndex, out weights);
        
        // One cluster is created per bone, in the order of skinnedMesh.bones, so the counts and
        // names line up by index.
        CloneAnimator_AppendSkinningToMeshAtNode(fbxScene, SB(fbxMeshNode), skinnedMesh.bones.Length, boneToNodeMap, weightCounts, controlPointIndex, weights); 
    }
    
    /// <summary>
    /// Creates bindpose for mesh.
    /// </summary>
    /// <param name="fbxScene">Pointer to clone object</param>
    /// <param name="fbxMeshNode">Name of the fbx node where mesh was added</param>
    /// <param name="skinnedMesh">Mesh that is baking</param>
    private void ExportBindPose(IntPtr fbxScene, string fbxMeshNode, SkinnedMeshRenderer skinnedMesh)
    {
        CloneAnimator_CreateBindPoseForMesh(fbxScene, SB(fbxMeshNode), skinnedMesh.bones.Length, ConvertBonesToNames(skinnedMesh.bones));
    }

    /// <summary>
    /// Converts a transform[] into string (StringBuilder[])
    /// </summary>
    StringBuilder[] ConvertBonesToNames(Transform[] bones)
    {
        StringBuilder[] boneNames = new StringBuilder[bones.Length];

        for (int i = 0; i < bones.Length;i++)
        {
            boneNames[i] = SB(bones[i].name);
        }

        return boneNames;
    }

    /// <summary>
    /// Code based 95% on approach of https://feedback.autodesk.com/project/forum/viewtopic.asp?topic_id=1230&snapshot=1
    /// This does the skinning of the mesh.
    /// </summary>
    /// <param name="skinnedMesh"></param>
    /// <param name="mesh"></param>
    /// <param name="vertexIndexToControlPointIndex"></param>
    /// <param name="boneNodeNames"></param>
    /// <param name="weightCounts"></param>
    /// <param name="controlPointIndex"></param>
    /// <param name="weights"></param>
    void GetVertexWeightMapping(SkinnedMeshRenderer skinnedMesh, Mesh mesh, Dictionary<int, int> vertexIndexToControlPointIndex,
            out StringBuilder[] boneNodeNames, out int[] weightCounts, out int[] controlPointIndex, out double[] weights)
    {
        Transform[] bones = skinnedMesh.bones;
        //Name of each bone  = GameObject name
        //Store them in order by index
        boneNodeNames = ConvertBonesToNames(bones);

        // Weights
        Dictionary<int,int> weightCountPerVertex = new Dictionary<int, int>();
        Dictionary<int, List<double>> weightPerVertex = new Dictionary<int, List<double>>();
        Dictionary<int, List<int>> weightIndexPerVertex = new Dictionary<int, List<int>>();
        

        for (int v = 0; v < bones.Length; v++)
        {
            weightCountPerVertex[v] = 0;
            weightPerVertex[v] = new List<double>();
            weightIndexPerVertex[v] = new List<int>();
        }

        var foundVertices = new HashSet<int>();
        BoneWeight[] bw = mesh.boneWeights;
        int[] indices = new int[4];
        float[] weightf = new float[4];

        for (int vertexIndex = 0; vertexIndex < bw.Length; vertexIndex++)
        {
            // Every vertex index in boneWeights must exist in the map, so the weights must come
            // from a mesh with the same vertex count as the exported one.
            int mappedTrianglePointIdx = vertexIndexToControlPointIndex[vertexIndex];

            //only process each of the Bone Weights once
            if (!foundVertices.Contains(mappedTrianglePointIdx))
            {
                foundVertices.Add(mappedTrianglePointIdx);
                indices[0] = bw[vertexIndex].boneIndex0;
                indices[1] = bw[vertexIndex].boneIndex1;
                indices[2] = bw[vertexIndex].boneIndex2;
                indices[3] = bw[vertexIndex].boneIndex3;

                weightf[0] = bw[vertexIndex].weight0;
                weightf[1] = bw[vertexIndex].weight1;
                weightf[2] = bw[vertexIndex].weight2;
                weightf[3] = bw[vertexIndex].weight3;

                for (int n = 0; n < 4; n++)
                {
                    if (weightf[n] > 0)
                    {
                        //Store everythign by bone index
                        if (bones.Length <= indices[n])
                            throw new Exception("No such bone with given index.");
                        
                        weightCountPerVertex[indices[n]] += 1;
                        weightPerVertex[indices[n]].Add(weightf[n]);
                        weightIndexPerVertex[indices[n]].Add(mappedTrianglePointIdx);
                    }
                }
            }
        }

        weightCounts = new int[bones.Length];
        List<int> weightIndices = new List<int>();
        List<double> weightValues = new List<double>();
        for (int n = 0; n < bones.Length; n++)
        {
            //How many weights each bone has
            weightCounts[n] = weightCountPerVertex[n];
            //point to vertexes that have the bone influence
            weightIndices.AddRange(weightIndexPerVertex[n]);
            //stores weights of each bone
            weightValues.AddRange(weightPerVertex[n]);
        }
        controlPointIndex = weightIndices.ToArray();
        weights = weightValues.ToArray();
    }
    
    double[] VectorToArray(Vector3 vec)
    {
        return new[] {(double) vec.x, (double) vec.y, (double) vec.z};
    }

    private static StringBuilder SB(string value)
    {
        return new StringBuilder(value);
    }

    
    /// <summary>
    /// Returns continuous Euler angles per node name, seeding the table with the raw angles on the
    /// first key. Nodes sharing a name share one history, so duplicate names would mix their
    /// continuity.
    /// </summary>
    private static double[] LclRotation(Transform obj, IDictionary<string, double[]> continiunity)
    {
        if(continiunity.ContainsKey(obj.name))
        {
            var prev = continiunity[obj.name];
            var result = LclRotation(obj.localRotation, prev);
            continiunity[obj.name] = result;
            return result;
        }
        else
        {
            var result = LclRotation(obj.localRotation);
            continiunity.Add(obj.name, result);
            return result;
        }
            
    }

    /// <summary>
    /// Unity returns eulerAngles in 0..360, so a small real rotation across 0 would otherwise jump
    /// by nearly 360 between keys.
    /// </summary>
    private static double[] LclRotation(Quaternion rot, double[] previous)
    {
        var euler = rot.eulerAngles;
        var value = new double[] {euler.x, euler.y, euler.z};
        return SanitizeEuler(previous, value);
    }

    /// <summary>
    /// Keeps each Euler axis within 180 degrees of the previous key so interpolation does not spin
    /// the long way round a wrap. The result may leave the 0..360 range, e.g. previous 350 and new
    /// 10 gives 370.
    /// </summary>
    private static double[] SanitizeEuler(double[] previous, double[] value)
    {
        return new[]
        {
            SanitizeAxis(previous[0], value[0]),
            SanitizeAxis(previous[1], value[1]),
            SanitizeAxis(previous[2], value[2])
        };
    }

    /// <summary>
    /// Shifts value by whole turns of 360 until it lies within 180 of previous. For example,
    /// previous 10 and value 355 gives -5, and previous 350 and value 5 gives 365.
    /// </summary>
    private static double SanitizeAxis(double previous, double value)
    {
        if (Mathf.Abs((float)(previous - value)) < 180)
        {
            return value;
        }
        
        // When previous is larger the new angle wrapped downward, so turns are added. Otherwise
        // turns are subtracted. Both loops stop because each step moves the difference 360 closer.
        if (previous > value)
        {
            var nv = value;
            while (Mathf.Abs((float)(nv - previous)) > 180)
            {
                nv += 360;
            }
            return nv;
        }
        var nvv = value;
        while (Mathf.Abs((float)(nvv - previous)) > 180)
        {
            nvv -= 360;
        }
        return nvv;
    }
    
    private static double[] LclRotation(Quaternion rot)
    {
        var euler = rot.eulerAngles;
        return new double[] { euler.x, euler.y, euler.z};
    }

    private static double[] LclScale(Transform obj)
    {
        return LclScale(obj.localScale);
    }

    /// <summary>
    /// The argument is ignored and unit scale is always written, so recorded scale never reaches
    /// the file.
    /// </summary>
    private static double[] LclScale(Vector3 scale)
    {
        return new double[] { 1.0, 1.0, 1.0 };
    }

    public void Destroy()
    {
        CloneAnimator_Destroy(instance);
    }
    
    /// <summary>
    /// Declaration, type, code adopted from FbxFile FBXSDK.h file, _FBX_FILE_VERSION type.
    /// Keys defined in FileVersion
    /// </summary>
    public enum FBXFileVersion
    {
        FBX201100,
        FBX201200,
        FBX201300,
        FBX201400,
        FBX201600
    }
    
    public enum FBXFileFormat
    {
        Default = -1,
        Binary,
        ASCII,
        BinaryCompression
    }
}
