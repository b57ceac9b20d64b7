public class GameClock
{
	// time in hundredths of a second, shown as the race clock shows it: mm:ss.th
	public static string GetDisplayForTime(int time)
	{
		int seconds = time / 100;
		return string.Format("{0:00}:{1:00}.{2:00}", seconds / 60, seconds % 60, time % 100);
	}
}
