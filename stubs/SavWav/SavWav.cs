// Stand-in for the SavWav script: writes an AudioClip's samples to a 16-bit PCM WAV file.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class SavWav
{
    /// <summary>
    /// Creates the folder when missing. Samples are clamped to [-1, 1] before scaling to 16 bits.
    /// </summary>
    public static bool Save(string filepath, AudioClip clip)
    {
        if (clip == null)
        {
            Debug.LogError("SavWav: no clip to save to " + filepath);
            return false;
        }
        // The path is used as given, while the SavWav script adds a missing ".wav" and combines
        // the name with Application.persistentDataPath.
        var folder = Path.GetDirectoryName(filepath);
        if (!string.IsNullOrEmpty(folder))
        {
            Directory.CreateDirectory(folder);
        }

        var samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        int dataSize = samples.Length * 2;

        using (var writer = new BinaryWriter(File.Create(filepath)))
        {
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + dataSize);
            writer.Write(Encoding.ASCII.GetBytes("WAVE"));
            writer.Write(Encoding.ASCII.GetBytes("fmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)clip.channels);
            writer.Write(clip.frequency);
            writer.Write(clip.frequency * clip.channels * 2);
            writer.Write((short)(clip.channels * 2));
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(dataSize);
            foreach (var sample in samples)
            {
                writer.Write((short)(Math.Max(-1f, Math.Min(1f, sample)) * short.MaxValue));
            }
        }
        return true;
    }
}
