// Stand-in for the Game Center plug-in: sign-in, leaderboards and achievements are not rebuilt; the service answers
// available and each call writes one line to standard output with what it was given.
using System;
using System.Globalization;

public enum GameCenterLeaderboardTimeScope { AllTime }

public static class GameCenterBinding
{
	public static bool isGameCenterAvailable()
	{
		return true;
	}

	public static void authenticateLocalPlayer()
	{
		Console.WriteLine("game center: authenticateLocalPlayer");
	}

	public static void reportScore(long score, string leaderboardId)
	{
		Console.WriteLine("game center: reportScore " + score + " " + leaderboardId);
	}

	public static void reportAchievement(string achievementId, float percentComplete)
	{
		Console.WriteLine("game center: reportAchievement " + achievementId + " " + percentComplete.ToString(CultureInfo.InvariantCulture));
	}

	public static void showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope timeScope)
	{
		Console.WriteLine("game center: showLeaderboardWithTimeScope " + timeScope);
	}

	public static void showAchievements()
	{
		Console.WriteLine("game center: showAchievements");
	}
}
