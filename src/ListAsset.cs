/*
 * Asset holding a plain string array, created from the Studio/Other/Text List menu.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "List.Asset", menuName = "Studio/Other/Text List", order = 2)]
public class ListAsset : ScriptableObject
{
    public string[] list;
}
