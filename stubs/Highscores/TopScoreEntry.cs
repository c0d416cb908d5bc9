// Stands in for the top-score table component's entry: one gamer's best score in a list.
namespace Cars
{
    public class TopScoreEntry
    {
        internal TopScoreEntry(string gamertag, int score)
        {
            Gamertag = gamertag;
            Score = score;
        }

        public string Gamertag { get; private set; }
        public int Score { get; private set; }

        /// <summary>
        /// 1-based place in the list (full or filtered) that last filled a page with this entry.
        /// </summary>
        public int RankAtLastPageFill { get; internal set; }
    }
}
