/*
 * Picks up palettes by colour. A picker holds a colour, and setColor turns its alpha into an
 * attach request. While attach is set and nothing is held, Update searches the shared palette
 * array for free, unbanned palettes within threshold degrees of hue. It attaches the one nearest
 * to Link, within distanceMax if that is positive. Colorpalette.Attach then calls back pickup,
 * which records the palette and stops the search. Clearing attach releases the held palette on the
 * next Update.
 */
using static Puppet;
using UnityEngine;

public class ColorPicker : MonoBehaviour
{
    public Color color;
    public int Hue = 0;
    public int Saturation = 0;

    public float threshold = 25;

    public float distanceMax = 0;

    public bool attach = false;

    public Colorpalette pallete; //currently attached pallete
    public Transform m_link;
    /// <summary>
    /// Falls back to the picker's own transform when no link is assigned.
    /// </summary>
    public Transform Link
    {
        get
        {
            if (m_link)
            {
                return m_link;
            }
            return transform;
        }
    }

    /// <summary>
    /// One array shared by all pickers. It is rebuilt by updatePalleteList at Start and whenever a
    /// palette is destroyed.
    /// </summary>
    public static Colorpalette[] pallettes;

    public static int lastpalletteupdate = 0;

    //pickup from colors...
    public void pickup(Colorpalette palet)
    {
        // Called from Colorpalette.Attach. Attaching a palette releases any palette held before;
        // Attach(null) only runs drop, so this does not loop.
        if(pallete != null)
        {
            //kill attachable other
            pallete.Attach(null);
        }

        pallete = palet;
    }

    void Awake()
    {
        // Snaps the inspector colour to halves, e.g. a channel of 0.3 becomes 0.5.
        color = ClampColor(color, 2);
    }

    public static void updatePalleteList()
    {
        if (lastpalletteupdate < Time.frameCount + 15)
        {
            // Rebuilds the shared array from every Colorpalette found in the scene.
            pallettes = FindObjectsOfType(typeof(Colorpalette)) as Colorpalette[];
            lastpalletteupdate = Time.frameCount;
        }
    }

	protected virtual void Start ()
    {
        updatePalleteList();    
	}

    //round to steps: ie 1 is full redn 2 is half red, 3 is 1/3 red
    public static Color ClampColor(Color colour, int steps)
    {
        Color output = Color.black;
        for (int i = 0; i < 4; i++)
        {
            // Every channel, alpha included, is rounded to a multiple of 1/steps: 0.3 with 3 steps
            // gives round(0.9)/3 = 0.333.
            output[i] = Mathf.Round(colour[i] * steps) / steps;
        }
        return output;
    }

    public static bool CompareColors(Color color1, Color color2, int steps = 2, bool compareAlpha=false)
    {
        // Alpha is checked only if asked. With steps 2, channels 0.2 and 0.3 differ because
        // round(0.4) = 0 and round(0.6) = 1.
        for (int i = 0; i < (compareAlpha ? 4 : 3); i++)
        {
            if (Mathf.Round(color1[i] * steps) != Mathf.Round(color2[i] * steps))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Hue difference in degrees, taken the short way round the hue circle;
    /// hues 0.95 and 0.05 give 36.
    /// </summary>
    public static bool CompareHues(Color color1, Color color2, float thresh)
    {
        float hue1 = colorTools.hue(color1);
        float hue2 = colorTools.hue(color2);
        // The threshold is in degrees and the test is strict.
        float val = Mathf.Abs(Mathf.DeltaAngle(hue1 * 360, hue2 * 360));
        return val < thresh;
    }

    public static bool CompareHueSaturation(Color color1, Color color2, float thresh)
    {
        float hue1, sat1, lum1;
        colorTools.RGB2HSL(color1, out hue1, out sat1, out lum1);

        float hue2, sat2, lum2;
        colorTools.RGB2HSL(color2, out hue2, out sat2, out lum2);

        // Unlike CompareHues, this takes the plain hue difference, so hues 0.95 and 0.05 give 324.
        // The same thresh bounds both the hue difference in degrees and the saturation difference
        // on its 0 to 1 scale.
        return (Mathf.Repeat(Mathf.Abs(hue1 - hue2), 1) * 360 < thresh) && (Mathf.Abs(sat1-sat2) < thresh);
    }


    public void setColor(Color newColor)
    {
        // Alpha above 0.1 is an attach request. Lower alpha makes the colour black, keeps the
        // alpha and marks Hue as -1.
        attach = newColor.a > 0.1f;
        if (!attach)
        {
            color = Color.black;
            color.a = newColor.a;

            Hue = -1;
        }
        else
        {
            color = newColor;

            // Hue is stored in whole degrees (0 to 359) and Saturation in whole percent.
            Hue = Mathf.FloorToInt(colorTools.hue(newColor) * 360);
            Saturation = Mathf.FloorToInt(colorTools.saturation(newColor) * 100);
        }
    }

    protected void Update()
    {
        //THINGS FOR IF YOU AREN'T ATTACHED

        if (attach && pallete == null)
        {
            //prepare for attach
            if (pallettes != null)
            {
                // Holds the indices of qualifying palettes; only the first matchcounter entries
                // are valid.
                int[] matches = new int[pallettes.Length];
                int matchcounter = 0;
                // A candidate must not be banned for this picker, must be within threshold of hue,
                // must be unattached and must not be the picker's own object.
                for (int i = 0; i < pallettes.Length; i++)
                {
                    //match colour and unattached and not banned
                    if (!pallettes[i].isBanned(this) && CompareHues(pallettes[i].color , color, threshold) && !pallettes[i].attached && pallettes[i].transform != transform)
                {
                        matches[matchcounter] = i;
                        matchcounter++;
                    }
                }

                if (matchcounter > 1)
                {
                    //too many matches, check distance
                    float closeness = float.MaxValue;
                    // Among several matches the one nearest to Link wins; on equal distances the
                    // earlier index wins.
                    int closest = matches[0];
                    for (int i = 0; i < matchcounter; i++)
                    {
                        float dist = Vector3.Distance(Link.position ,pallettes[matches[i]].transform.position);
                        if (dist < closeness)
                        {
                            closest = matches[i];
                            closeness = dist;
                        }
                    }

                    // A distanceMax of 0 or less means no range limit. Otherwise the nearest match
                    // must be strictly closer than distanceMax.
                    if (distanceMax <= 0 || distanceMax > closeness)
                    {
                        // Attach calls back pickup(this), which sets pallete, so the search stops
                        // from the next frame.
                        pallettes[closest].Attach(this);
                    }
                    else
                    {
                        // Clearing attach cancels the request; it stays off until setColor turns
                        // it on again.
                        attach = false;
                        
                    }
                }

                else if (matchcounter == 1)
                {
                    //one match
                    if (distanceMax <= 0 || distanceMax > (Link.position - pallettes[matches[0]].transform.position).magnitude)
                    {
                        pallettes[matches[0]].Attach(this);
                    }
                    else
                    {
                        attach = false;

                    }
                }

                else
                {
                    //no matches
                    attach = false;
                }
            }
        }

        else if (!attach && pallete != null)
        {
            // Releasing runs the palette's drop hook before the reference is cleared.
            pallete.Attach(null);
            pallete = null;
        }

        if (attach && pallete != null && m_link != null)
        {
            Debug.DrawLine(m_link.position, pallete.transform.position, color);
        }
    }
}
