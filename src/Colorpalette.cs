/*
 * Base for anything a ColorPicker can grab. Attach records the picker and the attached flag, then
 * runs the pickup or drop hooks that subclasses override. isBanned lets a palette refuse
 * particular pickers, or all pickers while frozen.
 */
using static Puppet;
using UnityEngine;

public class Colorpalette : MonoBehaviour
{
    public Color color;
    [HideInInspector]
    public bool attached = false;

    public ColorPicker picker = null;

    protected void Start()
    {
        attached = false;
        if (colorObject && GetComponent<Renderer>() != null)
        {
            GetComponent<Renderer>().material.color = color;
        }
    }


    /// <summary>
    /// For a picker, attached is set and pick.pickup(this) runs first. That releases the picker's
    /// previous palette before this palette's own pickup hook runs. Passing null detaches and runs
    /// drop.
    /// </summary>
    public void Attach(ColorPicker pick)
    {
        picker = pick;
        if (pick != null)
        {
            attached = true;
            pick.pickup(this);
            pickup();
        }
        else
        {
            attached = false;
            drop();
        }
    }

    public virtual void pickup() {}
    public virtual void drop() {}

    public void OnDestroy()
    {
        // Rebuilds the pickers' shared list so the destroyed palette drops out of later searches.
        ColorPicker.updatePalleteList();
    }

    public bool colorObject;

    public float blend;

    public bool freeze = false;

    public ColorPicker[] bannedPickers;
    //check if can be used.
    public bool isBanned(ColorPicker test)
    {
        // A frozen palette refuses every picker.
        if(freeze)
        {
            return true;
        }

        // Expects bannedPickers to be assigned; an empty array bans nobody.
        foreach (ColorPicker picker in bannedPickers)
        {
            if(picker == test)
            {
                return true;
            }
        }
        return false; //not banned
    }

    void Update()
    {
    }
}
