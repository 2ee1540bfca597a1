/*
 * While the explorer panel is hidden, shows a short notification naming each flushed recording
 * file. Once the explorer panel shows, it cancels every notification still open.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Unity.Jobs;
using System.Linq;
using Jalvorix.Smartsuit;
using NorreNix;
using UnityEngine.SceneManagement;
using System.Net.NetworkInformation;
using Jalvorix;

public class RecordingNotifCaller : MonoBehaviour
{

    private List<Notification> notifs = new List<Notification>();
    public float ttl = 6.0f;
    public int maxLettersInNotif = 68;
    public SolutionReference currentSolution;
    
    public void OnFlush(RecInfo file)
    {

        Debug.Log("Will display notification left.....");
        if (!ExplorerPanel.I.Showing)
        {
            StringBuilder text = new StringBuilder();

            // Drops the solution folder and the separator after it, so fullpath must start with
            // the solution path.
            string fileName = file.fullpath.Substring(currentSolution.Value.path.Length + 1);

            text.Append("\"");

            if (fileName.Length > maxLettersInNotif)
            {
                // Keeps the last 64 characters, so with the "... " prefix the name is 68 long. A
                // 100-character name starts at index 36.
                fileName = fileName.Substring(fileName.Length - maxLettersInNotif + 4);
                text.Append("... ");
            }

            text.Append(fileName);
            text.Append("\"");

            Debug.Log("Showing notification left...");

            notifs.Add(NotificationManagerLeft.IL.ShowNotification(new NotificationOptions(text.ToString(), ttl, false)));

        }
    }

    void Update()
    {
        if (notifs.Count > 0 && ExplorerPanel.I.Showing)
        {
            foreach (var notif in notifs)
            {
                // The Unity object check skips notifications that are already destroyed.
                if (notif)
                {
                    notif.Cancel();
                }
            }

            notifs.Clear();

        }
    }


}
