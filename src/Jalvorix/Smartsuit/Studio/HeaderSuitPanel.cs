/*
 * Draws a scrolling frame-rate graph for live suit data. Start finds the SmartsuitReceiver, fills
 * the texture grey and subscribes to its suit data event. Each live packet is counted. Each time
 * the summed packet timestamps cross a whole second, the count is plotted as a new right-hand
 * column and then reset.
 */
using Jalvorix.Smartsuit.Networking;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class HeaderSuitPanel : MonoBehaviour
    {
        public Text nameTxt;
        public Text fpsTxt;
        
        SmartsuitReceiver suitReceiver;

        public RawImage fpsImg;
        public int imgRows = 100;
        public int imgColumns = 200;

        Texture2D fpsTexture;
        float fpsTime;
        int previousFpsTime;
        int fps;
        float previousTime;


        void Start()
        {
            suitReceiver = FindObjectOfType<SmartsuitReceiver>();
            nameTxt.text = "SUIT";

            fpsTexture = new Texture2D(imgColumns, imgRows);
            fpsImg.texture = fpsTexture;

            ResetFpsImg();

            // Paired with the unsubscribe in OnDestroy, so the receiver stops calling into a
            // destroyed panel.
            suitReceiver.OnSuitData += SuitReceiver_OnSuitData;
        }
        void SuitReceiver_OnSuitData(float timestamp, SuitDataState state, string suitName, byte[] data)
        {
            if (!state.isPlayback)
            {
                float dt = timestamp - previousTime;
                previousTime = timestamp;

                fpsTime += dt;
                fps++;

                // Example: a sum moving from 4.99 to 5.01 changes the whole part from 4 to 5, so
                // the frames counted since the last crossing are plotted.
                if ((int) fpsTime != previousFpsTime)
                {
                    previousFpsTime = (int) fpsTime;

                    OnFps(fps);
                    fps = 0;
                }
            }
        }

        void OnDestroy()
        {
            suitReceiver.OnSuitData -= SuitReceiver_OnSuitData;
        }


        void ResetFpsImg()
        {
            for (int row = 0; row < imgRows; row++)
            {
                for (int column = 0; column < imgColumns; column++)
                {
                    fpsTexture.SetPixel(column, row, Color.grey);
                }
            }
        }

        void OnFps(int fps)
        {
            fpsTxt.text = "" + suitReceiver.FPS;

            // Copies every column one step left. The rightmost column keeps its old pixels until
            // it is redrawn below.
            for (int column = 1; column < imgColumns; column++)
            {
                for (int row = 0; row < imgRows; row++)
                {
                    fpsTexture.SetPixel(column - 1, row, fpsTexture.GetPixel(column, row));
                }
            }

            // A count of imgRows or more skips the redraw, leaving the rightmost column as a copy
            // of its neighbour.
            if (fps < imgRows)
            {
                for (int row = 0; row < imgRows; row++)
                {
                    // Rows 0 through fps turn green, so a count of 30 fills 31 pixels.
                    fpsTexture.SetPixel(imgColumns - 1, row, row <= fps ? 
                        Colors.Green :
                        Color.grey);
                }
            }
            
            // Draw FPS line.
            for (int column = 0; column < imgColumns; column++)
            {
                fpsTexture.SetPixel(column, 90, new Color(0, 0, 1));
            }

            fpsTexture.Apply();
        }
        
        public void ToggleDiagnosticsPanel()
        {
            
        }
    }
}
