/*
 * Extension methods that drive the info area of a store button GameObject carrying a Powerup
 * component. Each display method resets the area by hiding the two icons and two labels, shows
 * only the ones it needs and writes their text. The price methods then force a canvas update and
 * lay the visible pieces out side by side. LayoutPowerupInfo sets the shared height, font size and
 * vertical position of the four children relative to their parents. Every method looks up the
 * Powerup component again on each call, so the children it uses are the ones assigned on that
 * component.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameObjectPowerupExtensions  
{
    public static void LayoutPowerupInfo(this GameObject self)
    {
        Powerup powerup = self.GetComponent<Powerup>();

        // The same fraction of parent height is given to both icons and both labels, so they come
        // out the same height.
        float defaultIconPartition = 0.07105263f;

        powerup.CoinIconImage.SetRectTransformHeightToFactorOfParent(defaultIconPartition);
        powerup.GemIconImage.SetRectTransformHeightToFactorOfParent(defaultIconPartition);
        powerup.TextLabel.SetRectTransformHeightToFactorOfParent(defaultIconPartition);
        powerup.TextLabel2.SetRectTransformHeightToFactorOfParent(defaultIconPartition);

        float defaultFontRatio = 0.042f;
        // Font size scales with the height of the powerup object's parent. For a parent 500 units
        // tall the size is 0.042 × 500 = 21.
        powerup.TextLabel.SetFontSize(defaultFontRatio * powerup.transform.parent.gameObject.GetHeight());
        // The second label copies the first label's computed size, so both labels always match.
        powerup.TextLabel2.SetFontSize(powerup.TextLabel.GetFontSize());

        float defaultPositionY = 0.19109948f;
        powerup.CoinIconImage.SetRectTransformPositionYRelativeToParent(defaultPositionY);
        powerup.GemIconImage.SetRectTransformPositionYRelativeToParent(defaultPositionY);
        powerup.TextLabel.SetRectTransformPositionYRelativeToParent(defaultPositionY);
        powerup.TextLabel2.SetRectTransformPositionYRelativeToParent(defaultPositionY);
    }

    /// <summary>
    /// Shows a coin icon followed by the price and stores that price on the Powerup, where other
    /// code can read it.
    /// </summary>
    public static void SetPowerupCoinPrice(this GameObject self, int coinPrice)
    {
        Powerup powerup = self.GetComponent<Powerup>();
        powerup.Price = coinPrice;

        // The area is cleared first so children left visible by an earlier mode, such as the gem
        // icon, do not stay on screen.
        self.HidePowerupInfo();

        powerup.CoinIconImage.SetHidden(false);
        powerup.TextLabel.SetHidden(false);

        powerup.TextLabel.SetText(coinPrice.ToString());

        // second pass
        Canvas.ForceUpdateCanvases();

        // The canvas refresh above lets sizes measured after SetText reflect the new price text.
        // The list holds the pieces in the order they are passed to the horizontal layout.
        var objects = new List<GameObject>();
        objects.Add(powerup.CoinIconImage);
        objects.Add(powerup.TextLabel);

        // Spacing is 20% of the icon width. An icon 50 units wide gives a gap of 10.
        GameObjectLayout.LayoutHorizontallyCentered(
            objects, 
            spacing: powerup.CoinIconImage.GetWidth() * 0.2f
        );
    }

    /// <summary>
    /// Same flow as SetPowerupCoinPrice, but it shows the gem icon and spaces the pieces by the gem
    /// icon's width.
    /// </summary>
    public static void SetPowerupGemPrice(this GameObject self, int gemPrice)
    {
        Powerup powerup = self.GetComponent<Powerup>();
        powerup.Price = gemPrice;

        self.HidePowerupInfo();

        powerup.GemIconImage.SetHidden(false);
        powerup.TextLabel.SetHidden(false);

        powerup.TextLabel.SetText(gemPrice.ToString());

        // second pass
        Canvas.ForceUpdateCanvases();

        var objects = new List<GameObject>();
        objects.Add(powerup.GemIconImage);
        objects.Add(powerup.TextLabel);

        GameObjectLayout.LayoutHorizontallyCentered(
            objects, 
            spacing: powerup.GemIconImage.GetWidth() * 0.2f
        );
        
    }

    /// <summary>
    /// Shows the exchange rate as "1", the gem icon, "→ N" and the coin icon, where N is the remote
    /// CoinsPerGem value (650 by default).
    /// </summary>
    public static void SetPowerupGemToCoins(this GameObject self)
    {
        Powerup powerup = self.GetComponent<Powerup>();
        // Price is set to the number of coins one gem buys, not to a cost, and the second label
        // repeats this value.
        powerup.Price = ParseManager.CoinsPerGem();

        self.HidePowerupInfo();

        powerup.CoinIconImage.SetHidden(false);
        powerup.GemIconImage.SetHidden(false);
        powerup.TextLabel.SetHidden(false);
        powerup.TextLabel2.SetHidden(false);

        powerup.TextLabel.SetText("1");
        powerup.TextLabel2.SetText("→ " + powerup.Price);

        // second pass
        Canvas.ForceUpdateCanvases();

        // All four children are shown here. The sequence label, gem, label, coin is the one the
        // layout receives, which makes it read as "1 gem → N coins".
        var objects = new List<GameObject>();
        objects.Add(powerup.TextLabel);
        objects.Add(powerup.GemIconImage);
        objects.Add(powerup.TextLabel2);
        objects.Add(powerup.CoinIconImage);

        GameObjectLayout.LayoutHorizontallyCentered(
            objects,
            spacing: powerup.GemIconImage.GetWidth() * 0.2f
        );
    }

    /// <summary>
    /// Shows a countdown as minutes and zero-padded seconds without changing Price. For example,
    /// 125 seconds gives 2 and 5, which shows as "2:05".
    /// </summary>
    public static void SetPowerupTimeLeft(this GameObject self, int seconds)
    {
        Powerup powerup = self.GetComponent<Powerup>();

        self.HidePowerupInfo();

        powerup.TextLabel.SetHidden(false);

        int minutes = seconds / 60;
        int displaySeconds = seconds % 60;

        string minString = minutes.ToString();
        string secString = displaySeconds.ToString().PadLeft(2, '0');

        // No horizontal layout runs in this mode, so the lone label is centred at half of its
        // parent's width instead.
        powerup.TextLabel.SetRectTransformPositionXRelativeToParent(0.5f);
        powerup.TextLabel.SetText(minString + ":" + secString);
    }

    /// <summary>
    /// Hides both icons and both labels. Every display method calls this first as its reset step.
    /// </summary>
    public static void HidePowerupInfo(this GameObject self)
    {
        Powerup powerup = self.GetComponent<Powerup>();

        powerup.CoinIconImage.SetHidden(true);
        powerup.GemIconImage.SetHidden(true);

        powerup.TextLabel.SetHidden(true);
        powerup.TextLabel2.SetHidden(true);
    }

    public static PowerupType GetPowerupType(this GameObject self)
    {
        Powerup powerup = self.GetComponent<Powerup>();

        return powerup.Type;
    }
}
