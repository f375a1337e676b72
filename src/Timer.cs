using System;

[System.Serializable]
public class Timer
{
	public int milliSecond;
	public int Second;
	public int Minute;
	public override string ToString()
	{
		int min = Minute;
		int sec = Second;
		int msec = milliSecond;
		// Shows hundredths: 2 min, 5 s, 456 ms reads 02:05:45.
		return min.ToString("00") + ":" + sec.ToString("00") + ":" + (msec / 10).ToString("00");
	}
}
