/*
 * Applies ScriptableObject style assets to UI components: the Style component calls its
 * StyleSelectable's Apply every frame, which passes the call to the virtual ApplyInternal.
 * StyleSelectable copies a ColorBlock onto each Selectable on the object, and optionally on its
 * children, whose type ComponentSelection enables. StyleText sets the font, size and line spacing
 * on every Text in the same way.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

public class Style : MonoBehaviour
{
    public StyleSelectable style;
    public bool updateChildren = false;

    void Update()
    {
        // Runs every frame, so edits to the asset show at once, and colours changed by other code
        // are overwritten.
        style.Apply(this.gameObject, updateChildren);
    }
}

public class StyleElement : ScriptableObject
{
    public void Apply(GameObject obj, bool updateChildren)
    {
        ApplyInternal(obj, updateChildren);
    }

    protected virtual void ApplyInternal(GameObject obj, bool updateChildren)
    {
    }
}

[CreateAssetMenu(fileName = "InputStyle.asset", menuName = "Studio/Styles/Inputs", order = 100)]
public class StyleSelectable : StyleElement
{
    public ColorBlock colors;

    public ComponentSelection components;

    protected override void ApplyInternal(GameObject obj, bool updateChildren)
    {
        Apply(obj.GetComponents<Selectable>());
        if (updateChildren)
        {
            Apply(obj.GetComponentsInChildrenPerformance<Selectable>());
        }
    }

    private void Apply(System.Collections.Generic.IEnumerable<Selectable> selectables)
    {
        foreach (var select in selectables)
        {
            // Get throws for any Selectable that is not a Button, Toggle or InputField, which ends
            // this loop for the whole call.
            if (components.Get(select.GetType()))
            {
                select.colors = colors;
            }
        }
    }
}

[CreateAssetMenu(fileName = "TextStyle.asset", menuName = "Studio/Styles/Text", order = 100)]
public class StyleText : StyleElement
{
    public Font font = default;
    public int fontSize = 15;
    public int lineSpacing = 1;

    protected override void ApplyInternal(GameObject obj, bool updateChildren)
    {
        Apply(obj.GetComponents<Text>());
        if (updateChildren)
        {
            Apply(obj.GetComponentsInChildrenPerformance<Text>());
        }
    }

    private void Apply(System.Collections.Generic.IEnumerable<Text> texts)
    {
        foreach (var text in texts)
        {
            text.font = font;
            text.fontSize = fontSize;
            text.lineSpacing = lineSpacing;
        }
    }
}
