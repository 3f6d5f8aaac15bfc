// Stand-in for the Game Center plug-in (sign-in and leaderboards): Game Center is not available
// here and nobody is signed in.
using System.Collections.Generic;

public static class GameCenterBinding
{
    public static bool isGameCenterAvailable() => false;
    public static bool isPlayerAuthenticated() => false;
    public static string playerIdentifier() => string.Empty;
    public static void retrieveScoresForPlayerId(string playerId, string leaderboardId) { }
}

public class GameCenterScore
{
}
