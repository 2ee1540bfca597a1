/*
 * Delegates to RecordingSerializer13 with version 20, which changes only the header version
 * written and the pointer block's size and decoding.
 */
using System;
using UnityEngine;
using Jalvorix.Smartsuit;
using NorreNix;
using UnityEngine.Rendering;

public class RecordingSerializer14 {

    public const byte file_version = 20;

    public static RecInfo Read(String path) {
        return RecordingSerializer13.Read(path, file_version);
    }

    public static void WriteRecording(RecInfo rec, String path) {
        RecordingSerializer13.WriteRecording(rec, path, file_version);
    }

    


}
