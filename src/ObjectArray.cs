using UnityEngine;

public class ObjectArray : MonoBehaviour
{
    public GameObject prefab;
    public Vector3[] points;
    GameObject[] objects;
    public float scale = 1f;

    void Start() {
        // Always replaces any inspector-set points with 50 random unit-sphere directions before
        // the first build.
        points = new Vector3[50];
        // fill points array with random positions
        for (int i = 0; i < points.Length; i++) {
            points[i] = Random.onUnitSphere;
        }
        MakeObjects();
    }
    
    /// <summary>
    /// Rebuilds one prefab instance per point, destroying earlier instances first so repeated calls
    /// don't pile up children.
    /// </summary>
    public void MakeObjects() {
        // check if objects array exists, if so destroy any objects in it
        if (objects != null && objects.Length > 0) {
            for (int i = 0; i < objects.Length; i++) {
                if (objects[i] != null) {
                    Destroy(objects[i]);
                }
            }
            objects = null;
        }
        // make same number of points in objects as in points array and set them to be at the corresponding point position
        objects = new GameObject[points.Length];
        for (int i = 0; i < points.Length; i++) {
            objects[i] = Instantiate(prefab, transform);
            // World position is the point times scale, so a scale of 2 puts instances on a sphere
            // of radius 2 around the world origin, not this transform.
            objects[i].transform.position = points[i] * scale;
        }
    }

    void Update() {
        
    }
}
