/*
 * Draws named mesh gizmos through a singleton. Callers pass a name, pose and colour to DrawGizmo,
 * which sets that gizmo's transform and colour and flags it to draw. LateUpdate renders each
 * flagged gizmo once with Graphics.DrawMesh and clears the flag, so a gizmo must be requested
 * again every frame to stay visible. An unknown name is added with the mesh and material chosen by
 * Shape but is not drawn on that call. OnEnable sets the singleton and the shared layer and builds
 * property blocks for the gizmos assigned in the inspector; gizmos added later call Init
 * themselves.
 */
using System;
using System.Collections.Generic;
using Studio;
using UnityEngine;

public class GizmoDrawer : MonoBehaviour
{
    public int Layer;
    /// <summary>
    /// Static copy of the layer that StudioGizmo.Draw reads; OnEnable assigns it from Layer.
    /// </summary>
    private static int _layer;

    public List<StudioGizmo> gizmos;
    public static GizmoDrawer I;

    public Mesh Cube;
    public Mesh Sphere;

    public Mesh Circle;

    public Mesh Quad;
    public Mesh Disc;
    public Material defaultMaterial;
    public Material discMaterial;
    public Material circleMaterial;
    public Material lineMaterial;
    public Material linedashedMaterial;

    /// <summary>
    /// There are six distinct values. The other names are aliases: box, wireBox and diamond all
    /// resolve to CUBE, and Spike resolves to LINE, so they share a mesh and material in GetShape.
    /// </summary>
    public enum Shape
    {
        SPHERE,
        CUBE,
        DISC,
        CIRCLE,
        LINE,
        LINE_DASHED,
        Sphere = SPHERE, Cube = CUBE, box = CUBE, wireBox = CUBE, diamond = CUBE,
        Disc = DISC, Circle = CIRCLE, circle = CIRCLE, Spike = LINE
    }

    /// <summary>
    /// Bundles a pose for the DrawGizmo overload that takes one object instead of three values.
    /// </summary>
    public class GizmoTransform
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
    }

    [Serializable]
    public class StudioGizmo
    {
        public string name;
        public bool draw;
        public Mesh mesh;
        public Material material;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
        /// <summary>
        /// Created in Init. Set with a colour writes into it, so Init must run before the first
        /// Set.
        /// </summary>
        private MaterialPropertyBlock block;
        private int shader_color_id;

        public Matrix4x4 TRS => Matrix4x4.TRS(position, rotation, scale);

        public void Draw()
        {
            if (draw)
            {
                Graphics.DrawMesh(mesh, TRS, material, _layer, null, 0, block);
                // Clearing the flag after one draw means each Set call produces exactly one
                // rendered frame.
                draw = false;
            }
        }

        public void Init()
        {
            block = new MaterialPropertyBlock();
            block.Clear();
            shader_color_id = Shader.PropertyToID("_Color"); //make sure the shader color property is _Color
        }

        public void Set(Vector3 pos, Quaternion rot, Vector3 scl, Color color)
        {
            position = pos;
            rotation = rot;
            scale = scl;
            block.SetColor(shader_color_id, color);
            draw = true;
        }

        /// <summary>
        /// Replaces only the mesh and material; the pose, colour and draw flag are left as they
        /// were.
        /// </summary>
        public void Set(ShapeParam param)
        {
            mesh = param.mesh;
            material = param.material;
        }
    }

    public struct ShapeParam
    {
        public Mesh mesh;
        public Material material;
        public ShapeParam(Mesh mesh, Material material)
        {
            this.mesh = mesh;
            this.material = material;
        }
    }
    private void OnEnable()
    {
        I = this;
        _layer = Layer;
        foreach (var gizmo in I.gizmos)
        {
            gizmo.Init();
        }
    }

    public static bool HasGizmo(string name)
    {
        foreach (var gizmo in I.gizmos)
        {
            // Lowering both names makes the match ignore case, whereas DrawGizmo compares names
            // exactly.
            if (gizmo.name.ToLower() == name.ToLower())
            {
                return true;
            }
        }
        return false;
    }

    //this function checks if if the gizmo exists and if it does - it copies it and makes a new gizmo with the new provided name
    //the newly created gizmo is added to the internal gizmolist of StudioGizmos
    public static void CopyGizmo(string original, string newgizmoname)
    {
        if (I == null) { return; } //I is not initialized
        StudioGizmo gizmo = new StudioGizmo();
        bool foundgizmo = false;

        // All matches are visited, so if several gizmos share the name, the last one's mesh and
        // material are copied. Only one new gizmo is added, and pose and colour are not copied.
        foreach (var g in I.gizmos)
        {
            if (g.name.ToLower() == original.ToLower())
            {
                gizmo.mesh = g.mesh;
                gizmo.material = g.material;
                gizmo.name = newgizmoname;
                gizmo.Init();
                foundgizmo = true;
            }
        }
        if (foundgizmo)
        {
            I.gizmos.Add(gizmo);
            Debug.LogWarning("Gizmos count " + I.gizmos.Count);
        }
    }

    public static void AddGizmo(string gizmoname, Mesh mesh, Material material)
    {
        // A null mesh adds nothing, so GetShape's fallback of null mesh and material never becomes
        // a gizmo.
        if (mesh == null) { return; }
        if (I == null) { return; }
        StudioGizmo gizmo = new StudioGizmo();
        gizmo.name = gizmoname;
        gizmo.mesh = mesh;
        gizmo.material = material;
        gizmo.Init();
        I.gizmos.Add(gizmo);
    }

    public static void DrawGizmo(string gizmoname, GizmoTransform transformation, Color color, Shape shape = Shape.SPHERE)
    {
        DrawGizmo(gizmoname, transformation.position, transformation.rotation, transformation.scale, color, shape);
    }

    /// <summary>
    /// When setshape is true, an existing gizmo's mesh and material are also replaced with the ones
    /// for shape.
    /// </summary>
    public static void DrawGizmo(string gizmoname, Vector3 position, Quaternion rotation, Vector3 scale, Color color, Shape shape = Shape.SPHERE, bool setshape = false)
    {
        var drawing = false;
        foreach (var g in I.gizmos)
        {
            // The match is exact and case-sensitive, and every gizmo with this name is updated,
            // not just the first.
            if (g.name == gizmoname)
            {
                g.Set(position, rotation, scale, color);
                drawing = true;
                if (setshape)
                {
                    g.Set(I.GetShape(shape));
                }
            }
        }
        // The new gizmo starts with draw false and a default pose, so it first appears on the next
        // call with the same name.
        if (!drawing) // didn't find gizmo, so add it
        {
            var shapeparam = I.GetShape(shape);
            AddGizmo(gizmoname, shapeparam.mesh, shapeparam.material);
        }
    }

    public ShapeParam GetShape(Shape shape)
    {
        switch (shape)
        {
            case Shape.SPHERE: return new ShapeParam(I.Sphere, I.defaultMaterial);
            case Shape.CUBE: return new ShapeParam(I.Cube, I.defaultMaterial);
            case Shape.DISC: return new ShapeParam(I.Disc, I.discMaterial);
            case Shape.CIRCLE: return new ShapeParam(I.Circle, I.circleMaterial);
            case Shape.LINE: return new ShapeParam(I.Quad, I.lineMaterial);
            case Shape.LINE_DASHED: return new ShapeParam(I.Quad, I.linedashedMaterial);
        }
        return new ShapeParam(null, null);
    }

    /// <summary>
    /// Runs after Update, so DrawGizmo calls made during this frame's Update are drawn in this
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        foreach (var gizmo in gizmos)
        {
            gizmo.Draw();
        }
    }
}
