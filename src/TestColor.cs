/*
 * Moves the Image to a random screen position on start, then keeps it half filled.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestColor : MonoBehaviour
{
	Image img;

	void Start()
	{
		img = GetComponent<Image>();
		transform.position = new Vector2(Random.Range(0, Screen.width), Random.Range(0, Screen.height));
	}

	// Update is called once per frame
	void Update()
	{
		img.fillAmount = 0.5f;
		// Scaling a Color halves every channel, alpha included, so the yellow becomes darker and
		// half transparent.
		img.color = Color.yellow * 0.5f;
	}
}
