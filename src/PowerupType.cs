/// <summary>
/// The store's items. The order matters: Powerup.StorePowerups builds one button for each value 0
/// to 9, Powerup.PowerupTypeIsPermanentMount takes every value from Dragon to Wizard as a mount, and
/// ConvertGemToCoins doubles as the selected mount when none is selected.
/// </summary>
public enum PowerupType
{
    ConvertGemToCoins,
    MountSpeed,
    RagChance,
    Rag,
    PermanentMountDragon,
    PermanentMountKoenigsegg,
    PermanentMountPegasus,
    PermanentMountPowersuit,
    PermanentMountUnicorn,
    PermanentMountWizard
}
