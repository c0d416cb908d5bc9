/*
 * Holds one GamePadHelper for each of the four players, indexed by PlayerIndex, and refreshes all
 * of them together so any helper read afterwards is current.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cars
{
    public class GamePads
    {
        private GamePadHelper[] gamePads = new GamePadHelper[4]{
            new GamePadHelper(PlayerIndex.One),
            new GamePadHelper(PlayerIndex.Two),
            new GamePadHelper(PlayerIndex.Three),
            new GamePadHelper(PlayerIndex.Four)
        };
        public GamePadHelper this[PlayerIndex player]
        {
            get
            {
                // Relies on PlayerIndex One to Four being the values 0 to 3.
                return gamePads[(int)player];
            }
        }

        public void Update(Game game)
        {
            foreach (GamePadHelper gamePad in gamePads)
            {
                gamePad.Update(game);
            }
        }
    }
}
