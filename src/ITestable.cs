/// <summary>
/// A UI element that can check its own wiring; DebugUnityTest tells what is wrong.
/// </summary>
public interface ITestable
{
    bool UnityTest();
    string DebugUnityTest();
}
