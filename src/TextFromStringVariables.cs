/*
 * Fills a UI Text, in edit mode as well as play, by formatting _template with each
 * StringReference's value cut to a character window from _substringStart to _substringEnd.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[ExecuteInEditMode, RequireComponent(typeof(Text))]
public class TextFromStringVariables : MonoBehaviour
{
    [SerializeField]
    [FormerlySerializedAs("vars")]
    private StringReference[] _vars;
    [SerializeField]
    [FormerlySerializedAs("substringStart")]
    private int _substringStart;
    [SerializeField]
    [FormerlySerializedAs("substringEnd")]
    private int _substringEnd = 3;
    private Text _txt;
    [SerializeField]
    [FormerlySerializedAs("template")]
    private string _template = "{0}";

    void Start()
    {
        _txt = this.GetComponentPerformance<Text>();
    }

    void LateUpdate()
    {
        // A null or empty list leaves the text as it was.
        if (_vars == null)
        {
            return;
        }
            
        if (_vars.Length > 0)
        {
            // The string[] fills params object[] through array covariance, one placeholder per
            // variable; a placeholder beyond the list makes string.Format throw.
            _txt.text = string.Format(_template, TrimVariables(_vars));
        }
    }

    private string[] TrimVariables(params StringReference[] values)
    {
        // Reversed bounds are swapped in the serialized fields themselves, so the swap persists.
        if (_substringStart > _substringEnd)
        {
            var temp = _substringEnd;
            _substringEnd = _substringStart;
            _substringStart = temp;
        }
        
        var toReturn = new System.Collections.Generic.List<string>();
         foreach (StringReference value in values)
         {
             var str = value.Value?? "";
             // With start 1 and end 3, "abcdef" gives "bc", "ab" gives "b", and "a" stays "a".
             if (str.Length > _substringEnd)
             {
                 str = str.Substring(_substringStart, _substringEnd - _substringStart);
             }
             else if (str.Length > _substringStart)
             {
                 str = str.Substring(_substringStart);
             }
             
             toReturn.Add(str);
         }
         return toReturn.ToArray();
    }
}
