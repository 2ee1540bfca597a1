// Stand-in for Unity's rendering module (renderers, meshes, materials, shaders, Graphics, Gizmos, settings): keeps what is set on it; draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }
    public enum ShadowProjection { CloseFit = 0, StableFit = 1 }
    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }
    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }
    public enum SkinWeights { OneBone = 1, TwoBones = 2, FourBones = 4, Unlimited = 255 }

    public class Renderer : Component
    {
        bool _enabled = true;
        Material[] _materials = new Material[0];
        bool _instanced;
        MaterialPropertyBlock _block;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        internal override bool EnabledSelf => _enabled;

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set
            {
                _materials = (Material[])(value ?? new Material[0]).Clone();
                _instanced = false;
            }
        }

        // As in Unity, reading material(s) first gives this renderer its own copies of the shared ones.
        public Material material
        {
            get { return materials.Length > 0 ? _materials[0] : null; }
            set { materials = new[] { value }; }
        }

        public Material[] materials
        {
            get
            {
                if (!_instanced)
                {
                    for (int i = 0; i < _materials.Length; i++)
                    {
                        if (_materials[i] != null)
                        {
                            _materials[i] = new Material(_materials[i]);
                        }
                    }
                    _instanced = true;
                }
                return (Material[])_materials.Clone();
            }
            set
            {
                sharedMaterials = value;
                _instanced = true;
            }
        }

        /// <summary>
        /// Always a zero-size box at the transform's position, unlike Unity, which encloses what
        /// the renderer draws; sprite, line and skinned renderers do not override it, so they
        /// report this empty box.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block = properties == null ? null : properties.Copy();
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.CopyFrom(_block);
        }

        // Per-material blocks, kept apart from the renderer-wide one.
        readonly Dictionary<int, MaterialPropertyBlock> _materialBlocks = new Dictionary<int, MaterialPropertyBlock>();

        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            _materialBlocks[materialIndex] = properties == null ? null : properties.Copy();
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex)
        {
            dest.CopyFrom(_materialBlocks.TryGetValue(materialIndex, out var block) ? block : null);
        }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                var f = GetComponent<MeshFilter>();
                if (f == null || f.sharedMesh == null)
                {
                    return base.bounds;
                }
                var b = f.sharedMesh.bounds;
                // Only the mesh box's center goes through the transform; its size is scaled axis
                // by axis and rotation is ignored, so a rotated renderer can get a box smaller
                // than its mesh, unlike Unity, which boxes the rotated mesh.
                return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, transform.lossyScale));
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> _weights = new Dictionary<int, float>();
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        public Transform rootBone;

        public void SetBlendShapeWeight(int index, float value)
        {
            _weights[index] = value;
        }

        public float GetBlendShapeWeight(int index)
        {
            return _weights.TryGetValue(index, out var w) ? w : 0f;
        }

        // No skinning: the baked mesh is a copy of the shared mesh.
        public void BakeMesh(Mesh mesh)
        {
            mesh.Clear();
            if (sharedMesh != null)
            {
                mesh.CopyFrom(sharedMesh);
            }
        }
    }

    public class MeshFilter : Component
    {
        Mesh _mesh;
        bool _own;

        public Mesh sharedMesh
        {
            get { return _mesh; }
            set
            {
                _mesh = value;
                _own = false;
            }
        }

        // As in Unity, reading mesh first gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (_mesh != null && !_own)
                {
                    var m = new Mesh();
                    m.CopyFrom(_mesh);
                    m.name = _mesh.name + " Instance";
                    _mesh = m;
                    _own = true;
                }
                return _mesh;
            }
            set
            {
                _mesh = value;
                _own = true;
            }
        }
    }

    public struct BoneWeight
    {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
        public float weight0, weight1, weight2, weight3;
    }

    public class Mesh : Object
    {
        readonly List<string> _blendShapes = new List<string>();
        /// <summary>
        /// These public fields hand out the stored arrays themselves, so writing an element changes
        /// the mesh at once, unlike Unity, whose array properties return copies that take effect
        /// only when assigned back.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        /// <summary>
        /// Assigning triangles leaves bounds as they were, unlike Unity, which recalculates the
        /// bounds on that assignment.
        /// </summary>
        public int[] triangles = new int[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public BoneWeight[] boneWeights = new BoneWeight[0];
        public Matrix4x4[] bindposes = new Matrix4x4[0];
        public Bounds bounds;

        /// <summary>
        /// No member adds a name to the list and CopyFrom only copies another mesh's list, which is
        /// just as empty, so the count is 0 and GetBlendShapeName throws for every index, unlike
        /// Unity, which reports the shapes the mesh holds.
        /// </summary>
        public int blendShapeCount => _blendShapes.Count;

        public string GetBlendShapeName(int index)
        {
            return _blendShapes[index];
        }

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            normals = new Vector3[0];
            uv = new Vector2[0];
            colors = new Color[0];
            boneWeights = new BoneWeight[0];
            bounds = new Bounds();
        }

        internal void CopyFrom(Mesh m)
        {
            vertices = (Vector3[])m.vertices.Clone();
            triangles = (int[])m.triangles.Clone();
            normals = (Vector3[])m.normals.Clone();
            uv = (Vector2[])m.uv.Clone();
            colors = (Color[])m.colors.Clone();
            boneWeights = (BoneWeight[])m.boneWeights.Clone();
            bindposes = (Matrix4x4[])m.bindposes.Clone();
            bounds = m.bounds;
            _blendShapes.Clear();
            _blendShapes.AddRange(m._blendShapes);
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (var v in vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                var face = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++)
            {
                n[i] = n[i].normalized;
            }
            normals = n;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
        public bool isSupported = true;

        // Every name is found: one shader object per name.
        public static Shader Find(string name)
        {
            // Unity returns null for a name that matches no shader; here such a name still yields
            // a shader whose isSupported is true, so a null check after Find never fires.
            if (!_shaders.TryGetValue(name, out var s) || s == null)
            {
                _shaders[name] = s = new Shader { name = name };
            }
            return s;
        }

        public static int PropertyToID(string name)
        {
            lock (_ids)
            {
                if (!_ids.TryGetValue(name, out var id))
                {
                    id = _ids.Count + 1;
                    _ids[name] = id;
                }
                return id;
            }
        }

        // Nothing sets global ints, so every one reads 0.
        public static int GetGlobalInt(string name)
        {
            return 0;
        }
    }

    // Named properties kept in one dictionary, keyed by Shader.PropertyToID.
    public class MaterialPropertyBlock
    {
        internal Dictionary<int, object> values = new Dictionary<int, object>();

        public bool isEmpty => values.Count == 0;

        public void Clear()
        {
            values.Clear();
        }

        internal MaterialPropertyBlock Copy()
        {
            var b = new MaterialPropertyBlock();
            b.CopyFrom(this);
            return b;
        }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            values = other == null ? new Dictionary<int, object>() : new Dictionary<int, object>(other.values);
        }

        internal T Get<T>(int id)
        {
            return values.TryGetValue(id, out var v) && v is T t ? t : default;
        }

        public void SetColor(int id, Color value) { values[id] = value; }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public Color GetColor(int id) { return Get<Color>(id); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public void SetFloat(int id, float value) { values[id] = value; }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public float GetFloat(int id) { return Get<float>(id); }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public void SetVector(int id, Vector4 value) { values[id] = value; }
        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetTexture(int id, Texture value) { values[id] = value; }
        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
    }

    public class Material : Object
    {
        readonly MaterialPropertyBlock _props = new MaterialPropertyBlock();
        readonly HashSet<string> _keywords = new HashSet<string>();
        readonly Dictionary<string, string> _tags = new Dictionary<string, string>();
        public Shader shader;
        public int renderQueue = 2000;
        public bool enableInstancing;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return _props.Get<Texture>(Shader.PropertyToID("_MainTex")); }
            set { SetTexture("_MainTex", value); }
        }

        public void CopyPropertiesFromMaterial(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            enableInstancing = source.enableInstancing;
            _props.CopyFrom(source._props);
            _keywords.Clear();
            _keywords.UnionWith(source._keywords);
        }

        /// <summary>
        /// True only once this material has had the property set, unlike Unity, which asks the
        /// shader; an unset property reads false here, and its getters give zero values rather than
        /// the shader's defaults.
        /// </summary>
        public bool HasProperty(string name) { return _props.values.ContainsKey(Shader.PropertyToID(name)); }
        public bool HasProperty(int id) { return _props.values.ContainsKey(id); }
        public void SetColor(string name, Color value) { _props.SetColor(name, value); }
        public void SetColor(int id, Color value) { _props.SetColor(id, value); }
        public Color GetColor(string name) { return _props.GetColor(name); }
        public Color GetColor(int id) { return _props.GetColor(id); }
        public void SetFloat(string name, float value) { _props.SetFloat(name, value); }
        public void SetFloat(int id, float value) { _props.SetFloat(id, value); }
        public float GetFloat(string name) { return _props.GetFloat(name); }
        public float GetFloat(int id) { return _props.GetFloat(id); }
        public void SetInt(string name, int value) { _props.SetFloat(name, value); }
        public void SetInt(int id, int value) { _props.SetFloat(id, value); }
        public int GetInt(string name) { return (int)_props.GetFloat(name); }
        public void SetVector(string name, Vector4 value) { _props.SetVector(name, value); }
        public void SetVector(int id, Vector4 value) { _props.SetVector(id, value); }
        public void SetTexture(string name, Texture value) { _props.SetTexture(name, value); }
        public void SetTexture(int id, Texture value) { _props.SetTexture(id, value); }
        public Texture GetTexture(string name) { return _props.Get<Texture>(Shader.PropertyToID(name)); }

        // A texture's scale and offset share one "<name>_ST" vector: scale in x, y, offset in z, w.
        Vector4 GetST(string name)
        {
            return _props.values.TryGetValue(Shader.PropertyToID(name + "_ST"), out var v) ? (Vector4)v : new Vector4(1, 1, 0, 0);
        }

        public Vector2 GetTextureScale(string name) { var st = GetST(name); return new Vector2(st.x, st.y); }
        public void SetTextureScale(string name, Vector2 value) { var st = GetST(name); _props.SetVector(name + "_ST", new Vector4(value.x, value.y, st.z, st.w)); }
        public void SetTextureOffset(string name, Vector2 value) { var st = GetST(name); _props.SetVector(name + "_ST", new Vector4(st.x, st.y, value.x, value.y)); }

        public Vector2 mainTextureScale
        {
            get { return GetTextureScale("_MainTex"); }
            set { SetTextureScale("_MainTex", value); }
        }

        public void EnableKeyword(string keyword) { _keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { _keywords.Remove(keyword); }
        public void SetOverrideTag(string tag, string value) { _tags[tag] = value; }

        // Colours and floats are blended; everything else is taken from the nearer end.
        public void Lerp(Material start, Material end, float t)
        {
            foreach (var id in new HashSet<int>(start._props.values.Keys))
            {
                object a = start._props.values[id];
                end._props.values.TryGetValue(id, out var b);
                if (a is Color ca && b is Color cb)
                {
                    _props.values[id] = Color.Lerp(ca, cb, t);
                }
                else if (a is float fa && b is float fb)
                {
                    _props.values[id] = Mathf.Lerp(fa, fb, t);
                }
                else
                {
                    _props.values[id] = t < 0.5f || b == null ? a : b;
                }
            }
        }
    }

    public class Light : Behaviour
    {
    }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];
        public float startWidth = 1f;
        public float endWidth = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;

        public int positionCount
        {
            get { return _positions.Length; }
            set { Array.Resize(ref _positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            _positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return _positions[index];
        }

        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
        }

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, _positions.Length);
            Array.Copy(_positions, positions, n);
            return n;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Spawns nothing, unlike Unity, which emits count particles at once.
        /// </summary>
        public void Emit(int count)
        {
        }
    }

    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer)
        {
        }

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera = null, int submeshIndex = 0, MaterialPropertyBlock properties = null)
        {
        }

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count = -1, MaterialPropertyBlock properties = null)
        {
        }

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, List<Matrix4x4> matrices, MaterialPropertyBlock properties = null)
        {
        }

        /// <summary>
        /// dest keeps its contents, unlike Unity, which copies source into it.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
        }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
        public static int antiAliasing;
        public static AnisotropicFiltering anisotropicFiltering = AnisotropicFiltering.Enable;
        public static int masterTextureLimit;
        public static SkinWeights skinWeights = SkinWeights.FourBones;
        public static float lodBias = 1f;
        public static int maximumLODLevel;
        public static int pixelLightCount = 4;
        public static ShadowQuality shadows = ShadowQuality.All;
        public static ShadowResolution shadowResolution = ShadowResolution.Medium;
        public static ShadowProjection shadowProjection = ShadowProjection.StableFit;
        public static float shadowDistance = 40f;
        public static int shadowCascades = 2;
        public static float shadowNearPlaneOffset = 3f;
        public static bool softParticles;
        public static bool softVegetation;
        public static bool realtimeReflectionProbes;
        public static bool billboardsFaceCameraPosition;
        public static int particleRaycastBudget = 256;
        public static int asyncUploadTimeSlice = 2;
        public static int asyncUploadBufferSize = 16;
        public static int maxQueuedFrames = 2;
    }

    public static class RenderSettings
    {
        public static float fogStartDistance;
        public static float fogEndDistance = 300f;
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects => true;

        public static OperatingSystemFamily operatingSystemFamily =>
            System.OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows
            : System.OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX
            : System.OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
    }

    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public class ComputeShader : Object
    {
        readonly List<string> _kernels = new List<string>();
        readonly MaterialPropertyBlock _props = new MaterialPropertyBlock();

        public int FindKernel(string name)
        {
            if (!_kernels.Contains(name))
            {
                _kernels.Add(name);
            }
            return _kernels.IndexOf(name);
        }

        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer) { _props.values[Shader.PropertyToID(name)] = buffer; }
        public void SetTexture(int kernelIndex, string name, Texture texture) { _props.SetTexture(name, texture); }
        public void SetVector(string name, Vector4 value) { _props.SetVector(name, value); }
        public void SetFloat(string name, float value) { _props.SetFloat(name, value); }
        public void SetInt(string name, int value) { _props.values[Shader.PropertyToID(name)] = value; }
        public void SetBool(string name, bool value) { _props.values[Shader.PropertyToID(name)] = value; }

        /// <summary>
        /// Runs nothing, unlike Unity, which runs the kernel on the GPU; a buffer's GetData returns
        /// only what SetData last gave it.
        /// </summary>
        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
        }
    }

    public class ComputeBuffer : IDisposable
    {
        Array _data;

        public ComputeBuffer(int count, int stride)
        {
            this.count = count;
        }

        public int count { get; }

        public void SetData(Array data)
        {
            _data = (Array)data.Clone();
        }

        public void GetData(Array data)
        {
            if (_data != null)
            {
                Array.Copy(_data, data, Math.Min(_data.Length, data.Length));
            }
        }

        public void Release()
        {
            _data = null;
        }

        public void Dispose()
        {
            Release();
        }
    }

    public struct LayerMask
    {
        int _mask;

        public int value
        {
            get { return _mask; }
            set { _mask = value; }
        }

        public static implicit operator int(LayerMask mask) { return mask._mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { _mask = mask }; }

        // Unity's built-in layers; a name no layer has gives -1.
        static readonly string[] Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>
        /// Only the built-in names are known, so a user layer defined in the project gives -1 here,
        /// unlike Unity, which gives that layer's index.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Layers, layerName);
        }
    }

    public struct SortingLayer
    {
        /// <summary>
        /// Every name gives 0, which is the value of Unity's Default sorting layer; other layers'
        /// values are not known here.
        /// </summary>
        public static int GetLayerValueFromName(string name)
        {
            return 0;
        }
    }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        public static Vector4 GetInnerUV(Sprite sprite)
        {
            return sprite == null ? Vector4.zero : sprite.innerUV;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10
    }

    public enum RenderQueue
    {
        Transparent = 3000
    }
}
