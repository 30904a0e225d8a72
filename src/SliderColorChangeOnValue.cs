/*
 * Switches an Image between a configured color and its original color, depending on whether a
 * passed value equals the configured one. Start captures the original color once.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderColorChangeOnValue : MonoBehaviour {
	[SerializeField] private Image targetGraphic;
	[SerializeField, Tooltip("the value when the color should be changed")] private float value = 1;
	[SerializeField] private Color changeColor;

	private Color defaultColor;
	private bool savedOriginalColor;

	private void Start() {
		SaveColor();
	}

	private void SaveColor() {
		if (!savedOriginalColor && targetGraphic != null) {
			defaultColor = targetGraphic.color;
			savedOriginalColor = true;
		}
	}

	/// <summary>
	/// Equality is exact. For example, with value 1, passing 1 applies changeColor and any other
	/// number restores the saved color.
	/// </summary>
	public void ValidateValue(float value) {
        if (value == this.value) {
            SaveColor();
			ChangeColor(changeColor);
		}
		else ChangeColor(defaultColor);
	}

	private void ChangeColor(Color color) {
		if (targetGraphic != null) targetGraphic.color = color;
	}
}
