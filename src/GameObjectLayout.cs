/*
 * Places a list of objects in a row centred on a target, with fixed spacing between them. An empty
 * list leaves everything unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameObjectLayout
{
	public static void LayoutHorizontallyCentered(this List<GameObject> objects, GameObject centerOn = null, float spacing = 0)
	{
		if (objects.Count == 0) {
			return;
		}
		float totalWidth = 0;
		foreach (var obj in objects) {
			totalWidth += obj.GetWidth ();
		}
		var centerOnExplicitlySpecified = centerOn != null;
		if (!centerOnExplicitlySpecified) {
			centerOn = objects [0].transform.parent.gameObject;
		}
		// For two 200-wide objects with a spacing of 100, the total width is 500.
		totalWidth += spacing * (objects.Count  - 1);

		float leftPadding = (centerOn.GetWidth () - totalWidth) / 2.0f;

		if (centerOnExplicitlySpecified) {
			float x = centerOn.GetRectTransformLocalTopLeft ().x + leftPadding;
			foreach (var obj in objects) {
				obj.SetRectTransformLocalPositionLeft (x);
				x += obj.GetWidth () + spacing;
			}
		} else {
			// With no target, the parent is used and positions are given as fractions of its
			// width. For example, in a 1000-wide parent the objects above start at 0.25 and 0.55.
			float x = leftPadding / centerOn.GetWidth ();
			foreach (var obj in objects) {
				obj.SetRectTransformPositionLeftRelativeToParent(x);
				x += (obj.GetWidth () + spacing) / centerOn.GetWidth ();
			}
		}
	}
}
