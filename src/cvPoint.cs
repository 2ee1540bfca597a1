/// <summary>
/// A face-tracking point slot of JalvorixFace.
/// </summary>
[System.Serializable]
public struct cvPoint
{
}
