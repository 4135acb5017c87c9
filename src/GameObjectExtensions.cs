/*
 * Static GameObject extensions with no state of their own: RectTransform layout, alpha, visibility
 * and frame-by-frame animation, Text content and font size, and a Collider2D switch. Every helper
 * fetches the component it needs with GetComponent on each call. Higher helpers build on lower
 * ones: edge getters read corner getters, which read local position, size and pivot, and the edge
 * and parent-relative setters end in the local-position setters. Alpha helpers pick one component
 * by a fixed priority, and the fades and flash read and write through GetAlpha and SetAlpha. The
 * animations are iterators that advance one step per frame via yield return null.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Every method here needs a RectTransform on the object, and the parent-based ones also need a
/// parent that has one.
/// </summary>
public static class GameObjectRectTransformExtensions {
    public static void SetScaleToInverseOfParent(this GameObject self) {
        // Each component becomes the reciprocal of the parent's, e.g. a parent scale of (2, 4, 1)
        // gives (0.5, 0.25, 1), so the two scales multiply to one.
        Vector3 parentScale = self.transform.parent.gameObject.GetComponent<RectTransform>().localScale;
        self.GetComponent<RectTransform>().localScale = new Vector3(
            1f / parentScale.x,
            1f / parentScale.y,
            1f / parentScale.z
        );
    }

    public static void SetRectTransformSize(this GameObject self, Vector2 size) {
        // Unity adjusts sizeDelta so the rect ends up exactly this size whatever the anchors;
        // width is set first, then height.
        self.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        self.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
    }

    public static Vector2 GetRectTransformSize(this GameObject self) {
        // rect.size is the real rendered size rather than sizeDelta, so it stays correct for
        // stretched anchors.
        return self.GetComponent<RectTransform>().rect.size;
    }

    public static Vector2 GetRectTransformPosition(this GameObject self) {
        // World position of the pivot; the implicit conversion to Vector2 drops z.
        return self.GetComponent<RectTransform>().position;
    }

    public static void SetRectTransformPosition(this GameObject self, Vector2 position) {
        // The Vector2 converts to a Vector3 with z = 0, so the world z is reset to zero.
        self.GetComponent<RectTransform>().position = position;
    }

    public static void SetRectTransformPositionX(this GameObject self, float x) {
        // Keeps the current world y; z is reset to zero as in SetRectTransformPosition.
        self.GetComponent<RectTransform>().position = new Vector2(x, self.GetRectTransformPosition().y);
    }

    public static void SetRectTransformPositionY(this GameObject self, float y) {
        self.GetComponent<RectTransform>().position = new Vector2(self.GetRectTransformPosition().x, y);
    }

    public static Vector2 GetRectTransformLocalPosition(this GameObject self) {
        // Local pivot position in the parent's space, with z dropped.
        return self.GetComponent<RectTransform>().localPosition;
    }

    /// <summary>
    /// Works from the pivot for any pivot value, e.g. pivot (0, 0), size (100, 50) and local
    /// position (10, 20) give centre (60, 45) and bottom-left (10, 20).
    /// </summary>
    public static Vector2 GetRectTransformLocalBottomLeft(this GameObject self) {
        var pos = self.GetRectTransformLocalPosition();
        var size = self.GetRectTransformSize();
        var pivot = self.GetComponent<RectTransform>().pivot;

        // Moves from the pivot to the rect's centre: with pivot 0.5 the shift is zero, with pivot
        // 0 it is half the size.
        pos.x += size.x * (0.5f-pivot.x);
        pos.y += size.y * (0.5f-pivot.y);

        pos.x -= size.x / 2f;
        pos.y -= size.y / 2f;

        return pos;
    }

    /// <summary>
    /// Same centre step as bottom-left, then right by half the width and down by half the height.
    /// </summary>
    public static Vector2 GetRectTransformLocalBottomRight(this GameObject self) {
        var pos = self.GetRectTransformLocalPosition();
        var size = self.GetRectTransformSize();
        var pivot = self.GetComponent<RectTransform>().pivot;

        pos.x += size.x * (0.5f-pivot.x);
        pos.y += size.y * (0.5f-pivot.y);

        pos.x += size.x / 2f;
        pos.y -= size.y / 2f;

        return pos;
    }

    /// <summary>
    /// Same centre step, then left by half the width and up by half the height.
    /// </summary>
    public static Vector2 GetRectTransformLocalTopLeft(this GameObject self) {
        var pos = self.GetRectTransformLocalPosition();
        var size = self.GetRectTransformSize();
        var pivot = self.GetComponent<RectTransform>().pivot;

        pos.x += size.x * (0.5f-pivot.x);
        pos.y += size.y * (0.5f-pivot.y);

        pos.x -= size.x / 2f;
        pos.y += size.y / 2f;

        return pos;
    }

    /// <summary>
    /// Same centre step, then right and up by half the size.
    /// </summary>
    public static Vector2 GetRectTransformLocalTopRight(this GameObject self) {
        var pos = self.GetRectTransformLocalPosition();
        var size = self.GetRectTransformSize();
        var pivot = self.GetComponent<RectTransform>().pivot;

        pos.x += size.x * (0.5f-pivot.x);
        pos.y += size.y * (0.5f-pivot.y);

        pos.x += size.x / 2f;
        pos.y += size.y / 2f;

        return pos;
    }

    /// <summary>
    /// The four edge getters reuse the corners: Top and Left read top-left, Right reads top-right
    /// and Bottom reads bottom-left.
    /// </summary>
    public static float GetRectTransformLocalTop(this GameObject self) {
        return self.GetRectTransformLocalTopLeft().y;
    }

    public static float GetRectTransformLocalRight(this GameObject self) {
        return self.GetRectTransformLocalTopRight().x;
    }

    public static float GetRectTransformLocalLeft(this GameObject self) {
        return self.GetRectTransformLocalTopLeft().x;
    }

    public static float GetRectTransformLocalBottom(this GameObject self) {
        return self.GetRectTransformLocalBottomLeft().y;
    }

    public static void SetRectTransformLocalPosition(this GameObject self, Vector2 position) {
        // Local z is reset to zero by the Vector2 to Vector3 conversion.
        self.GetComponent<RectTransform>().localPosition = position;
    }

    public static void SetRectTransformLocalPositionX(this GameObject self, float x) {
        // Keeps the current local y and only replaces x.
        self.GetComponent<RectTransform>().localPosition = new Vector2(x, self.GetRectTransformLocalPosition().y);
    }

    public static void SetRectTransformLocalPositionY(this GameObject self, float y) {
        self.GetComponent<RectTransform>().localPosition = new Vector2(self.GetRectTransformLocalPosition().x, y);
    }

    /// <summary>
    /// Places the top edge at the given local y for a centred pivot. The pivot correction uses this
    /// object's own height. The Left, Right and Bottom variants follow the same pattern.
    /// </summary>
    public static void SetRectTransformLocalPositionTop(this GameObject self, float top) {
        var height = self.GetRectTransformSize().y;
        var abs = top - height / 2;
        var pivot = self.GetComponent<RectTransform>().pivot;
        // Pivot term worked through: pivot.y 1, height 40 and top 100 give 100 - 20 + 20 = 100,
        // the pivot sitting on the top edge; pivot 0.5 gives 80, the centre.
        abs += height * (pivot.y - 0.5f);
        self.SetRectTransformLocalPositionY(abs);
    }

    public static void SetRectTransformLocalPositionLeft(this GameObject self, float left) {
        var width = self.GetRectTransformSize().x;
        var abs = left + width / 2;
        var pivot = self.GetComponent<RectTransform>().pivot;
        // With pivot.x 0, width 30 and left -50 the result is -50 + 15 - 15 = -50; with pivot 0.5
        // it is -35, the centre.
        abs += width * (pivot.x - 0.5f);
        self.SetRectTransformLocalPositionX(abs);
    }

    public static void SetRectTransformLocalPositionRight(this GameObject self, float right) {
        var width = self.GetRectTransformSize().x;
        var abs = right - width / 2;
        var pivot = self.GetComponent<RectTransform>().pivot;
        // With pivot.x 1, width 30 and right 60 the result is 60 - 15 + 15 = 60.
        abs += width * (pivot.x - 0.5f);
        self.SetRectTransformLocalPositionX(abs);
    }

    public static void SetRectTransformLocalPositionBottom(this GameObject self, float bottom) {
        var height = self.GetRectTransformSize().y;
        var abs = bottom + height / 2;
        var pivot = self.GetComponent<RectTransform>().pivot;
        // With pivot.y 0 and height 40 the result equals the bottom value itself.
        abs += height * (pivot.y - 0.5f);
        self.SetRectTransformLocalPositionY(abs);
    }

    public static Rect GetRectTransformRect(this GameObject self) {
        // Rect in this object's own local space, with its origin at the pivot.
        return self.GetComponent<RectTransform>().rect;
    }

    /// <summary>
    /// pos is a normalised coordinate in rect: (0, 0) is its min corner and (1, 1) its max, e.g.
    /// rect (-50, -25, 100, 50) with pos (0.5, 0.5) gives (0, 0). The result is written as
    /// localPosition, so rect is read in the parent's space.
    /// </summary>
    public static void SetRectTransformLocalPositionInRect(this GameObject self, Vector2 pos, Rect rect) {
        self.SetRectTransformLocalPosition(new Vector2(
            rect.x + pos.x * rect.width,
            rect.y + pos.y * rect.height));
    }

    /// <summary>
    /// Intervals are fractions of the parent's size measured from its bottom-left corner; the pivot
    /// term converts that to the parent's pivot-based local space. Parent size (200, 100), pivot
    /// centred and intervals (0.25, 1) give (50 - 100, 100 - 50) = (-50, 50).
    /// </summary>
    public static void SetRectTransformPositionRelativeToParent(this GameObject self, float xInterval, float yInterval) {
        var parent = self.transform.parent.gameObject;

        var pos = new Vector2(parent.GetRectTransformSize().x * xInterval, parent.GetRectTransformSize().y * yInterval);
        pos.x -= parent.GetRectTransformSize().x * parent.GetComponent<RectTransform>().pivot.x;
        pos.y -= parent.GetRectTransformSize().y * parent.GetComponent<RectTransform>().pivot.y;
        self.SetRectTransformLocalPosition(pos);
    }

    /// <summary>
    /// X-only form of the same fraction-of-parent placement; y is kept.
    /// </summary>
    public static void SetRectTransformPositionXRelativeToParent(this GameObject self, float interval) {
        var parent = self.transform.parent.gameObject;

        var pos = parent.GetRectTransformSize().x * interval;
        pos -= parent.GetRectTransformSize().x * parent.GetComponent<RectTransform>().pivot.x;
        self.SetRectTransformLocalPositionX(pos);
    }

    /// <summary>
    /// Y-only form of the same fraction-of-parent placement; x is kept.
    /// </summary>
    public static void SetRectTransformPositionYRelativeToParent(this GameObject self, float interval) {
        var parent = self.transform.parent.gameObject;

        var pos = parent.GetRectTransformSize().y * interval;
        pos -= parent.GetRectTransformSize().y * parent.GetComponent<RectTransform>().pivot.y;
        self.SetRectTransformLocalPositionY(pos);
    }

    /// <summary>
    /// Places this object's top-left corner at the fraction point, moving its position right and
    /// down by half its size; its own pivot is not read, so the offset matches a centred pivot.
    /// </summary>
    public static void SetTopLeftRelativeToParent(this GameObject self, float xInterval, float yInterval) {
        var parent = self.transform.parent.gameObject;

        var pos = new Vector2(parent.GetRectTransformSize().x * xInterval, parent.GetRectTransformSize().y * yInterval);
        pos.x -= parent.GetRectTransformSize().x * parent.GetComponent<RectTransform>().pivot.x;
        pos.y -= parent.GetRectTransformSize().y * parent.GetComponent<RectTransform>().pivot.y;

        pos.x += self.GetRectTransformSize().x / 2;
        pos.y -= self.GetRectTransformSize().y / 2;

        self.SetRectTransformLocalPosition(pos);
    }

    /// <summary>
    /// Same fraction point, shifted left and down by half this object's size so its top-right
    /// corner lands there, again matching a centred pivot.
    /// </summary>
    public static void SetTopRightRelativeToParent(this GameObject self, float xInterval, float yInterval) {
        var parent = self.transform.parent.gameObject;

        var pos = new Vector2(parent.GetRectTransformSize().x * xInterval, parent.GetRectTransformSize().y * yInterval);
        pos.x -= parent.GetRectTransformSize().x * parent.GetComponent<RectTransform>().pivot.x;
        pos.y -= parent.GetRectTransformSize().y * parent.GetComponent<RectTransform>().pivot.y;

        pos.x -= self.GetRectTransformSize().x / 2;
        pos.y -= self.GetRectTransformSize().y / 2;

        self.SetRectTransformLocalPosition(pos);
    }

    /// <summary>
    /// Moves this object half its height below the fraction line so its top edge rests on it.
    /// </summary>
    public static void SetRectTransformPositionTopRelativeToParent(this GameObject self, float interval) {
        var parent = self.transform.parent.gameObject;

        var pos = parent.GetRectTransformSize().y * interval;
        pos -= parent.GetRectTransformSize().y * parent.GetComponent<RectTransform>().pivot.y;

        pos -= self.GetRectTransformSize().y * 0.5f;

        self.SetRectTransformLocalPositionY(pos);
    }

    /// <summary>
    /// Moves half the width right of the fraction line so the left edge rests on it.
    /// </summary>
    public static void SetRectTransformPositionLeftRelativeToParent(this GameObject self, float interval) {
        var parent = self.transform.parent.gameObject;

        var pos = parent.GetRectTransformSize().x * interval;
        pos -= parent.GetRectTransformSize().x * parent.GetComponent<RectTransform>().pivot.x;

        pos += self.GetRectTransformSize().x / 2;

        self.SetRectTransformLocalPositionX(pos);
    }

    /// <summary>
    /// Moves half the width left of the fraction line so the right edge rests on it.
    /// </summary>
    public static void SetRectTransformPositionRightRelativeToParent(this GameObject self, float interval) {
        var parent = self.transform.parent.gameObject;

        var pos = parent.GetRectTransformSize().x * interval;
        pos -= parent.GetRectTransformSize().x * parent.GetComponent<RectTransform>().pivot.x;

        pos -= self.GetRectTransformSize().x / 2;

        self.SetRectTransformLocalPositionX(pos);
    }

    /// <summary>
    /// Moves half the height above the fraction line so the bottom edge rests on it.
    /// </summary>
    public static void SetRectTransformPositionBottomRelativeToParent(this GameObject self, float interval) {
        var parent = self.transform.parent.gameObject;

        var pos = parent.GetRectTransformSize().y * interval;
        pos -= parent.GetRectTransformSize().y * parent.GetComponent<RectTransform>().pivot.y;

        pos += self.GetRectTransformSize().y / 2;

        self.SetRectTransformLocalPositionY(pos);
    }

    /// <summary>
    /// Null when the object has no parent, so GetParentRectTransformSize gives a zero size.
    /// </summary>
    public static GameObject GetParentObject(this GameObject self) {
        return self.transform.parent == null ? null : self.transform.parent.gameObject;
        
    }

    public static Vector2 GetParentRectTransformSize(this GameObject self) {
        var parent = self.GetParentObject();

        if (parent == null) { return Vector2.zero; }

        return parent.GetRectTransformSize();
    }

    /// <summary>
    /// Reads the parent directly, so a parent is required; with maintainAspectRatio and an Image
    /// the height follows the new width.
    /// </summary>
    public static void SetRectTransformWidthToFactorOfParent(this GameObject self, float factor, bool maintainAspectRatio = false) {
        var parent = self.transform.parent.gameObject;
        self.SetRectTransformWidth(parent.GetRectTransformSize().x * factor, maintainAspectRatio);
    }

    public static void SetRectTransformHeightToFactorOfParent(this GameObject self, float factor, bool maintainAspectRatio = false) {
        var parent = self.transform.parent.gameObject;
        self.SetRectTransformHeight(parent.GetRectTransformSize().y * factor, maintainAspectRatio);
    }

    public static void SetRectTransformWidth(this GameObject self, float width, bool maintainAspectRatio = false) {
        float height = self.GetRectTransformSize().y;
        if (self.GetComponent<Image>() != null && maintainAspectRatio) {
            // Divides by ImageAspectRatio, so that value acts as width over height: width 200 and
            // ratio 2 give height 100.
            height = width / self.ImageAspectRatio();
        }
        self.SetRectTransformSize(new Vector2(width, height));
    }

    public static void SetRectTransformHeight(this GameObject self, float height, bool maintainAspectRatio = false) {
        float width = self.GetRectTransformSize().x;
        if (self.GetComponent<Image>() != null && maintainAspectRatio) {
            // Multiplies by the ratio: height 50 and ratio 2 give width 100.
            width = height * self.ImageAspectRatio();
        }
        self.SetRectTransformSize(new Vector2(width, height));
    }

    /// <summary>
    /// Width is set first, and the height call then reads that new width, so both axes end up
    /// scaled; aspect is not kept, e.g. factor 0.5 on a (400, 200) parent gives (200, 100).
    /// </summary>
    public static void SetRectTransformSizeToFactorOfParent(this GameObject self, float factor) {
        var parent = self.transform.parent.gameObject;
        self.SetRectTransformWidth(parent.GetRectTransformSize().x * factor);
        self.SetRectTransformHeight(parent.GetRectTransformSize().y * factor);
    }
}

/// <summary>
/// Each dispatching method picks one component by a fixed priority and touches no other.
/// </summary>
public static class GameObjectSpriteRendererExtensions {
    /// <summary>
    /// Checks SpriteRenderer, then Image, then Text, and skips CanvasGroup, unlike SetAlpha. The
    /// Image path goes through SetAlphaImage, so hiding also deactivates the object.
    /// </summary>
    public static void SetHidden(this GameObject self, bool hidden) {
        if (self.GetComponent<SpriteRenderer>() != null) {
            self.GetComponent<SpriteRenderer>().enabled = !hidden;
        } else if (self.GetComponent<Image>() != null) {
            self.SetAlphaImage(hidden ? 0f : 1f);
        } else if (self.GetComponent<Text>() != null) {
            self.SetAlphaText(hidden ? 0f : 1f);
        }
    }

    public static bool GetHidden(this GameObject self) {
        if (self.GetComponent<SpriteRenderer>() != null) {
            return !self.GetComponent<SpriteRenderer>().enabled;
        } else if (self.GetComponent<Image>() != null) {
            // The 0.01 threshold matches the one SetAlphaImage and SetAlphaCanvasGroup use for
            // hiding.
            return self.GetComponent<Image>().color.a < 0.01f;
        } else if (self.GetComponent<Text>() != null) {
            return self.GetComponent<Text>().color.a < 0.01f;
        }
        return false;
    }

    /// <summary>
    /// CanvasGroup ranks above Image and Text, so an object that has both fades as a group instead
    /// of changing its own Image colour.
    /// </summary>
    public static void SetAlpha(this GameObject self, float alpha) {
        if (self.GetComponent<SpriteRenderer>() != null) {
            self.SetAlphaSpriteRenderer(alpha);
        } else if (self.GetComponent<CanvasGroup>() != null) {
            self.SetAlphaCanvasGroup(alpha);
        } else if (self.GetComponent<Image>() != null) {
            self.SetAlphaImage(alpha);
        } else if (self.GetComponent<Text>() != null) {
            self.SetAlphaText(alpha);
        }
    }

    public static void SetAlphaSpriteRenderer(this GameObject self, float alpha) {
        // All four setters clamp to 0–1, so the fades below stop exactly at 0 or 1.
        alpha = Mathf.Clamp(alpha, 0f, 1f);
        Color color = self.GetComponent<SpriteRenderer>().color;
        self.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, alpha);
    }

    public static void SetAlphaCanvasGroup(this GameObject self, float alpha) {
        alpha = Mathf.Clamp(alpha, 0f, 1f);

        CanvasGroup group = self.GetComponent<CanvasGroup>();
        group.alpha = alpha;

        // A nearly invisible group also stops taking input and raycasts, so it cannot catch
        // clicks.
        if (alpha < 0.01f) {
            group.interactable = false;
            group.blocksRaycasts = false;
        } else {
            group.interactable = true;
            group.blocksRaycasts = true;
        }
    }

    public static void SetAlphaImage(this GameObject self, float alpha) {
        alpha = Mathf.Clamp(alpha, 0f, 1f);
        // An alpha under 0.01 deactivates the whole GameObject, and any higher value reactivates
        // it; the colour is still written so the alpha is kept.
        self.SetActive(alpha >= 0.01f);
        Color color = self.GetComponent<Image>().color;
        self.GetComponent<Image>().color = new Color(color.r, color.g, color.b, alpha);
    }

    public static void SetAlphaText(this GameObject self, float alpha) {
        alpha = Mathf.Clamp(alpha, 0f, 1f);
        Color color = self.GetComponent<Text>().color;
        self.GetComponent<Text>().color = new Color(color.r, color.g, color.b, alpha);
    }

    /// <summary>
    /// Same priority as SetAlpha, so a read returns the value last written; 0 when no supported
    /// component exists.
    /// </summary>
    public static float GetAlpha(this GameObject self) {
        if (self.GetComponent<SpriteRenderer>() != null) {
            return self.GetAlphaSpriteRenderer();
        } else if (self.GetComponent<CanvasGroup>() != null) {
            return self.GetAlphaCanvasGroup();
        } else if (self.GetComponent<Image>() != null) {
            return self.GetAlphaImage();
        } else if (self.GetComponent<Text>() != null) {
            return self.GetAlphaText();
        }
        return 0f;
    }

    public static float GetAlphaSpriteRenderer(this GameObject self) {
        return self.GetComponent<SpriteRenderer>().color.a;
    }

    public static float GetAlphaCanvasGroup(this GameObject self) {
        return self.GetComponent<CanvasGroup>().alpha;
    }

    public static float GetAlphaImage(this GameObject self) {
        return self.GetComponent<Image>().color.a;
    }

    public static float GetAlphaText(this GameObject self) {
        return self.GetComponent<Text>().color.a;
    }

    public static IEnumerator FadeOut(this GameObject self, float duration, Action completion) {
        // Zero-delay form.
        return self.FadeOut(duration, 0f, completion);
    }

    public static IEnumerator FadeOut(this GameObject self, float duration, float delay, Action completion) {
        float initial = self.GetAlpha();
        // The rate is fixed from the starting alpha, e.g. 0.8 over 2 seconds fades 0.4 per second,
        // scaled by each frame's deltaTime.
        float diffPerSecond = initial / duration;
        float start = Time.time;
        // Waits out the delay one frame at a time using Time.time.
        while (Time.time - start < delay) {
            yield return null;
        }
        // Unity's null check is also true for a destroyed object, so the loop ends if the object
        // is destroyed and completion still runs.
        while (self != null && self.GetAlpha() > 0f) {
            self.SetAlpha(self.GetAlpha() - diffPerSecond * Time.deltaTime);
            yield return null;
        }
        completion();
    }

    public static IEnumerator FadeIn(this GameObject self, float duration, Action completion) {
        // Zero-delay form.
        return self.FadeIn(duration, 0f, completion);
    }

    public static IEnumerator FadeIn(this GameObject self, float duration, float delay, Action completion) {
        float initial = self.GetAlpha();
        // Rate covers the remaining distance to 1, e.g. starting at 0.2 with duration 0.5 gives
        // 1.6 per second.
        float diffPerSecond = (1f - initial) / duration;
        float start = Time.time;
        while (Time.time - start < delay) {
            yield return null;
        }
        while (self != null && self.GetAlpha() < 1f) {
            self.SetAlpha(self.GetAlpha() + diffPerSecond * Time.deltaTime);
            yield return null;
        }
        completion();
    }
        
    /// <summary>
    /// Moves the x and y scale linearly toward the target over the duration. The callback runs
    /// after every intermediate step; completion runs once at the end, at once when the scale is
    /// already the target. The z scale is kept.
    /// </summary>
    public static IEnumerator ScaleTo(this GameObject self, Vector2 scale, float duration, Action callback, Action completion) {
        Vector2 selfScale = self.transform.localScale;
        // Per-axis rate: from (1, 1) to (2, 1) over 0.5 seconds gives (2, 0) per second, so a 0.1
        // second frame reaches 1.2.
        Vector2 diffPerSecond = new Vector2((scale.x - selfScale.x) / duration, (scale.y - selfScale.y) / duration);
        // Sign of travel per axis, used below to detect overshoot; an axis already at its target
        // gives a zero difference and never triggers it.
        Vector2 direction = new Vector2(scale.x > selfScale.x ? 1 : -1, scale.y > selfScale.y ? 1 : -1);
        var continueLoop = selfScale.x != scale.x || selfScale.y != scale.y;
        while (continueLoop) {
            selfScale = self.transform.localScale;
            var newScale = new Vector2(selfScale.x + diffPerSecond.x * Time.deltaTime, selfScale.y + diffPerSecond.y * Time.deltaTime);
            // When either axis would pass its target, both snap to it and the loop ends without
            // yielding, so completion runs in the same frame.
            if ((newScale.x - scale.x) * direction.x > 0 || (newScale.y - scale.y) * direction.y > 0) {
                self.transform.localScale = new Vector3(scale.x, scale.y, self.transform.localScale.z);
                continueLoop = false;
            } else {
                self.transform.localScale = new Vector3(newScale.x, newScale.y, self.transform.localScale.z);
                if (callback != null) {
                    callback();
                }
                yield return null;
            }
        }

        if (completion != null) {
            completion();
        }
    }

    /// <summary>
    /// Repeats dim to minAlpha, brighten to 1, wait; each full 0-to-1 ramp takes duration seconds.
    /// Starting above minAlpha it runs times dim-brighten cycles and ends bright; starting at or
    /// below it, the first pass only brightens and it ends dimmed after times further dimmings.
    /// </summary>
    public static IEnumerator Flash(this GameObject self, float duration, float wait, int times, float minAlpha, Action completion = null) {
        float diffPerSecond = 1f / duration;
        // Chooses where cycles are counted: after each brighten and wait when starting bright,
        // after each dim otherwise.
        bool startDimming = self.GetAlpha() > minAlpha;
        bool first = true;
        while (true) {
            while (self.GetAlpha() > minAlpha) {
                self.SetAlpha(self.GetAlpha() - diffPerSecond * Time.deltaTime);
                yield return null;
            }
            // The first pass is not counted when starting dim, since it only brightened from the
            // start value.
            if (!startDimming && !first) {
                times--;
                if (times == 0) {
                    break;
                }
            }
            float now = Time.time;
            // No pause between dimming and brightening on the first pass.
            if (!first) {
                while (Time.time - now < wait) {
                    yield return null;
                }
            }
            first = false;
            while (self.GetAlpha() < 1f) {
                self.SetAlpha(self.GetAlpha() + diffPerSecond * Time.deltaTime);
                yield return null;
            }
            now = Time.time;
            while (Time.time - now < wait) {
                yield return null;
            }
            // Counted here when the flash started bright, so it ends after a full brighten and
            // wait.
            if (startDimming) {
                times--;
                if (times == 0) {
                    break;
                }
            }
        }
        if (completion != null) {
            completion();
        }
    }

    public static int GetSortingOrder(this GameObject self) {
        // Sorting order and sprite helpers use SpriteRenderer only.
        return self.GetComponent<SpriteRenderer>().sortingOrder;
    }

    public static void SetSortingOrder(this GameObject self, int sortingOrder) {
        self.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
    }

    public static void SetSprite(this GameObject self, string spriteName) {
        // Loads by path under a Resources folder; Resources.Load returns null when nothing
        // matches, which clears the sprite.
        self.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(spriteName);
    }

    public static void SetSprite(this GameObject self, Sprite sprite) {
        self.GetComponent<SpriteRenderer>().sprite = sprite;
    }
}

/// <summary>
/// Text helpers act on the legacy UI Text component.
/// </summary>
public static class GameObjectTextExtensions {
    public static void SetText(this GameObject self, string text) {
        self.GetComponent<Text>().text = text;
    }

    public static void AppendText(this GameObject self, string text) {
        // Logs the combined string on every call.
        Debug.Log("setting text to " + self.GetText() + text);
        self.SetText(self.GetText() + text);
    }

    public static void AppendTextNewSentence(this GameObject self, string text) {
        // Prefixes ". ", so "Hello" plus "World" becomes "Hello. World", and an empty text gives
        // ". World".
        self.AppendText(". " + text);
    }

    public static string GetText(this GameObject self) {
        return self.GetComponent<Text>().text;
    }

    public static void SetFontSize(this GameObject self, float fontSize) {
        Text text = self.GetComponent<Text>();
        if (text == null) {
            return;
        }
        // Rounded to the nearest whole size, e.g. 13.6 gives 14.
        var fontSizeInt = (int)Mathf.Round(fontSize);
        self.GetComponent<Text>().fontSize = fontSizeInt;
        // Grows the height to at least 1.5 times the font size, e.g. 14 needs 21; the height is
        // never shrunk.
        if (self.GetRectTransformSize().y < fontSizeInt * 1.5f) {
            self.SetRectTransformHeight(fontSizeInt * 1.5f);
        }
    }

    public static int GetFontSize(this GameObject self) {
        // Returns 0 when there is no Text component.
        Text text = self.GetComponent<Text>();
        if (text == null) {
            return 0;
        }
        return text.fontSize;
    }
}

public static class GameObjectColliderExtensions {
    /// <summary>
    /// A disabled 2D collider marks an actor as inactive: Game skips its update and the character
    /// no longer meets it.
    /// </summary>
    public static void SetColliderEnabled(this GameObject self, bool enabled) {
        self.GetComponent<Collider2D>().enabled = enabled;
    }

    /// <summary>
    /// Reads the flag SetColliderEnabled writes; needs a Collider2D on the object.
    /// </summary>
    public static bool ColliderEnabled(this GameObject self) {
        return self.GetComponent<Collider2D>().enabled;
    }
}
