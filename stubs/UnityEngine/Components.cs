// Stand-in for the Unity engine: the components that the scripts read and set. Nothing is drawn;
// a renderer's bounds come from its sprite's size and the object's transform.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A blank placeholder: every sprite is one size, whatever its name.</summary>
    public sealed class Sprite : Object
    {
        public Rect rect { get; internal set; }
        public float pixelsPerUnit { get; internal set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;

        /// <summary>
        /// The sprite's size in world units (pixels / pixels per unit) × lossyScale, around the
        /// position; a rotated sprite gives the box around it.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) { return base.bounds; }
                var scale = transform.lossyScale;
                float w = Math.Abs(sprite.rect.width / sprite.pixelsPerUnit * scale.x);
                float h = Math.Abs(sprite.rect.height / sprite.pixelsPerUnit * scale.y);
                double angle = transform.eulerAngles.z * Math.PI / 180;
                float cos = (float)Math.Abs(Math.Cos(angle)), sin = (float)Math.Abs(Math.Sin(angle));
                return new Bounds(transform.position, new Vector3(w * cos + h * sin, w * sin + h * cos, 0));
            }
        }
    }

    public class Collider2D : Behaviour { }
    public sealed class BoxCollider2D : Collider2D { }

    public sealed class Animator : Behaviour
    {
        public float speed = 1;
    }

    public sealed class AudioSource : Behaviour
    {
        public void Play() { }
    }

    public sealed class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public sealed class Canvas : Behaviour
    {
        /// <summary>There is no text layout to bring up to date.</summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public sealed class Camera : Behaviour
    {
        static Camera mainCamera;

        public float orthographicSize = 5;
        public Rect pixelRect { get; set; }
        public float aspect { get { return pixelRect.width / pixelRect.height; } }

        /// <summary>The camera on the object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                if (!mainCamera) { mainCamera = FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); }
                return mainCamera;
            }
        }

        /// <summary>A point in pixels from the bottom-left corner to world units.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var center = transform.position;
            return new Vector3(
                center.x + (position.x / pixelRect.width - 0.5f) * 2 * orthographicSize * aspect,
                center.y + (position.y / pixelRect.height - 0.5f) * 2 * orthographicSize,
                position.z);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction listeners;

        public void AddListener(UnityAction call) { listeners += call; }
        public void Invoke() { if (listeners != null) { listeners(); } }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite;
    }

    public sealed class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
    }

    public sealed class Button : Behaviour
    {
        public sealed class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public sealed class ScrollRect : Behaviour
    {
        public float horizontalNormalizedPosition;
    }
}
