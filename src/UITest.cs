using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of the play-mode UI tests: loads scenes and waits for them.
/// </summary>
public abstract class UITest
{
    protected IEnumerator LoadScene(string name)
    {
        var operation = SceneManager.LoadSceneAsync(name);
        while (operation != null && !operation.isDone)
            yield return null;
    }
}
