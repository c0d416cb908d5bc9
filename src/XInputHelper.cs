using Microsoft.Xna.Framework;

namespace Cars
{
    /// <summary>
    /// XInput Helper Class.
    /// </summary>
    public static class XInputHelper
    {


        /// <summary>
        /// Gets the game pads.
        /// </summary>
        public static GamePads GamePads
        {
            // The same GamePads instance is shared by every caller for the life of the program.
            get
            {
                return gamePads;
            }
        }

        /// <summary>
        /// Updates the specified game.
        /// </summary>
        /// <param name="game">The game.</param>
        public static void Update(Game game)
        {
            // Every reader of GamePads sees the state from the last call here; the press-start
            // screen calls it only when it is taking input.
            gamePads.Update(game);
        }

        static GamePads gamePads = new GamePads();
    }
}
