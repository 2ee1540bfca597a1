/*
 * Finds the first active IDialog in the scene with FindObjectOfType and closes it if it reports
 * being open. It does nothing when no dialog exists.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions
{
    public class CloseOpenDialog : MonoBehaviour
    {
        public void Close()
        {
            IDialog dialog = FindObjectOfType<IDialog>();
            if (dialog != null)
            {
                if (dialog.IsOpen())
                {
                    dialog.Close();
                }
            }
        }
    }
}
