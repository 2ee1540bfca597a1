/*
 * Keeps each prop as its own JSON file in a "props" folder under persistent data, named by the
 * prop's uuid with a ".prop" extension. Save replaces the file, Delete removes it and LoadProps
 * reads back every prop file found.
 */
using System.Collections.Generic;
using System.IO;
using Studio.Scripts.Definitions;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    public abstract class SourcePersistorProp : ScriptableObject
    {
        public abstract bool Save(Prop profile);
        public abstract bool Delete(Prop p);
        public abstract List<Prop> LoadProps();
    }

    [CreateAssetMenu(fileName = "PersistorPropSJson.Asset", menuName = "Studio/Persistors/Prop persistor json", order = 2)]
    public class SourcePersistorPropBinary : SourcePersistorProp
    {
        string propDirectory
        {
            get
            {
                return Jalvorix.CrossPlatform.PathPersistentData("props");
            }
        }

        /// <summary>
        /// Returns false when no file exists for this uuid, and true after deleting it.
        /// </summary>
        public override bool Delete(Prop prop)
        {
            string filepath = Jalvorix.CrossPlatform.Path(propDirectory, prop.uuid + ".prop");
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
                return true;
            }
            return false;
        }

        public override List<Prop> LoadProps()
        {
            // Creating the folder first lets GetFiles run on first use and return an empty list.
            if (!Directory.Exists(propDirectory)) Directory.CreateDirectory(propDirectory);
            List<Prop> props = new List<Prop>();
            var files = Directory.GetFiles(propDirectory, "*.prop");
            foreach (var file in files)
            {
                props.Add(StudioSerializerUtility.FromJSon<Prop>(File.ReadAllText(file)));
            }
            return props;
        }

        public override bool Save(Prop prop)
        {
            string filepath = Jalvorix.CrossPlatform.Path(propDirectory, prop.uuid + ".prop");
            // Removes any earlier file for the same uuid before writing, so a save always replaces
            // it.
            Delete(prop);
            File.WriteAllText(filepath, StudioSerializerUtility.ToJson(prop));
            return true;
        }
    }
}
