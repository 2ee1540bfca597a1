/*
 * Blends a sequence of materials by the Select slider. Each Update clamps Select to 0..1, maps it
 * onto the gap between two neighbouring materials and lerps the target material between them. The
 * result goes to this object's Renderer or to every entry of renderers, as multipleRenderers
 * chooses. After each blend, the lower material's _Speed is copied over and _PositionOffset is
 * reset to 0.
 */
using UnityEngine;


    public class MaterialBlender : MonoBehaviour
    {
        public Material[] materials;
        public float Select = 0;
    public bool multipleRenderers;
    public Renderer[] renderers;

        void MaterialSelect(float select)
        {
            select = Mathf.Clamp01(select);
            // count is the number of gaps between materials. With four materials count is 3, and
            // select 0.5 gives 1.5: index 1 and order 0.5, halfway between materials 1 and 2.
            var count = materials.Length - 1;
            var index = Mathf.FloorToInt(select * count);
            var order = (select * count) - index;

            // At select 1, index equals count and order is 0, so capping indexB keeps it in range
            // and the blend lands on the last material.
            var indexB = Mathf.Min(count, index + 1);
            // Speed is taken from the lower material only, and is 0 if that material lacks the
            // property.
            var speed = materials[index].HasProperty("_Speed") ? materials[index].GetFloat("_Speed") : 0;
       
            if (index > count)
            {
            if (multipleRenderers)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].material.CopyPropertiesFromMaterial(materials[count - 1]);
                }
            }
            else
            {
                GetComponent<Renderer>().material.CopyPropertiesFromMaterial(materials[count - 1]);
            }
            }
            else
            {
            if (multipleRenderers)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].material.Lerp(materials[index], materials[indexB], order);
                }
            }
            else
            {                
                 GetComponent<Renderer>().material.Lerp(materials[index], materials[indexB], order);
            }
        }
            if (multipleRenderers)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].material.SetFloat("_Speed", speed);
                    renderers[i].material.SetFloat("_PositionOffset", 0);
                }
            }
            else
            {
                GetComponent<Renderer>().material.SetFloat("_Speed", speed);
            GetComponent<Renderer>().material.SetFloat("_PositionOffset", 0);
        }
    }

        // Start is called before the first frame update
        void Start()
        {
            // With no own Renderer but a filled renderers list, multipleRenderers is switched on.
            if(!multipleRenderers && renderers != null && renderers.Length != 0)
            {
                if (!GetComponent<Renderer>())
                {
                    multipleRenderers = true;
                    return;
                }
            }
            else if (multipleRenderers)
            {
                // Setting multipleRenderers without any renderers disables the component.
                if (renderers == null || renderers.Length == 0)
                {
                    Debug.Log("Setup error");
                    this.enabled = false;
                    return;
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            Select = Mathf.Clamp01(Select);
            MaterialSelect(Select);
        }
    }
