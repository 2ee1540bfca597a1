/*
 * Maps a bool to one of two UI ColorBlocks and passes the chosen block on through a serializable
 * ColorBlock event.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
[System.Serializable]
public class UnityEventColorBlock : UnityEvent<ColorBlock>
{
}

public class BoolToColorBlockBehaviour : MonoBehaviour
{
    /// <summary>
    /// Both blocks start as Unity's default color block. The foldout groups only arrange them in
    /// the Odin inspector.
    /// </summary>
    [FoldoutGroup("True Color")]
    [SerializeField]
    private ColorBlock _trueColor = ColorBlock.defaultColorBlock;
    [FoldoutGroup("False Color")]
    [SerializeField]
    private ColorBlock _falseColor = ColorBlock.defaultColorBlock;

    [SerializeField]
    private UnityEventColorBlock _onTrigger;

    public void Trigger(bool state)
    {
        _onTrigger.Invoke(state ? _trueColor : _falseColor);
    }
}
}
