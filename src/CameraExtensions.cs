/*
 * Extension methods that give the world-space extents of an orthographic camera's view relative to
 * its center. The half-height is orthographicSize and the half-width is that value times aspect.
 */
using UnityEngine;

public static class CameraExtensions
{
    public static float MinX (this Camera self)
    {
        return -self.orthographicSize * self.aspect;
    }

    public static float MaxX(this Camera self)
    {
        return self.orthographicSize * self.aspect;
    }

    public static float MinY(this Camera self)
    {
        return -self.orthographicSize;
    }

    public static float MaxY(this Camera self)
    {
        return self.orthographicSize;
    }

    /// <summary>
    /// A camera of size 5 with aspect 1.5 is 15 wide and 10 high.
    /// </summary>
    public static float GetWidth (this Camera self)
    {
        return self.MaxX () - self.MinX ();
    }

    public static float GetHeight(this Camera self)
    {
        return self.MaxY () - self.MinY ();
    }

    public static Vector2 GetSize (this Camera self)
    {
        return new Vector2 (self.GetWidth (), self.GetHeight ());
    }
}
