/*
 * Load has the UIFont's dynamic font pre-render every character of text at each size in fontSizes;
 * nothing happens without a font.
 */
using UnityEngine;

public class FontLoader : MonoBehaviour {
	public UIFont dynamicFont;
	public FontStyle style;
	public int[] fontSizes = new int[]{60,75};
	public string text = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!@#$%^&*()+-,./?:;'";

	public void Load() {
		if (dynamicFont != null) {
			foreach (int fontSize in fontSizes) {
				dynamicFont.dynamicFont.RequestCharactersInTexture(text, fontSize, style);
			}
		}
	}
}
