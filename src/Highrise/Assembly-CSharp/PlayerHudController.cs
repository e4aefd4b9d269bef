/*
 * Caches the screen UI document's root visual element at Awake in a public field.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PlayerHudController : MonoBehaviour {
	public VisualElement rootVisualElement;

	private void Awake() {
		rootVisualElement = Object.FindObjectOfType<ScreenUIHolder>().GetComponent<UIDocument>().rootVisualElement;
	}
}
