using System;
using UnityEngine;

/// <summary>
/// Reports every object that overlaps the character. Each frame it tests the character's bounds
/// against every enabled 2D collider on an active object and calls OnTriggerEnter for each one, in
/// every frame of the overlap, so Game must ignore repeats itself (a coin already moving, the
/// rag's collider switched off, invincibility after an enemy hit).
/// </summary>
public class CollisionDetector : MonoBehaviour {
    // The names of the prefabs Game loads with Resources.Load.
    public static readonly string CoinName = "Coin";
    public static readonly string GemName = "Gem";
    public static readonly string BeamName = "Beam";
    public static readonly string BlueOrbName = "BlueOrb";
    public static readonly string BulletName = "Bullet";

    public static Action<GameObject> OnTriggerEnter;

    void Update() {
        if (OnTriggerEnter == null) {
            return;
        }

        // FindObjectsOfType returns a new array, so the callback can destroy objects while this
        // loop runs over it.
        foreach (var collider in FindObjectsOfType<Collider2D>()) {
            var other = collider.gameObject;
            if (other != gameObject && collider.enabled && gameObject.IntersectsObject(other)) {
                OnTriggerEnter(other);
            }
        }
    }
}

/// <summary>
/// Classifies an object by its name. Prefab clones carry a "(Clone)" suffix, which is ignored, so
/// "Coin(Clone)" is a coin.
/// </summary>
public static class CollisionDetectorNameExtensions {
    static bool NameIsOneOf(this string self, params string[] names) {
        return Array.IndexOf(names, self.Replace("(Clone)", string.Empty)) >= 0;
    }

    public static bool NameIsEnemy(this string self) {
        return self.NameIsOneOf("girl", "lep", CollisionDetector.BulletName, "wizard", "lightning", CollisionDetector.BeamName);
    }

    public static bool NameIsCoin(this string self) {
        return self.NameIsOneOf(CollisionDetector.CoinName);
    }

    public static bool NameIsGem(this string self) {
        return self.NameIsOneOf(CollisionDetector.GemName);
    }

    public static bool NameIsRag(this string self) {
        return self.NameIsOneOf("rag");
    }

    public static bool NameIsBlueOrb(this string self) {
        return self.NameIsOneOf(CollisionDetector.BlueOrbName);
    }
}
