/*
 * Base for components placed either on a Dropdown or on one of its item objects. Start picks the
 * role by first looking for a Dropdown on the same object, then for one in the parents together
 * with an index parsed from the name. It then calls DropdownStart or ItemStart, and throws
 * DropdownItemExtensionException for anything else.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine.UI;

public abstract class DropdownItemExtension : StudioBehavior
{
    Dropdown _dropdown;

    protected Dropdown Dropdown
    {
        // The lookup runs again on every read; when neither case holds, the last dropdown found is
        // returned.
        get
        {
            if (IsDropdown)
            {
                _dropdown = this.GetComponentPerformance<Dropdown>();
            }
            else if (IsItem)
            {
                _dropdown = this.GetComponentInParentPerformance<Dropdown>();
            }

            return _dropdown;
        }
    }

    protected bool IsDropdown => this.GetComponentPerformance<Dropdown>();

    protected bool IsItem => this.GetComponentInParentPerformance<Dropdown>() && GetIndex() != -1;

    protected void Start()
    {
        base.Start();
        if (IsDropdown)
        {
            DropdownStart();
        }
        else if (IsItem)
        {
            ItemStart();
        }
        else
        {
            throw new DropdownItemExtensionException(
                "Object is not dropdown or dropdown item. Dropdown Item extension will fail");
        }
    }

    protected int GetIndex()
    {
        // Reads the token between the first space and the first colon, so a name like "Item 3:
        // Label" gives 3. A name without a colon gives -1, and a non-numeric token makes int.Parse
        // throw.
        if (name.Contains(":"))
        {
            return int.Parse(name.Split(':')[0].Split(' ')[1]);
        }
        else return -1;
    }

    protected virtual void DropdownStart()
    {
    }

    protected virtual void ItemStart()
    {
    }
}




public class DropdownItemExtensionException : System.Exception
{
    public DropdownItemExtensionException()
    {
    }

    public DropdownItemExtensionException(string message)
        : base(message)
    {
    }

    public DropdownItemExtensionException(string message, System.Exception inner)
        : base(message, inner)
    {
    }
}
