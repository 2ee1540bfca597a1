/*
 * Test filter that draws the label "Doing something..." in 40-point text inside a 400-pixel square
 * centred on the screen.
 */
namespace Jalvorix.Smartsuit.Studio.Filters
{
    using UnityEngine;

    [System.Serializable]
    public class TestGUIFilter : Filter
    {
        private GUIStyle style;
        protected override void Start()
        {
            style = new GUIStyle(GUI.skin.label);
            style.fontSize = 40;
        }

        protected override void OnGUI()
        {
            GUILayout.BeginArea(new Rect(Screen.width / 2 - 200, Screen.height / 2 - 200, 400, 400));

            GUILayout.Label("Doing something...", style);
            GUILayout.EndArea();
        }
    }
}
