/*
 * Downloads an image from a URL and applies it as the main texture of the assigned renderer's
 * material. callGetImage starts the download and takes the URL from the input field when one is
 * set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GetImageFromUrl : MonoBehaviour
{

    public Renderer useRenderer;

    public InputField inputfield;

    public Texture2D texture;

    public string url;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void setUrl(string newurl)
    {
        url = newurl;
    }
    [ContextMenu("GetImage")]
    public void callGetImage()
    {
        if (inputfield)
        {
            url = inputfield.text;
        }
        StartCoroutine(getImage());
    }
    IEnumerator getImage()
    {
        WWW www = new WWW(url);
        // The coroutine resumes once the download finishes.
        yield return www;
        texture = www.texture;
        useRenderer.material.mainTexture = texture;
    }
}
