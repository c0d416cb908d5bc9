/*
 * Static checks that gate buying and saving for the gamer on G.ControllerIdx. Each returns false
 * at the first condition that fails.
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
    public static class PlayerIndexExtensions
    {
        /// <summary>
        /// Buying needs the Guide closed and a signed-in, non-guest gamer on that controller who is
        /// also signed in to Live.
        /// </summary>
        public static bool ShowBuy()
        {
            PlayerIndex player = G.ControllerIdx;
            if (Guide.IsVisible)
                return false;

            SignedInGamer gamer = Gamer.SignedInGamers[player];
            if (gamer == null)
                return false;

            if (gamer.IsGuest)
                return false;

            if (!gamer.IsSignedInToLive)
                return false;

            return true;
        }





        /// <summary>
        /// This needs a connected storage device and a non-guest signed-in gamer, but no Live
        /// sign-in.
        /// </summary>
        public static bool CanSaveOrLoadGame()
        {

            PlayerIndex player = G.ControllerIdx;

            //if we can't find a storage device, then don't save or load the game.
            if (G.StorageDevice == null)
                return false;

            if (!G.StorageDevice.IsConnected)
                return false;


            SignedInGamer gamer = Gamer.SignedInGamers[player];
            if (gamer == null)
                return false;

            if (gamer.IsGuest)
                return false;


            return true;
        }


    }
}
