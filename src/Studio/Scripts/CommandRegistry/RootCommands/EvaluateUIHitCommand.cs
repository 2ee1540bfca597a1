/*
 * Shows which UI element lies under the mouse. Execute sets the shared static Running flag and
 * logs one StringValuable. LateUpdate raycasts from the mouse position each frame and writes the
 * hit's name into that object. OnGUI outlines the hit with a white box and prints the text in an
 * area near the top centre of the screen. StopEvaluateUIHitCommand clears Running, which stops
 * both the raycast and the drawing.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class EvaluateUIHitCommand : CommandDefinitionLogBehaviour
    {
        protected override string CommandString => "Enable evaluate UI hit";
        StringValuable logMessage = new StringValuable();
        /// <summary>
        /// Static, so the stop command can switch off every instance at once.
        /// </summary>
        public static bool Running = false;
        
        protected override void Execute(string commandLine)
        {
            Running = true;
            logMessage = new StringValuable();
            logMessage.value = "Evaluating:";
            this.Logs.Add(logMessage); 
            
        }
        /// <summary>
        /// Written in LateUpdate and read in OnGUI, so the outline drawn matches the last raycast.
        /// </summary>
        RectTransform _hit;
        protected void LateUpdate()
        {
            base.LateUpdate();
            if (Running)
            {

                _hit = GetHit();
                if (_hit)
                {
                    // The hit's name appears between the marker characters, and a dash appears
                    // there when nothing is hit.
                    logMessage.value = $"Evaluating: /|{_hit.name}|\\";
                }
                else
                {
                    logMessage.value = $"Evaluating: /|-|\\";

                }
            }
        }

        void OnGUI() {
            if (Running == false)
            {
                return;
            }
            
            if (_hit)
            {
                // Saves and restores GUI.color so that the white tint applies only to this box.
                Color c = GUI.color;
                GUI.color = UnityEngine.Color.white;
                GUI.Box(GetWorldRect(_hit, Vector2.one), "");
                GUI.color = c;
            }
            
            GUILayout.BeginArea(new Rect(Screen.width / 2 - 300, 100, 600, 300));
            GUILayout.Label(logMessage.value);
            GUILayout.EndArea();
        }
        
        /// <summary>
        /// Converts a RectTransform to a GUI rectangle. corners[1] is the top-left world corner,
        /// and its y is flipped because GUI coordinates grow downward from the top of the screen.
        /// The size is the rect's size times scale, e.g. a 200×50 rect at scale (1,1) gives 200×50.
        /// </summary>
        public static Rect GetWorldRect(RectTransform rt, Vector2 scale)
        {
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            Vector3 topLeft = corners[1];
            topLeft.y = (float) Screen.height - topLeft.y;
            Vector2 sizeDelta = new Vector2(scale.x * rt.rect.size.x, scale.y * rt.rect.size.y);
            return new Rect(topLeft, sizeDelta);
        }

        private static UnityEngine.RectTransform GetHit()
        {
            // Builds a pointer event at the mouse position so that EventSystem.RaycastAll reports
            // every raycast target under it.
            var eventSystemMock = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            eventSystemMock.pointerId = -1;
            eventSystemMock.position = Input.mousePosition;
            var graphics = new List<UnityEngine.EventSystems.RaycastResult>();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventSystemMock, graphics);
            if (graphics.Count > 0)
            {
               
                // Takes the first result, which the event system sorts so the frontmost hit comes
                // first.
                return graphics[0].gameObject.GetComponent<UnityEngine.RectTransform>();
                    

            }
            // Returns null when nothing is under the pointer; callers test the result with Unity's
            // bool conversion.
            return null;
        }

        UnityEngine.Texture2D MakeTex(int width, int height, Color col) {
            UnityEngine.Color[] pix = new UnityEngine.Color[width * height];
		
            for(int i = 0; i < pix.Length; ++i) {
                pix[i] = col;
            }

            UnityEngine.Texture2D result = new UnityEngine.Texture2D(width, height);
            result.SetPixels(pix);
            result.Apply();
            return result;
        }
    }
}
