/*
 * Serializable project record holding its name, recording count, export folder, open hierarchy
 * entries and default profile names, with the Guid and Version that IDatabaseType requires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorreNix
{
    [Serializable]
    public class ProjectFile : IDatabaseType
    {
        public string projectName;

        public int numOfRecordings;

        public string exportFolder;

        public List<string> openHierarchy = new List<string>();

        public List<string> defaultProfileNames = new List<string>();

        public Guid Guid { get; set; }

        public int Version { get; set; }
    }
}
