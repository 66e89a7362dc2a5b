using UnityEngine;

/// <summary>
/// Adds up Time.time in milliseconds over 100 calls and prints the total minus the first reading.
/// </summary>
public class MeasurePerf : MonoBehaviour
{
	const int runs = 100;
	static int curRun = 0;
	static double time = 0;
	static double startTime = 0;

	public static void Measure()
	{
		if (curRun == 0)
		{
			time = Time.time * 1000d;
			startTime = time;
		}
		else
		{
			time += Time.time * 1000d;
			// Finish runs on the 101st call and resets the count, so the next call starts a new cycle.
			if (curRun >= runs)
			{
				Finish();
				return;
			}
		}

		curRun++;
	}

	public static void Finish()
	{
		print(time - startTime);
		curRun = 0;
	}
}
