/*
 * Returns UTC seconds since the Unix epoch, plus an optional offset.
 */
using System;

public class TimeManager {

    public static double SecondsSinceEpoch(float offset = 0) {
    	return DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds + offset;
    }
}
