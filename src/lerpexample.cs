using UnityEngine;

public class lerpexample : MonoBehaviour
{
    public Transform[] chest;
    public Transform stomach;
    public Transform[] hip;
    // Start is called before the first frame update
    void Start()
    {

    }


    public Quaternion a180;
    // Update is called once per frame
    void Update()
    {
        if (chest != null && hip != null)
        {
            var a = Quaternion.Lerp(chest[0].rotation, chest[1].rotation, 0.5f);
            var b = Quaternion.Lerp(hip[0].rotation, hip[1].rotation, 0.5f);
            var c180 = Quaternion.AngleAxis(180, new Vector3(0, 1, 0));
            a180 = c180;
            // Right-multiplying turns the hip blend half a turn about its own Y before it is
            // averaged with the chest.
            var o = Quaternion.Lerp(a, b * c180, 0.5f);
            transform.rotation = o;
        }

    }
}
