/*
 * Helpers for a GameObject's UI Image. They give the sprite's width-to-height ratio, with 1 when
 * the height is zero, and they add an Image whose sprite is loaded by name from Resources and
 * whose rect is sized to the sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public static class GameObjectImageExtensions
{
	public static float ImageAspectRatio(this GameObject self)
	{
		float width = self.GetComponent<Image> ().sprite.rect.width;
		float height = self.GetComponent<Image> ().sprite.rect.height;
		if (height != 0) {
			return width / height;
		} else {
			return 1.0f;
		}
	}

	public static void AddImageComponent (this GameObject self, string imageName)
	{
		var component = self.AddComponent<Image>();
		self.SetImage(imageName);
		// The rect takes the sprite's own rect size.
		self.SetRectTransformSize (new Vector2 (component.sprite.rect.width, component.sprite.rect.height));
	}

	public static void SetImage (this GameObject self, string imageName)
	{
		self.GetComponent<Image> ().sprite = Resources.Load<Sprite> (imageName);
	}
}
