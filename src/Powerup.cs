/*
 * A component on a store item button. It holds the button's icon and label children, its
 * PowerupType and its price, and keeps Title in step with the type. Static switch tables map each
 * type to its image name, display title and description. StorePowerups creates one button per enum
 * value from 0 to 9. The mount titles from TitleForType are also the keys ParseManager uses for
 * mount prices.
 */
using UnityEngine;
using System.Collections.Generic;

public class Powerup : MonoBehaviour
{
    /// <summary>
    /// Only the GameObjectPowerupExtensions methods show, hide and arrange these four children.
    /// </summary>
    public GameObject CoinIconImage;
    public GameObject GemIconImage;

    public GameObject TextLabel;
    public GameObject TextLabel2;

    /// <summary>
    /// Any type whose numeric value lies from PermanentMountDragon to PermanentMountWizard,
    /// inclusive, counts as a permanent mount.
    /// </summary>
    public static bool PowerupTypeIsPermanentMount(PowerupType type)
    {
        return type >= PowerupType.PermanentMountDragon && type <= PowerupType.PermanentMountWizard;
    }

    public bool IsPermanentMount()
    {
        return PowerupTypeIsPermanentMount(Type);
    }

    public bool IsPowerup()
    {
        return !PowerupTypeIsPermanentMount(Type);
    }

    public string Title { get; private set; }

    public int Price { get; set; }

    /// <summary>
    /// The lock state is read from storage on each call, so the image name follows the current
    /// purchase state.
    /// </summary>
    private string ImageName()
    {
        return ImageNameForType(Type, IsLocked());
    }

    /// <summary>
    /// Locked means the mount has not been bought according to Storage. Non-mount types can also
    /// return true, but their image names ignore it.
    /// </summary>
    public bool IsLocked()
    {
        return !Storage.HasPurchasedPermanentMount(this);
    }

    /// <summary>
    /// Only the mount names take the "_locked" suffix. A locked Dragon gives
    /// "store_permanent_mount_dragon_locked", and an unlisted type gives an empty string.
    /// </summary>
    public static string ImageNameForType(PowerupType type, bool locked = false)
    {
        switch (type)
        {
            case PowerupType.ConvertGemToCoins: return "store_convert_to_gem";
            case PowerupType.MountSpeed: return "store_mount_speed";
            case PowerupType.RagChance: return "store_rag_chance";
            case PowerupType.Rag: return "store_rag";            
            case PowerupType.PermanentMountDragon: return "store_permanent_mount_dragon" + (locked ? "_locked" : string.Empty);
            case PowerupType.PermanentMountKoenigsegg: return "store_permanent_mount_koenigsegg" + (locked ? "_locked" : string.Empty);
            case PowerupType.PermanentMountPegasus: return "store_permanent_mount_pegasus" + (locked ? "_locked" : string.Empty);
            case PowerupType.PermanentMountPowersuit: return "store_permanent_mount_powersuit" + (locked ? "_locked" : string.Empty);
            case PowerupType.PermanentMountUnicorn: return "store_permanent_mount_unicorn" + (locked ? "_locked" : string.Empty);
            case PowerupType.PermanentMountWizard: return "store_permanent_mount_wizard" + (locked ? "_locked" : string.Empty);
        }

        return string.Empty;
    }

    /// <summary>
    /// Changing a mount's title also changes the key ParseManager.MountPrices uses for that mount,
    /// which would separate it from its configured price.
    /// </summary>
    public static string TitleForType(PowerupType type)
    {
        switch (type)
        {
            case PowerupType.ConvertGemToCoins: return "Convert Gems to Coins";
            case PowerupType.MountSpeed: return "Mount Speed";
            case PowerupType.RagChance: return "Rag Chance";
            case PowerupType.Rag: return "Rag";
            case PowerupType.PermanentMountDragon: return "Dragon";
            case PowerupType.PermanentMountKoenigsegg: return "Koenigsegg";
            case PowerupType.PermanentMountPegasus: return "Pegasus";
            case PowerupType.PermanentMountPowersuit: return "Powersuit";
            case PowerupType.PermanentMountUnicorn: return "Unicorn";
            case PowerupType.PermanentMountWizard: return "Wizard";
        }

        return string.Empty;
    }

    /// only expiring power ups are listed
    public static string DescriptionForExpiringPowerupType(PowerupType type)
    {
        switch (type)
        {
            case PowerupType.MountSpeed: return "This power allows you to travel twice as fast as you normally would when on a mount. The levels will still be just as easy to maneuver, but your distance traveled will double.\n\nThis power-up will last for 1 hour.";
            case PowerupType.RagChance: return "This will increase the chance of rags spawning. They will appear twice as often as they normally do.\n\nThis power-up will last for 1 hour.";
        }

        return string.Empty;
    }

    private PowerupType type;

    public PowerupType Type
    {
        get
        { 
            return type;
        }

        // Setting the type also resets Title, and Title has a private setter, so assigning Type is
        // the only way to change it.
        set
        {
            type = value;
            Title = TitleForType(value);
        }
    }

    /// <summary>
    /// Call again after a purchase, because the locked or unlocked image is chosen only when this
    /// runs.
    /// </summary>
    public void UpdateImage()
    {
        gameObject.SetImage(ImageName());
    }

    /// <summary>
    /// The loop index is cast straight to PowerupType, so the buttons follow the enum's numeric
    /// order from 0 to 9. The Powerup component must already be on the prefab, because it is read
    /// with GetComponent. Scale is reset to 1 after Instantiate.
    /// </summary>
    public static List<GameObject> StorePowerups()
    {
        var retValue = new List<GameObject>();
        for (int i = 0; i < 10; i++)
        {
            GameObject powerupButton = Instantiate(Resources.Load("StoreItemButton")) as GameObject;
            powerupButton.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);

            Powerup powerup = powerupButton.GetComponent<Powerup>();
            powerup.Type = (PowerupType)i;
            powerup.UpdateImage();
            retValue.Add(powerupButton);
        }

        return retValue;
    }
}
