/*
 * Positions, sizes and animates Unity game objects in world or screen terms, as extension methods
 * on GameObject. Size comes from a Renderer's world bounds, else from a RectTransform's rect, else
 * (for width and height only) from the children's outer edges. Every left, right, top and bottom
 * getter and setter is derived from the center position plus or minus half that size. Most
 * screen-relative methods map a 0–1 factor onto the main camera's span between its MinX/MaxX or
 * MinY/MaxY values. Resizing multiplies localScale by target over current size, and the two
 * coroutines step once per frame before firing callback and completion. Assigning a Vector2 to a
 * transform sets z to 0.
 */
using UnityEngine;
using System.Collections;

public static class GameObjectPositionExtensions {
    /// <summary>
    /// A NaN argument returns early and leaves the scale untouched; each scale method below uses
    /// the same guard.
    /// </summary>
    public static void SetScaleX(this GameObject self, float scaleX) {
        if (float.IsNaN(scaleX)) {
            return;
        }
        self.transform.localScale = new Vector2(scaleX, self.transform.localScale.y);
    }

    public static void SetScaleY(this GameObject self, float scaleY) {
        if (float.IsNaN(scaleY)) {
            return;
        }
        self.transform.localScale = new Vector2(self.transform.localScale.x, scaleY);
    }

    /// <summary>
    /// Multiplies rather than sets, so factor 2 doubles the current x scale and 1 leaves it
    /// unchanged.
    /// </summary>
    public static void ScaleScaleX(this GameObject self, float factor) {
        if (float.IsNaN(factor)) {
            return;
        }
        self.transform.localScale = new Vector2(self.transform.localScale.x * factor, self.transform.localScale.y);
    }

    public static void ScaleScaleY(this GameObject self, float factor) {
        if (float.IsNaN(factor)) {
            return;
        }
        self.transform.localScale = new Vector2(self.transform.localScale.x, self.transform.localScale.y * factor);
    }

    public static void ScaleScale(this GameObject self, float factor) {
        if (float.IsNaN(factor)) {
            return;
        }
        self.transform.localScale = new Vector2(self.transform.localScale.x * factor, self.transform.localScale.y * factor);
    }

    /// <summary>
    /// x and y are fractions of the view measured from its left and bottom edges, giving the
    /// lower-left corner; width and height are fractions of the view size. The object needs a
    /// Renderer, because its bounds size sets the scale.
    /// </summary>
    public static void SetBoundingRectInScreen(this GameObject self, float x, float y, float width, float height) {
        Camera cam = Camera.main;
        float top = cam.MaxY();
        float bottom = cam.MinY();
        float right = cam.MaxX();
        float left = cam.MinX();

        // The center is the corner plus half the size, mapped onto the camera span: with left -5,
        // right 5, x 0.25 and width 0.5, screenX = 10 * 0.5 - 5 = 0.
        float screenX = (right - left) * (x + width / 2.0f) + left;
        float screenY = (top - bottom) * (y + height / 2.0f) + bottom;
        self.transform.position = new Vector2(screenX, screenY);

        // With orthographicSize 5, aspect 2 and width 0.5, the target is 10 world units; if the
        // renderer is currently 2 wide, the x scale is multiplied by 5.
        float screenWidth = cam.orthographicSize * cam.aspect * 2.0f * width;
        float screenHeight = cam.orthographicSize * 2.0f * height;

        float requiredWidth = screenWidth / self.GetComponent<Renderer>().bounds.size.x;
        float requiredHeight = screenHeight / self.GetComponent<Renderer>().bounds.size.y;

        self.transform.localScale = new Vector2(self.transform.localScale.x * requiredWidth, self.transform.localScale.y * requiredHeight);
    }

    /// <summary>
    /// Puts the center half a width to the right of the given edge; SetBottom does the same
    /// vertically.
    /// </summary>
    public static void SetLeft(this GameObject self, float left) {
        self.transform.position = new Vector2(left + self.GetWidth() / 2.0f, self.transform.position.y);
    }

    public static void SetX(this GameObject self, float x) {
        self.transform.position = new Vector2(x, self.transform.position.y);
    }

    public static void SetXToFactorOfScreen(this GameObject self, float factor) {
        float left = Camera.main.MinX();
        float right = Camera.main.MaxX();

        // Factor 0 centers the object on the left extent, 1 on the right and 0.5 midway; values
        // outside 0–1 land beyond those extents.
        self.SetX((right - left) * factor + left);
    }

    public static Bounds GetBounds(this GameObject self) {
        if (self.GetComponent<Renderer>() != null) {
            return self.GetComponent<Renderer>().bounds;
        }

        return default(Bounds);
    }

    /// <summary>
    /// Setting Bounds.size keeps the center, so insetInterval 0.8 shrinks every axis to 80% around
    /// the same point. Without a Renderer, the result is an empty default Bounds at the origin.
    /// </summary>
    public static Bounds GetBoundsInset(this GameObject self, float insetInterval) {
        if (self.GetComponent<Renderer>() != null) {
            Bounds bounds = self.GetComponent<Renderer>().bounds;
            bounds.size = new Vector3(bounds.size.x * insetInterval, bounds.size.y * insetInterval, bounds.size.z * insetInterval);
            return bounds;
        }

        return default(Bounds);
    }

    /// <summary>
    /// Returns the RectTransform's rect in its own local space, or Rect.zero when there is none.
    /// </summary>
    public static Rect GetRect(this GameObject self) {
        if (self.GetComponent<RectTransform>() != null) {
            return self.GetComponent<RectTransform>().rect;
        }

        return Rect.zero;
    }

    public static void DeltaX(this GameObject self, float delta) {
        self.SetX(self.GetX() + delta);
    }

    public static void SetRight(this GameObject self, float right) {
        // Shifting by the gap between the requested and current right edge keeps the width
        // unchanged; a zero gap skips the write.
        var delta = right - self.GetRight();
        if (delta != 0) {
            self.DeltaX(delta);
        }
    }

    public static void SetWidth(this GameObject self, float width, bool maintainAspectRatio = false) {
        // factor is target over current width, so 6 / 4 = 1.5 multiplies the x scale by 1.5. With
        // maintainAspectRatio, y gets the same factor. This relies on the measured width growing
        // in step with localScale.x.
        var factor = width / self.GetWidth();

        self.ScaleScaleX(factor);

        if (maintainAspectRatio) {
            self.ScaleScaleY(factor);
        }
    }

    public static Vector2 GetPosition(this GameObject self) {
        return self.transform.position;
    }

    public static void SetPosition(this GameObject self, Vector2 position) {
        self.transform.position = position;
    }

    /// <summary>
    /// A Renderer takes precedence over a RectTransform; the children are used only when neither is
    /// present.
    /// </summary>
    public static float GetWidth(this GameObject self) {
        if (self.GetComponent<Renderer>() != null) {
            return self.GetComponent<Renderer>().bounds.size.x;
        } else if (self.GetComponent<RectTransform>() != null) {
            return self.GetComponent<RectTransform>().rect.width;
        }

        // The sentinels start inverted so the first child sets both edges. Children spanning -3..1
        // and -1..2 give 2 - (-3) = 5. Each child's edges call GetWidth on that child, so nested
        // hierarchies are walked recursively. With no children, MinValue - MaxValue overflows to
        // negative infinity.
        var left = float.MaxValue;
        var right = float.MinValue;

        foreach (Transform child in self.transform) {
            var go = child.gameObject;

            float l = GetLeft(go);
            float r = GetRight(go);

            if (l < left) {
                left = l;
            }

            if (r > right) {
                right = r;
            }
        }

        return right - left;
    }

    public static float GetHeight(this GameObject self) {
        if (self.GetComponent<Renderer>() != null) {
            return self.GetComponent<Renderer>().bounds.size.y;
        } else if (self.GetComponent<RectTransform>() != null) {
            return self.GetComponent<RectTransform>().rect.height;
        }

        // Vertical counterpart of the child scan in GetWidth, with the same recursion and the same
        // result when there are no children.
        var bottom = float.MaxValue;
        var top = float.MinValue;

        foreach (Transform child in self.transform) {
            var go = child.gameObject;

            float b = GetBottom(go);
            float t = GetTop(go);

            if (b < bottom) {
                bottom = b;
            }

            if (t > top) {
                top = t;
            }
        }

        return top - bottom;
    }

    /// <summary>
    /// Unlike GetWidth and GetHeight, this has no child fallback and returns zero. The renderer's
    /// Vector3 size loses z in the conversion.
    /// </summary>
    public static Vector2 GetSize(this GameObject self) {
        if (self.GetComponent<Renderer>() != null) {
            return self.GetComponent<Renderer>().bounds.size;
        } else if (self.GetComponent<RectTransform>() != null) {
            return self.GetComponent<RectTransform>().rect.size;
        }

        return Vector2.zero;
    }

    public static float GetLeft(this GameObject self) {
        return self.transform.position.x - self.GetWidth() / 2.0f;
    }

    public static float GetX(this GameObject self) {
        return self.transform.position.x;
    }

    public static float GetRight(this GameObject self) {
        return self.transform.position.x + self.GetWidth() / 2.0f;
    }

    /// <summary>
    /// interval 0 gives the left edge, 1 the right and 0.5 the center; with left 2 and right 6,
    /// 0.25 gives 3.
    /// </summary>
    public static float GetXAtInterval(this GameObject self, float interval) {
        var left = self.GetLeft();
        return left + (self.GetRight() - left) * interval;
    }

    /// <summary>
    /// Inverse of SetXToFactorOfScreen: with extents -5..5, x 2.5 gives 7.5 / 10 = 0.75.
    /// </summary>
    public static float GetXAsFactorOfScreen(this GameObject self) {
        float left = Camera.main.MinX();
        float right = Camera.main.MaxX();

        return (self.GetX() - left) / (right - left);
    }

    public static void SetBottom(this GameObject self, float bottom) {
        self.transform.position = new Vector2(self.transform.position.x, bottom + self.GetHeight() / 2.0f);
    }

    public static void SetY(this GameObject self, float y) {
        self.transform.position = new Vector2(self.transform.position.x, y);
    }

    public static void SetYToFactorOfScreen(this GameObject self, float factor) {
        float bottom = Camera.main.MinY();
        float top = Camera.main.MaxY();

        self.SetY((top - bottom) * factor + bottom);
    }

    public static void SetBottomToFactorOfScreen(this GameObject self, float factor) {
        float bottom = Camera.main.MinY();
        float top = Camera.main.MaxY();

        // The factor positions the bottom edge rather than the center, so the object sits entirely
        // above that line.
        self.SetBottom((top - bottom) * factor + bottom);
    }

    public static void SetTopToFactorOfScreen(this GameObject self, float factor) {
        float bottom = Camera.main.MinY();
        float top = Camera.main.MaxY();

        // SetTop works through a delta on the center, so the height is kept while the top edge
        // lands on the mapped value.
        self.SetTop((top - bottom) * factor + bottom);
    }

    public static void SetLeftToFactorOfScreen(this GameObject self, float factor) {
        float left = Camera.main.MinX();
        float right = Camera.main.MaxX();

        self.SetLeft((right - left) * factor + left);
    }

    public static void SetRightToFactorOfScreen(this GameObject self, float factor) {
        float left = Camera.main.MinX();
        float right = Camera.main.MaxX();

        self.SetRight((right - left) * factor + left);
    }

    public static void DeltaY(this GameObject self, float delta) {
        self.SetY(self.GetY() + delta);
    }

    public static void DeltaHeight(this GameObject self, float delta) {
        // Only the y scale changes, because SetHeight is called without maintainAspectRatio.
        self.SetHeight(self.GetHeight() + delta);
    }

    public static void SetTop(this GameObject self, float top) {
        var delta = top - self.GetTop();
        if (delta != 0) {
            self.DeltaY(delta);
        }
    }

    public static void SetHeight(this GameObject self, float height, bool maintainAspectRatio = false) {
        // Mirrors SetWidth: a current height of 2 and a target of 3 multiply the y scale by 1.5.
        var factor = height / self.GetHeight();
        self.ScaleScaleY(factor);

        if (maintainAspectRatio) {
            self.ScaleScaleX(factor);
        }
    }

    public static float GetBottom(this GameObject self) {
        return self.transform.position.y - self.GetHeight() / 2.0f;
    }

    public static float GetY(this GameObject self) {
        return self.transform.position.y;
    }

    public static float GetTop(this GameObject self) {
        return self.transform.position.y + self.GetHeight() / 2.0f;
    }

    public static float GetYAtInterval(this GameObject self, float interval) {
        var bottom = self.GetBottom();
        return bottom + (self.GetTop() - bottom) * interval;
    }

    public static float GetYAsFactorOfScreen(this GameObject self) {
        float bottom = Camera.main.MinY();
        float top = Camera.main.MaxY();

        return (self.GetY() - bottom) / (top - bottom);
    }

    public static void SetWidthToFactorOfScreen(this GameObject self, float factor, bool maintainAspectRatio = false) {
        var cam = Camera.main;
        // orthographicSize is half the visible height, so the full width is 2 * size * aspect;
        // size 5, aspect 1.6 and factor 0.25 give 4 world units.
        var width = cam.orthographicSize * cam.aspect * 2.0f * factor;
        self.SetWidth(width, maintainAspectRatio);
    }

    public static void SetHeightToFactorOfScreen(this GameObject self, float factor, bool maintainAspectRatio = false) {
        var cam = Camera.main;
        var height = cam.orthographicSize * 2.0f * factor;
        self.SetHeight(height, maintainAspectRatio);
    }

    public static Rect BoundingRect(this GameObject self) {
        var width = self.GetWidth();
        var height = self.GetHeight();

        // Rect takes its lower-left corner, so left and bottom are passed rather than the center.
        return new Rect(self.GetLeft(), self.GetBottom(), width, height);
    }

    public static bool IntersectsObject(this GameObject self, GameObject other, float rectFactor = 0.0f) {
        // Both rects use -top as y, mapping the range [bottom, top] to [-top, -bottom], so the
        // flip is applied consistently and the overlap result matches the unflipped layout.
        var otherRect = new Rect(other.GetLeft(), -other.GetTop(), other.GetWidth(), other.GetHeight());

        var width = self.GetWidth();
        var height = self.GetHeight();

        // rectFactor trims this object's rect by that fraction of its size on every side: width 10
        // with factor 0.1 insets 1 per side and leaves 8. The other rect is not trimmed.
        var rect = new Rect(self.GetLeft() + rectFactor * width, -(self.GetTop() - rectFactor * height), width - 2 * rectFactor * width, height - 2 * rectFactor * height);

        return otherRect.Overlaps(rect);
    }

    public static IEnumerator MoveTo(this GameObject self, Vector2 position, float duration, System.Action completion, System.Action callback = null) {
        // Same motion as the full overload, with no initial delay.
        return self.MoveTo(position, duration, 0.0f, completion, callback);
    }

    public static IEnumerator MoveTo(this GameObject self, Vector2 position, float duration, float delay, System.Action completion, System.Action callback = null) {
        // RectTransform objects are moved through their local position; all others move in world
        // position.
        bool useRectTransform = self.GetComponent<RectTransform>() != null;

        var selfPos = useRectTransform ? self.GetRectTransformLocalPosition() : self.GetPosition();
        // The per-second velocity is fixed from the starting point. Each frame adds velocity times
        // deltaTime to the freshly read position. From (0,0) to (10,0) over 2 s, the speed is 5
        // per second, or 2.5 per 0.5 s frame.
        var diffPerSecond = new Vector2((position.x - selfPos.x) / duration, (position.y - selfPos.y) / duration);
        // On an axis with no travel, direction is -1 and the velocity is 0, so that axis's product
        // stays 0 and never triggers the snap.
        var direction = new Vector2(position.x > selfPos.x ? 1 : -1, position.y > selfPos.y ? 1 : -1);

        var start = Time.time;
        // The delay is counted in Time.time, which is scaled game time.
        while (Time.time - start < delay) {
            yield return null;
        }

        // Unity's null check turns true once the object is destroyed; the loop ends, but callback
        // and completion still run.
        while (self != null) {
            selfPos = useRectTransform ? self.GetRectTransformLocalPosition() : self.GetPosition();
            var newPos = new Vector2(selfPos.x + diffPerSecond.x * Time.deltaTime, selfPos.y + diffPerSecond.y * Time.deltaTime);

            // Overshooting on either axis snaps to the exact target and stops. In the example, the
            // fourth frame lands exactly on 10, and the fifth would reach 12.5, so it snaps
            // instead.
            if ((newPos.x - position.x) * direction.x > 0 || (newPos.y - position.y) * direction.y > 0) {
                if (useRectTransform) {
                    self.SetRectTransformLocalPosition(position);
                } else {
                    self.SetPosition(position);
                }
                break;
            } else {
                if (useRectTransform) {
                    self.SetRectTransformLocalPosition(newPos);
                } else {
                    self.SetPosition(newPos);
                }
            }

            // callback runs after every frame's move and once more after the loop, so the frame
            // that snaps triggers one call followed by completion.
            if (callback != null) {
                callback();
            }

            yield return null;
        }

        if (callback != null) {
            callback();
        }

        if (completion != null) {
            completion();
        }
    }

    public static IEnumerator ScrollToHorizontal(this GameObject self, float normalizedPosition, float duration, float delay, System.Action completion, System.Action callback = null) {
        // The object must carry a ScrollRect; its horizontal normalized position is animated.
        var sr = self.GetComponent<UnityEngine.UI.ScrollRect>();
        var current = sr.horizontalNormalizedPosition;

        var start = Time.time;
        while (Time.time - start < delay) {
            yield return null;
        }

        var t = 0.0f;
        while (self != null) {
            // t grows by each frame's share of the duration: with duration 0.5 and 0.1 s frames,
            // it reaches 1 in about five frames.
            t += Time.deltaTime / duration;
            
            // current is re-read every frame, so each SmoothStep starts from the previous frame's
            // result rather than the original value. The easing compounds, and the snap once t
            // reaches 1 guarantees the exact end value.
            current = sr.horizontalNormalizedPosition;
            var newPos = Mathf.SmoothStep(current, normalizedPosition, t);

            if (t >= 1.0f) {
                sr.horizontalNormalizedPosition = normalizedPosition;
                break;
            } else {
                sr.horizontalNormalizedPosition = newPos;
            }

            if (callback != null) {
                callback();
            }

            yield return null;
        }

        // As in MoveTo, the final callback runs before completion, including when the object was
        // destroyed.
        if (callback != null) {
            callback();
        }

        if (completion != null) {
            completion();
        }
    }
}
