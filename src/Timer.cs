/*
 * Holds a time in minutes, seconds and milliseconds, and formats it as MM:SS:hh.
 */
using System;

[System.Serializable]
public class Timer
{
	public int milliSecond;
	public int Second;
	public int Minute;
	public override string ToString()
	{
		// Dividing by 10 gives hundredths, so 1 minute, 5 seconds and 470 ms prints as 01:05:47.
		return Minute.ToString("00") + ":" + Second.ToString("00") + ":" + (milliSecond / 10).ToString("00");
	}
}
