// Stands in for the top-score table component behind G.Scores: numbered lists, each holding at
// most one entry per gamertag, best (highest) score first, read a page at a time. The filtered
// list is the given gamer's own entries (a local profile has no friends list). Sharing the lists
// over LIVE is not rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Cars
{
    public class TopScoreTable
    {
        readonly List<TopScoreEntry>[] lists;
        readonly int maxListSize;

        public TopScoreTable(int listCount, int maxListSize)
        {
            this.maxListSize = maxListSize;
            lists = new List<TopScoreEntry>[listCount];
            for (int i = 0; i < listCount; i++)
                lists[i] = new List<TopScoreEntry>();
        }

        /// <summary>
        /// Keeps the gamer's better score. Returns true when the list changed.
        /// </summary>
        public bool addEntry(int listIndex, string gamertag, int score)
        {
            List<TopScoreEntry> list = lists[listIndex];
            TopScoreEntry old = list.Find(e => e.Gamertag == gamertag);
            if (old != null)
            {
                if (old.Score >= score)
                    return false;
                list.Remove(old);
            }
            int place = list.FindIndex(e => e.Score < score);
            if (place < 0)
                place = list.Count;
            if (place >= maxListSize)
                return false;
            list.Insert(place, new TopScoreEntry(gamertag, score));
            if (list.Count > maxListSize)
                list.RemoveAt(maxListSize);
            return true;
        }

        public int getFullListSize(int listIndex)
        {
            return lists[listIndex].Count;
        }

        public bool containsEntryForGamertag(int listIndex, string gamertag)
        {
            return lists[listIndex].Exists(e => e.Gamertag == gamertag);
        }

        public void fillPageFromFullList(int listIndex, int pageNumber, TopScoreEntry[] page)
        {
            FillPage(lists[listIndex], pageNumber, page);
        }

        public void fillPageFromFilteredList(int listIndex, int pageNumber, TopScoreEntry[] page, SignedInGamer gamer)
        {
            FillPage(Filter(listIndex, gamer), pageNumber, page);
        }

        /// <summary>
        /// Fills the page holding the gamer's entry and returns its number; throws when the list
        /// has no entry for the gamertag.
        /// </summary>
        public int fillPageThatContainsGamertagFromFullList(int listIndex, TopScoreEntry[] page, string gamertag)
        {
            return FillPageWith(lists[listIndex], page, gamertag);
        }

        public int fillPageThatContainsGamertagFromFilteredList(int listIndex, TopScoreEntry[] page, SignedInGamer gamer)
        {
            return FillPageWith(Filter(listIndex, gamer), page, gamer.Gamertag);
        }

        /// <summary>
        /// Writes every list: the list count, then per list its size and each gamertag and score.
        /// </summary>
        public void save(Stream stream)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(lists.Length);
            foreach (List<TopScoreEntry> list in lists)
            {
                writer.Write(list.Count);
                foreach (TopScoreEntry e in list)
                {
                    writer.Write(e.Gamertag);
                    writer.Write(e.Score);
                }
            }
            writer.Flush();
        }

        /// <summary>
        /// Replaces the lists with those written by save; lists beyond this table's count are
        /// skipped.
        /// </summary>
        public void load(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            int listCount = reader.ReadInt32();
            for (int i = 0; i < listCount; i++)
            {
                int count = reader.ReadInt32();
                if (i < lists.Length)
                    lists[i].Clear();
                for (int j = 0; j < count; j++)
                {
                    string gamertag = reader.ReadString();
                    int score = reader.ReadInt32();
                    if (i < lists.Length)
                        addEntry(i, gamertag, score);
                }
            }
        }

        List<TopScoreEntry> Filter(int listIndex, SignedInGamer gamer)
        {
            return lists[listIndex].FindAll(e => e.Gamertag == gamer.Gamertag);
        }

        static int FillPageWith(List<TopScoreEntry> list, TopScoreEntry[] page, string gamertag)
        {
            int index = list.FindIndex(e => e.Gamertag == gamertag);
            if (index < 0)
                throw new InvalidOperationException("No score for " + gamertag);
            int pageNumber = index / page.Length;
            FillPage(list, pageNumber, page);
            return pageNumber;
        }

        /// <summary>
        /// Copies the entries of the page into the array, ranking each, and nulls the slots past
        /// the end of the list.
        /// </summary>
        static void FillPage(List<TopScoreEntry> list, int pageNumber, TopScoreEntry[] page)
        {
            for (int i = 0; i < page.Length; i++)
            {
                int index = pageNumber * page.Length + i;
                if (index >= 0 && index < list.Count)
                {
                    page[i] = list[index];
                    page[i].RankAtLastPageFill = index + 1;
                }
                else
                {
                    page[i] = null;
                }
            }
        }
    }
}
