/*
 * Holds at most one Level at a time and passes the update, draw and screen add/remove calls on to
 * it. Each of these methods does nothing while no level is loaded. LoadLevel builds a zero-padded
 * folder path from the level number and hands it to Level.LoadLevel. Unload calls Level.UnLoad and
 * then drops the reference.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cars
{
    class LevelManager
    {
        // Level data
        private int numLevels;
        private int currentLevel;
        private Level theLevel;

        public int NumLevels
        {
            get { return numLevels; }
            set { numLevels = value; }
        }
        public int CurrentLevel
        {
            get { return currentLevel; }
            set { currentLevel = value; }
        }
        public Level TheLevel
        {
            get { return theLevel; }
        }
        /// <summary>
        /// With no level loaded, returns the fixed value 1000000 instead of reading a Level.
        /// </summary>
        public float FinishPosition
        {
            get
            {
                if (theLevel != null)
                    return theLevel.FinishPosition;
                else
                    return 1000000;
            }
        }
        public LevelManager()
        {
            numLevels = 1;
            currentLevel = 2;
            theLevel = null;
        }
        public void Unload()
        {
            // If a level is loaded, then unload it, but don't delete it.
            if (theLevel != null)
                theLevel.UnLoad();

            theLevel = null;
        }
        /// <summary>
        /// Replaces theLevel with a new Level without calling UnLoad on the previous one.
        /// </summary>
        public void LoadLevel(int level)
        {
            currentLevel = level;

            // Create a new level.
            theLevel = new Level();

            // Build the name of the level file and load it.
            String levelFile = "Level/Level";
            // Pads the number to two digits. Level 7 gives "Level/Level07/" and 12 gives
            // "Level/Level12/"; 100 gives "Level/Level100/", with no padding.
            if(currentLevel < 10)
                levelFile += "0";
            levelFile += currentLevel + "/";

            theLevel.LoadLevel(levelFile, level);
        }
        /// <summary>
        /// The player's x position is passed to Level.CheckScreenAddRemove, which decides which
        /// screens to add or remove.
        /// </summary>
        public void AddScreensOnPlayerPosition(float playerPosX)
        {
            if (theLevel == null)
                return;

            theLevel.CheckScreenAddRemove(playerPosX);
        }
        public void RemoveAllScreens()
        {
            if (theLevel == null)
                return;

            theLevel.RemoveAllScreens();
        }
        public void Update(GameTime gameTime)
        {
            if (theLevel == null)
                return;

            theLevel.Update(gameTime);
        }
        public void Draw(int drawOffset)
        {
            if (theLevel == null)
                return;

            theLevel.Draw(drawOffset);
        }
    }
}
