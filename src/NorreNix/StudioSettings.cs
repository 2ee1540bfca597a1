using System;
using System.Collections.Generic;

namespace NorreNix
{
    /// <summary>
    /// The studio-wide settings file's contents: the known solutions and a few player options.
    /// </summary>
    [Serializable]
    public class StudioSettings
    {
        public List<Solution> solutions = new List<Solution>();
        public int portNumber;
        public bool autoQuality;
        public int qualityLevel;
        public float volume;
    }
}
