/*
 * Draws arrows for vectors using a pool of copies of vectormodel, reached statically through
 * Singleton once Start has run. Each Update hides every copy and resets the count, and each
 * DrawVector call then shows and places the next copy. When a frame asks for more copies than
 * exist, the next clear rebuilds the pool five larger.
 */
using UnityEngine;

public class drawVector : MonoBehaviour
{
    public int poolSize = 10;
    public float Scale = 1;

    public static drawVector Singleton;
    public Transform vectormodel;
    Transform[] modelPool;
    int count;
    int max;

    // Start is called before the first frame update
    void Start()
    {
        Singleton = this;
        setPool();
    }

    void setPool()
    {
        if (modelPool != null)
        {
            foreach (Transform tr in modelPool)
            {
                Destroy(tr.gameObject);
            }
        }
        modelPool = new Transform[poolSize];
        for (int i = 0; i < modelPool.Length; i++)
        {
            modelPool[i] = Instantiate(vectormodel);
            // Copies stay active but hidden, so showing one needs only its MeshRenderer enabled.
            modelPool[i].gameObject.GetComponent<MeshRenderer>().enabled = false;
            modelPool[i].gameObject.SetActive(true);
        }
    }

    void positionModel(Transform model, Vector3 pos, Vector3 vector, Color color)
    {
        // The model is turned 90 degrees about y after facing the vector, and its local x scale
        // carries the length: a vector of length 0.5 with Scale 1 gives an x scale of 5.
        Quaternion look = Quaternion.LookRotation(vector) * Quaternion.Euler(0, 90, 0);

        float probsize = vector.magnitude * 10;
        model.position = pos;
        model.rotation = look;
        model.localScale = new Vector3(probsize, 1, 1) * Scale;

        model.GetComponent<Renderer>().material.color = color;

        model.gameObject.GetComponent<MeshRenderer>().enabled = true;

        Debug.DrawLine(pos,pos+vector);
    }

    public void clear()
    {
        if (max > poolSize)
        {
            poolSize = max;
            setPool();
            Debug.Log("expands");
        }
        foreach (Transform tr in modelPool)
        {
            tr.gameObject.GetComponent<MeshRenderer>().enabled = false;
        }
        count = 0;
    }

    public static void DrawVector3(Vector3 origin, Vector3 vector, Color color)
    {
        // Singleton is null until some drawVector has run Start, so calling this earlier throws.
        Singleton.DrawVector(origin, vector, color);
    }
    public void DrawVector(Vector3 origin, Vector3 vector, Color color)
    {
        if (enabled == false)
        {
            return;
        }
        if (count >= modelPool.Length) // pool limit reached
        {
            Debug.Log("Pool limit reached");
            max = poolSize + 5;
            return;
        }
        modelPool[count].GetComponent<MeshRenderer>().enabled = true;
        positionModel(modelPool[count], origin, vector, color);
        count++;
    }

    // Update is called once per frame
    void Update()
    {
        clear();
    }
}
