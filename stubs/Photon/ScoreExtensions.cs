// Stand-in for Photon PUN: player scores, kept under "score" in the player's custom properties.
using ExitGames.Client.Photon;
using Photon.Realtime;

namespace Photon.Pun.UtilityScripts
{
    public static class ScoreExtensions
    {
        const string ScoreKey = "score";

        public static void SetScore(this Player player, int newScore)
        {
            Hashtable score = new Hashtable();
            score[ScoreKey] = newScore;
            player.SetCustomProperties(score);
        }

        public static void AddScore(this Player player, int scoreToAdd)
        {
            player.SetScore(player.GetScore() + scoreToAdd);
        }

        public static int GetScore(this Player player)
        {
            object score = player.CustomProperties[ScoreKey];
            // A value that is not an int gives 0 here; PUN casts it and throws.
            return score is int ? (int)score : 0;
        }
    }
}
