/*
 * Writes color-tagged messages to the Unity console, filtered by one shared static level. Each
 * category prints only when level is at or below its own value: Normal logs need Normal,
 * performance logs need Performance or lower, warnings need Warnings or lower, and errors and
 * exceptions need Errors or lower. None silences all of them, while LogAnyway ignores the level
 * entirely. Each message is wrapped in a rich-text color tag built from the color's RGB bytes.
 */
using System;
using UnityEngine;

internal class MLDebug
{
    internal enum DebugLevel
    {
        Normal=1,
        Performance=2,
        Warnings=3,
        Errors=4,
        None=999
    }

    /// <summary>
    /// White under a Pro license and black otherwise, decided once when the class is first used.
    /// </summary>
    static readonly Color COLOR_LOG = Application.HasProLicense() ? Color.white : Color.black;
    static readonly Color COLOR_LOG_WARNING= Application.HasProLicense() ? Color.white : Color.black;
    static readonly Color COLOR_LOG_ERROR = Application.HasProLicense() ? Color.white : Color.black;

    /// <summary>
    /// Public and static, so changing it changes filtering for every caller in the program.
    /// </summary>
    public static DebugLevel level = DebugLevel.Normal;



    /// <summary>
    /// <para>Logs message to the Unity Console (identical to Debug.Log).</para>
    /// <para>this will be logged independently of Debug Level.</para>
    /// <para>REMEMBER to delete any usages of this method before shipping the Editor.</para>
    /// </summary>
    public static void LogAnyway(object obj)
    {
        LogAnyway(obj, Color.white);
    }
    /// <summary>
    /// <para>Logs message to the Unity Console (identical to Debug.Log).</para>
    /// <para>this will be logged independently of Debug Level.</para>
    /// <para>REMEMBER to delete any usages of this method before shipping the Editor.</para>
    /// </summary>
    public static void LogAnyway(object obj, Color32 color)
    {
        if (obj == null)
        {
            // Each channel is written with ToString("X") without padding, so 255 gives "FF" but 0
            // gives "0"; white becomes "#FFFFFF" and black becomes "#000".
            Debug.Log("<color=#"+ color.r.ToString("X")+ color.g.ToString("X")+ color.b.ToString("X")+ ">!null reference!</color>");

            return;
        }

        Debug.Log("<color=#" + color.r.ToString("X") + color.g.ToString("X") + color.b.ToString("X") + ">" + obj.ToString() + "</color>");
    }


    /// <summary>
    /// Logs message to the Unity Console (identical to Debug.Log).
    /// </summary>
    public static void Log(object obj)
    {
        // A null object is turned into an empty string, so the colored overload logs empty text
        // rather than the null marker.
        if (obj == null)
            Log("", COLOR_LOG);
        else
            Log(obj.ToString(), COLOR_LOG);
    }
    public static void LogWarning(object obj)
    {
        if (obj == null)
            LogWarning("", COLOR_LOG_WARNING);
        else
            LogWarning(obj.ToString(), COLOR_LOG_WARNING);
    }
    public static void LogError(object obj)
    {
        if (obj == null)
            LogError("", COLOR_LOG_ERROR);
        else
            LogError(obj.ToString(), COLOR_LOG_ERROR);
    }
    public static void LogException(Exception exc)
    {
        // A null exception is dropped without any output.
        if (level<=DebugLevel.Errors)
        {
            if (exc != null)
                Debug.LogException(exc);
        }
    }

    public static void LogWarning(object obj, Color32 color)
    {
        if (level <= DebugLevel.Warnings)
        {
            if (obj == null)
            {
                Debug.LogWarning("<color=#"+ color.r.ToString("X")+ color.g.ToString("X")+ color.b.ToString("X")+ ">!null reference!</color>");

                return;
            }

            Debug.LogWarning("<color=#"+ color.r.ToString("X")+ color.g.ToString("X")+ color.b.ToString("X")+ ">"+ obj.ToString() + "</color>");
        }
    }
    public static void LogError(object obj, Color32 color)
    {
        if (level <= DebugLevel.Errors)
        {
            if (obj == null)
            {
                Debug.LogError("<color=#"+ color.r.ToString("X")+ color.g.ToString("X")+ color.b.ToString("X")+ ">!null reference!</color>");

                return;
            }

            // Adds "FF" after the RGB digits, so this tag also carries an alpha byte.
            Debug.LogError("<color=#"+ color.r.ToString("X")+ color.g.ToString("X")+ color.b.ToString("X")+ "FF>"+ obj.ToString() + "</color>");
        }
    }
    public static void Log(object obj, Color32 color)
    {
        if (level <= DebugLevel.Normal)
        {
            if (obj == null)
            {
                Debug.Log("<color=#" + color.r.ToString("X") + color.g.ToString("X") + color.b.ToString("X") + ">!null reference!</color>");

                return;
            }

            Debug.Log("<color=#" + color.r.ToString("X") + color.g.ToString("X") + color.b.ToString("X") + ">" + obj.ToString() + "</color>");
        }
    }

    /// <summary>
    /// Uses white rather than the license-based colors that Log uses.
    /// </summary>
    public static void LogPerformance(object obj)
    {
        LogPerformance(obj, Color.white);
    }

    public static void LogPerformance(object obj, Color32 color)
    {
        if (level <= DebugLevel.Performance)
        {
            if (obj == null)
            {
                Debug.Log("<color=#" + color.r.ToString("X") + color.g.ToString("X") + color.b.ToString("X") + ">!null reference!</color>");

                return;
            }

            Debug.Log("<color=#" + color.r.ToString("X") + color.g.ToString("X") + color.b.ToString("X") + ">" + obj.ToString() + "</color>");
        }
    }
}
