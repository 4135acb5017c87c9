using UnityEngine;

/// <summary>
/// The player's character: its form (normal, rag or riding a mount), its jump and its temporary
/// invincibility. Game sets GroundY, reads the form on collisions and calls
/// UpdateCharacterPosition once per frame while playing, so every timer here runs only during
/// play.
/// </summary>
public class Character : MonoBehaviour {
    // Jump speed and gravity are in screen heights, so the jump looks the same on every screen.
    // The bottom rises 1.8² / (2 × 5) = 0.32 screen above the ground, so the top (0.2 screen
    // higher, from a ground at 0.15 screen) stays below the beams in the upper rows, and it stays
    // above an enemy 0.2 screen high for 2 × √(2 × 0.12 / 5) ≈ 0.44 s.
    static readonly float JumpSpeedFactor = 1.8f;
    static readonly float GravityFactor = 5f;
    static readonly float InvincibleDuration = 2f;

    enum Form {
        Normal,
        Rag,
        Mount
    }

    Form form = Form.Normal;

    float verticalSpeed;
    bool onGround = true;
    float invincibleTimeRemaining;
    // Only a blue orb's mount runs out; a mount selected in the store lasts until it is hit.
    float powerupTimeRemaining;

    /// <summary>
    /// The bottom of the character when standing; Game sets it in Layout from the laid-out
    /// character.
    /// </summary>
    public float GroundY { get; set; }

    /// <summary>
    /// The speed of the running animation, following the world's speed.
    /// </summary>
    public float SpeedFactor {
        get { return GetComponent<Animator>().speed; }
        set { GetComponent<Animator>().speed = value; }
    }

    public bool IsInvincible {
        get { return invincibleTimeRemaining > 0; }
    }

    public bool CharacterIsNormal() {
        return form == Form.Normal;
    }

    public bool CharacterIsRag() {
        return form == Form.Rag;
    }

    public bool CharacterIsNormalOrRag() {
        return form != Form.Mount;
    }

    /// <summary>
    /// The control state zones list in their control field: 0 in normal or rag form, 1 on a mount.
    /// </summary>
    public int CharacterControlState() {
        return CharacterIsNormalOrRag() ? 0 : 1;
    }

    public void SetCharacterToNormal() {
        SetForm(Form.Normal, "normal");
    }

    public void SetCharacterToRag() {
        SetForm(Form.Rag, "rag");
    }

    /// <summary>
    /// The rag form is kept while the player owns at least one rag.
    /// </summary>
    public void SetCharacterToNormalOrRag() {
        if (StoreManager.GetNumberOfRags() > 0) {
            SetCharacterToRag();
        } else {
            SetCharacterToNormal();
        }
    }

    void SetCharacterToMount(PowerupType type) {
        SetForm(Form.Mount, Powerup.TitleForType(type).ToLower());
    }

    /// <summary>
    /// A blue orb rides a random mount for the configured duration of play.
    /// </summary>
    public void SetCharacterToRandomPowerUp() {
        SetCharacterToMount(PowerupType.PermanentMountDragon + Game.rand.Next(PowerupType.PermanentMountWizard - PowerupType.PermanentMountDragon + 1));
        powerupTimeRemaining = ParseManager.PowerupDuration();
    }

    /// <summary>
    /// The state for a new round: on the mount selected in the store, else normal or rag, standing
    /// still on the ground and not invincible. Every caller (Layout's store layout, the end of
    /// Start, game over and store selection) runs after Layout has set GroundY.
    /// </summary>
    public void SetCharacterToStartingState() {
        var selectedMount = Storage.GetSelectedMount();
        if (Powerup.PowerupTypeIsPermanentMount(selectedMount)) {
            SetCharacterToMount(selectedMount);
        } else {
            SetCharacterToNormalOrRag();
        }

        verticalSpeed = 0;
        onGround = true;
        invincibleTimeRemaining = 0;
        gameObject.SetBottom(GroundY);
    }

    void SetForm(Form newForm, string spriteName) {
        form = newForm;
        powerupTimeRemaining = 0;

        // Sprites differ in size, so the height is put back to keep the character's size and,
        // since the scale is about the centre, its bottom.
        var height = gameObject.GetHeight();
        gameObject.SetSprite("character_" + spriteName);
        gameObject.SetHeight(height);
    }

    public void MakeCharacterTemporarilyInvincible() {
        invincibleTimeRemaining = InvincibleDuration;
    }

    /// <summary>
    /// A tap jumps from the ground, in every form.
    /// </summary>
    public void HandleTouchPlaying() {
        if (!Input.GetMouseButtonDown(0)) {
            return;
        }

        if (onGround) {
            verticalSpeed = JumpSpeedFactor * Camera.main.GetHeight();
            onGround = false;
        }
    }

    /// <summary>
    /// One physics step under gravity until the bottom is back on GroundY, and the countdowns of
    /// invincibility and of a blue orb's mount.
    /// </summary>
    public void UpdateCharacterPosition() {
        if (!onGround) {
            verticalSpeed -= GravityFactor * Camera.main.GetHeight() * Time.deltaTime;
            gameObject.DeltaY(verticalSpeed * Time.deltaTime);

            if (gameObject.GetBottom() <= GroundY) {
                gameObject.SetBottom(GroundY);
                verticalSpeed = 0;
                onGround = true;
            }
        }

        invincibleTimeRemaining -= Time.deltaTime;

        if (powerupTimeRemaining > 0) {
            powerupTimeRemaining -= Time.deltaTime;
            if (powerupTimeRemaining <= 0) {
                SetCharacterToNormalOrRag();
            }
        }
    }
}
