/*
 * Gives each hand picker this zone's color when it comes near, and clears the color when it moves
 * away. Two radii give the switch hysteresis. Pickers are collected once in Start, so ones created
 * later are not tracked.
 */
using UnityEngine;

public class ColorZone : MonoBehaviour
{
    public Color zoneColor;
    [Range(0, 5)]
    public float attachDistance;
    [Range(0, 5)]
    public float dettachDistance;
    ColorHand[] pickers;
    // Start is called before the first frame update
    void Start()
    {
        pickers = FindObjectsOfType<ColorHand>();
        // Alpha is forced to 1 so the zone color is opaque.
        zoneColor.a = 1f;
    }

    // Update is called once per frame
    void Update()
    {
        
        for (int i = 0; i < pickers.Length; i++)
        {
            Vector3 pickerpos = pickers[i].Link.position;
            float dist = Vector3.Distance(transform.position, pickerpos);

            // An attached picker loses its color only beyond dettachDistance, and a free one takes
            // zoneColor only inside attachDistance.
            if (pickers[i].attach)
            {
                if (dist > dettachDistance)
                {
                    pickers[i].setColor(Color.white*0f);
                }
            }
            else
            {
                if (dist < attachDistance)
                {
                    pickers[i].setColor(zoneColor);
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        Vector3 pos = transform.position;

        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(pos, attachDistance);
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(pos, dettachDistance);
    }
}
