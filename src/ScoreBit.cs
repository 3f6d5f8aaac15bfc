/// <summary>
/// One row of the global leaderboard as Menu.GetHighScores reads it from the score server.
/// </summary>
public class ScoreBit
{
	public string name;
	public string score;
	public string id;
}
