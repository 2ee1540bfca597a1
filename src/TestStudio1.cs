/*
 * Play-mode test that waits one frame, loads the splash scene, then waits 60 seconds without any
 * assertions.
 */
using System.Collections;
using NUnit.Framework;
using UnityEngine.TestTools;

public class TestStudio1 : UITest
{
    [SetUp]
    public void Init()
    {
    }

    [UnityTest]
    public IEnumerator StudioLoading()
    {
        yield return null;
        yield return LoadScene("SmartSuit Studio SPLASH");
        yield return new UnityEngine.WaitForSeconds(60);
    }
}
