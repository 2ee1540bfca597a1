using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public abstract class ImageWithRoundedCornersAbstract : MonoBehaviour
{
    protected static readonly int Props = Shader.PropertyToID("_WidthHeightRadius");

// When using Odin and PropertyDrawers this infobox is always shown, so to stop doing this we turn it off for now 
#if !ODIN_INSPECTOR
    [InfoBox("This component is disabled now in Editor, in order to prevent local changes in assets " +
             "that keep dragging in git. This means that you cannot see round corners in Editor preview.\n\n" +
             "Instead go in Play mode, try set your radius and then store the value in the component.")]
#endif
    public Material material;

    private Material instancedMaterial;

    protected abstract float GetRadius();

    private void OnRectTransformDimensionsChange()
    {
        Refresh();
    }

    private void Start()
    {
        if (material == null)
        {
            Debug.LogError("There is no material assigned to:" + name, transform);
            return;
        }

        if (Application.isPlaying)
        {
            instancedMaterial = new Material(material);
            GetComponent<Image>().material = instancedMaterial;
            Refresh();
        }
    }

    private void Refresh()
    {
        if (instancedMaterial == null)
        {
            return;
        }

        var rect = ((RectTransform) transform).rect;
        instancedMaterial.SetVector(Props, new Vector4(rect.width, rect.height, GetRadius(), 0));
    }
}
