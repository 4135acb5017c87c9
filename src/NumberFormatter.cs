/*
 * Turns numbers into display text, truncating floats toward zero, so 2.9 shows as "2".
 */
using UnityEngine;

public class NumberFormatter 
{
	public static string FormatNumber(int number)
	{
        return number.ToString();
	}
	
	public static string FormatNumber(float number)
	{
		return FormatNumber((int)number);
	}

    public static string FormatDistance(float distance)
    {
        // Plural choice uses the same truncated value as the shown number: 1.9 gives "1 meter",
        // and 0.5 gives "0 meters".
        return FormatNumber(distance) + " meter" + ((int)distance == 1 ? string.Empty : "s");
    }
}
