/*
 * Shows a floating name bubble over an actor's head. SetActor stores the actor's profile color and
 * either its profile name or its hub ID. While the bubble is shown, Update copies those values
 * into the text and images. LateUpdate follows the head bone, easing in when close and snapping
 * when far, and turns the bubble toward the camera along the nearest horizontal axis. That
 * direction is reversed when mirrorToggle.mirrored is set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;

public class NameLabelBubble : MonoBehaviour
{
    public string DefaultText = "Smartsuit Pro";

    public TextMeshProUGUI _textmesh;
    public Image _image;
    public Image _triangle;
    public Image _bubble;
    public SmartsuitStudioActor _actor;

    public string Text
    {
        get => _textmesh.text;
        set
        {
            // An empty string falls back to DefaultText; ForceMeshUpdate rebuilds the text mesh at
            // once rather than on the next render.
            if (value != "")
            {
                _textmesh.text = value;
                _textmesh.ForceMeshUpdate();
            }
            else
            {
                _textmesh.text = DefaultText;
                _textmesh.ForceMeshUpdate();
            }
        }
    }

    public Color color
    {
        get => _image.color;
        set {
            _image.color = value;
            _triangle.color = value;
            _bubble.color = value;
            _textmesh.color = Colors.ContrastingColor(value);       // get better contrasting colors
        }
    }

    public void SetActor(SmartsuitStudioActor actor)
    {
        _actor = actor;
        SetActive(true);
        setcolor = actor.dimensions.ProfileColor;
        // Shown right away, but Update replaces it with settext on the next frame in which the
        // bubble is shown.
        Text = "name";
        if (actor.HasProfile)
        {
            settext = actor.dimensions.ProfileName;
        }
        else
        {
            settext = actor.HubID.ToString();
        }
    }

    bool isforced;
    public Canvas _canvas;
    string settext;
    Color setcolor;
    bool show;

    /// <summary>
    /// Hiding also clears isforced; showing leaves it as it is.
    /// </summary>
    public void SetActive(bool set = false)
    {
        show = set;
        if (set == false)
            isforced = false;

    }

    // Start is called before the first frame update
    void Start()
    {
        _image.sprite = null;
        Text = "...";
        _canvas = this.GetComponentPerformance<Canvas>(); 
        _canvas.worldCamera = Camera.main;
        SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // While hidden, the canvas is disabled and no text or color is copied.
        if (!show)
        {
            _canvas.enabled = false;
            isforced = false;
            return;
        }
        _canvas.enabled = true;

        // settext and setcolor are applied again on every shown frame, so the values stored by
        // SetActor show up on the next Update.
        Text = settext;

        color = setcolor;



        if (isforced == false)
        {
            isforced = true;
        }

    }

    private void LateUpdate()
    {
        if (!Camera.main)
        {
            return;
        }
        var camposition = Camera.main.transform.position;
        if (_actor)
        {
            // The target point is half a unit above the head bone.
            var newpos = _actor.Bone(HumanBodyBones.Head).position + Vector3.up * 0.5f;
            // Within 1 unit the bubble eases at a rate of 12.5 per second, which closes about 21%
            // of the gap per frame at 60 fps; beyond that it jumps straight to the target.
            if (Vector3.Distance(transform.position, newpos) < 1f)
                transform.position = Vector3.Lerp(transform.position, newpos, Time.deltaTime * 12.5f);
            else transform.position = newpos;
        }

        var dir = camposition - transform.position;
        // The direction is flattened to the horizontal plane and then snapped to its dominant
        // axis: (3, 0, -1) becomes (1, 0, 0).
        dir.y = 0;
        if (mirrorToggle.mirrored)
            dir = -dir;

        if (Mathf.Abs(dir.x) > Mathf.Abs(dir.z))
        {
            dir.x = Mathf.Sign(dir.x);
            dir.z = 0;
        }
        else
        {
            dir.x = 0;
            dir.z = Mathf.Sign(dir.z);
        }




        // LookRotation with up as forward, followed by a 90-degree turn about x, gives a rotation
        // whose up is world up and whose forward is -dir, pointing away from the camera.
        var wantedrotation = Quaternion.LookRotation(Vector3.up, dir) * Quaternion.Euler(90, 0, 0);

        transform.rotation = Quaternion.Lerp(transform.rotation, wantedrotation, Time.deltaTime * 12.5f);


    }
}
