/*
 * Persists recording meta files as JSON text and falls back to the older binary reader when the
 * JSON does not work. Load tries JSON first. It uses StudioSerializer_v1_0.ReadMetaFile when the
 * content fails LooksLikeValidToMe, parses to null, or throws. A missing file gives a new empty
 * RecMetaFile.
 */
using System.IO;
using System.Text;
using NorreNix;
using Studio.Scripts.Definitions;
using UnityEngine;
using UnityEngine.Serialization;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    [CreateAssetMenu(fileName = "PersistorBodyModelBinary.Asset", menuName = "Studio/Persistors/Meta file binary", order = 2)]
	public class SourcePersistorMetaFileBinary : SourcePersistorMetaFile
	{
		public override bool Save(string path, RecMetaFile metaFile)
		{
			// The suffix is appended only when absent, so "take1" and "take1.meta" both write to
			// "take1.meta".
			if (!path.EndsWith(".meta"))
			{
				path += ".meta";
			}

			string json = StudioSerializerUtility.ToJson(metaFile);
			File.WriteAllText(path, json);

			return true;
		}

		public override RecMetaFile Load(string path)
		{
			Debug.LogWarning("Trying to load meta file : " + path);
			// Load adds no suffix, so the caller must pass the full path that Save wrote to, or
			// this returns an empty meta file.
			if (!File.Exists(path))
			{
				return new RecMetaFile();
			}

			try
			{
				var content = File.ReadAllText(path);
				RecMetaFile metaFile = null;
				if (StudioSerializerUtility.LooksLikeValidToMe(content))
				{
					metaFile = StudioSerializerUtility.FromJSon<RecMetaFile>(content);
				}

				if (metaFile == null)
				{
					Debug.LogError("Failed to read json meta file. Trying to read as binary.");
					return StudioSerializer_v1_0.ReadMetaFile(path);
				}

				return metaFile;
			}
			catch (System.Exception e)
			{
				Debug.LogError("Failed to read json meta file. Trying to read as binary.\n" + e.Message + "\n" + e.StackTrace);
				// The binary reader runs inside the catch block, so any exception it throws
				// reaches the caller.
				return StudioSerializer_v1_0.ReadMetaFile(path);
			}
		}

		/// <summary>
		/// Reads the first four bytes and compares them with known byte order marks; for example,
		/// EF BB BF selects UTF8. A file with no recognised mark falls back to ASCII, and so does
		/// one shorter than four bytes, whose unread bytes stay zero.
		/// </summary>
		public static Encoding GetEncoding(string filename)
		{
			var bom = new byte[4];
			using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read))
			{
				file.Read(bom, 0, 4);
			}

			// Analyze the BOM
			if (bom[0] == 0x2b && bom[1] == 0x2f && bom[2] == 0x76)
			{
				return Encoding.UTF7;
			}

			if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf)
			{
				return Encoding.UTF8;
			}

			if (bom[0] == 0xff && bom[1] == 0xfe)
			{
				return Encoding.Unicode; //UTF-16LE
			}

			if (bom[0] == 0xfe && bom[1] == 0xff)
			{
				return Encoding.BigEndianUnicode; //UTF-16BE
			}

			if (bom[0] == 0 && bom[1] == 0 && bom[2] == 0xfe && bom[3] == 0xff)
			{
				return Encoding.UTF32;
			}

			return Encoding.ASCII;
		}
	}
}
