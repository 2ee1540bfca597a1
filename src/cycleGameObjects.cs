using Jalvorix;
using UnityEngine;

public class cycleGameObjects : MonoBehaviour
{
	public GameObject[] m_gameObjects;
	public KeyCode cycleKey;

	int selected;

	void activate (int n) {
		for (int i = 0; i < m_gameObjects.Length; i++)
		{
			// Every other entry is deactivated, so only index n stays active.
			m_gameObjects[i].SetActive((i == n));
		}
	}

	// Start is called before the first frame update
	void Start( ) {
		selected = 0;
		activate(selected);
	}

	// Update is called once per frame
	void Update( ) {
		// Key presses are ignored while KeyState.KeyEdit is set.
		if (!KeyState.KeyEdit && Input.GetKeyDown(cycleKey))
		{
			// This wraps to 0 after the last entry. For example, index 2 of 3 becomes 0.
			selected = Mathf.RoundToInt(Mathf.Repeat(selected + 1, m_gameObjects.Length));
			activate(selected);
			
		}
	}
}
