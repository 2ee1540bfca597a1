/*
 * Pairs an MlModelType (left or right, ball or heel) with a model string. Both the enum and the
 * struct are marked Serializable.
 */
using System;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;

namespace Jalvorix.Smartsuit.Studio {
[Serializable]
public enum MlModelType {
    LEFT_BALL,
    LEFT_HEEL,
    RIGHT_BALL,
    RIGHT_HEEL
}

[Serializable]
public struct MlModelDefinition {
    public MlModelType modelType;
    public string model;
}
}
