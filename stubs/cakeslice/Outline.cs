// Stand-in for the cakeslice Outline effect: a component whose enabled state shows or hides an outline; nothing is drawn.
using UnityEngine;

namespace cakeslice
{
    public class Outline : MonoBehaviour
    {
    }
}
