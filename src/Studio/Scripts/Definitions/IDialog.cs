/*
 * Declares the abstract dialog component that other scene components find and drive. DialogOptions
 * is the data passed to Show: title, body, two button labels and their callbacks. Empty gives
 * empty strings and no callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Definitions
{
    public abstract class IDialog : MonoBehaviour
    {
        public abstract void Show(DialogOptions options);
        public abstract void Close();

        public abstract bool IsOpen();
    }

    [Serializable]
    public class DialogOptions
    {
        public string      title;
        public string      body;
        public string      cancelText;
        public string      confirmText;
        public UnityAction cancelAction;
        public UnityAction confirmAction;

        public static DialogOptions Empty()
        {
            return new DialogOptions(){title = "", body = "", cancelText = "", confirmText = ""};
        }
    }
}
