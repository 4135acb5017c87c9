using UnityEngine;

/// <summary>
/// The pick-up animation of a coin or the rag: once started it grows for a moment where it was
/// taken, then flies in a straight line to a target point. Times are Game's gameTime, so the
/// animation stops while the game is paused.
/// </summary>
public class Collectable : MonoBehaviour {
    static readonly float EnlargeDuration = 0.15f;
    static readonly float EnlargeScale = 1.5f;
    static readonly float MoveDuration = 0.5f;

    public bool Moving;
    public bool FinishedMoving;

    /// <summary>
    /// True during the growing part, while Game still scrolls the collectable with the world.
    /// </summary>
    public bool Enlarging { get; private set; }

    float startTime;
    Vector3 startScale;
    Vector2 flightStart;
    Vector2 target;

    public void StartMoving(float startTime, Vector2 target) {
        this.startTime = startTime;
        this.target = target;
        startScale = transform.localScale;

        Moving = true;
        FinishedMoving = false;
        Enlarging = true;
    }

    public void UpdatePosition(float time) {
        var elapsed = time - startTime;
        if (elapsed < EnlargeDuration) {
            transform.localScale = startScale * Mathf.Lerp(1f, EnlargeScale, elapsed / EnlargeDuration);
            return;
        }

        if (Enlarging) {
            // The flight starts from wherever the scrolling left it.
            Enlarging = false;
            transform.localScale = startScale * EnlargeScale;
            flightStart = gameObject.GetPosition();
        }

        var t = Mathf.Clamp01((elapsed - EnlargeDuration) / MoveDuration);
        gameObject.SetPosition(flightStart + (target - flightStart) * t);
        FinishedMoving = t >= 1f;
    }
}
