/*
 * One export-rate option set in the inspector: AsValue returns its serialized name, and Fps
 * returns the numeric rate.
 */
using System;
using Jalvorix.Smartsuit;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources.Enum
{
    [Serializable]
    public class FpsExportStandard : IValuable
    {
        [SerializeField] private string _name;
        [SerializeField] private float _fps;

        public float Fps => _fps;

        public string AsValue()
        {
            return _name;
        }
    }
}
