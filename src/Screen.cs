/*
 * Base for full-screen game states: it keeps the Game and a SpriteBatch built from the game's
 * graphics device, and offers Draw and Update for subclasses to override, with Update returning
 * false by default.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Cars
{
    public abstract class Screen : Messenger
    {
        protected Game game;
        protected SpriteBatch batch;

        public SpriteBatch Batch
        {
            get { return batch; }
        }

        public Screen(Game game)
        {
            this.game = game;
            // With a null game no SpriteBatch is made, so Batch stays null and RenderOnePopup
            // cannot be used.
            if (game != null)
            {
                IGraphicsDeviceService graphicsService = (IGraphicsDeviceService)game.Services.GetService(typeof(IGraphicsDeviceService));
                batch = new SpriteBatch(graphicsService.GraphicsDevice);
            }
        }

        /// <summary>
        /// Initialize from components
        /// </summary>
        public virtual void Init()
        {
        }
        /// <summary>
        /// Loads the content.
        /// </summary>
        public virtual void LoadRelativityContent()
        {
        }

        public void RenderOnePopup(Popup pop, GameTime time)
        {
            // Opens one alpha-blended batch around the whole popup chain, so popup Render methods
            // draw into it and must not call Begin themselves.
            batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            pop.Render(batch, time);
            batch.End();

        }
        public virtual void Draw(GameTime gameTime)
        {
        }

        public virtual bool Update(GameTime gameTime, Game game)
        {
            return false;
        }
    }
}
