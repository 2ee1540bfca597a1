/*
 * Describes a model entry whose path doubles as its value, with sensors to ignore and nested model
 * definitions.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [Serializable]
    public struct MlModel : IValuable
    {
        public string path;
        public string[] ignore_sensors;
        public MlModelDefinition[] models;
        public string AsValue() { return path; }
    }
}
