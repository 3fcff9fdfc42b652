// Stand-in for the Google Play Games sign-in and leaderboard service: it signs in at once, keeps
// the best score reported and prints the board when asked.
using UnityEngine;

public class GPGSController : SingletonBehaviour<GPGSController>
{
    long bestScore;

    public void InitializeGooglePlayGames() => Debug.Log("[GPGS] signed in");

    public void ReportScore2Leaderboard(long score)
    {
        if (score > bestScore) bestScore = score;
        Debug.Log("[GPGS] score reported: " + score);
    }

    public void ShowLeaderboard() => Debug.Log("[GPGS] leaderboard: best " + bestScore);
}
