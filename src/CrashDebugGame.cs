/*
 * A separate small game that shows an exception after the main game has failed. The constructor
 * keeps the exception and asks for a 1280×720 window. LoadContent loads the font that Draw uses.
 * Each frame, Update polls the first controller and exits on Back or B, while Draw prints a title,
 * the exit hint and the full exception text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cars
{
    /// <summary>
    /// Shown when the game throws: the exception text on a plain screen until Back or B.
    /// </summary>
    public class CrashDebugGame : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch batch;
        SpriteFont font;
        readonly Exception exception;

        public CrashDebugGame(Exception exception)
        {
            this.exception = exception;
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
            Window.Title = "Cars - crash";
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("Fonts/hintFont");
            // Characters the font lacks are drawn as '?', so DrawString does not throw on unusual
            // characters in the exception text.
            font.DefaultCharacter = '?';
        }

        protected override void Update(GameTime gameTime)
        {
            GamePadState state = GamePad.GetState(PlayerIndex.One);
            if (state.Buttons.Back == ButtonState.Pressed || state.Buttons.B == ButtonState.Pressed)
            {
                Exit();
            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            batch.Begin();
            batch.DrawString(font, "**** CRASH LOG ****", new Vector2(50, 40), Color.White, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
            batch.DrawString(font, "Press Back or B to exit", new Vector2(50, 70), Color.White, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
            // ToString gives the type, message and stack trace, drawn at half scale.
            batch.DrawString(font, exception.ToString(), new Vector2(50, 110), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            batch.End();
            base.Draw(gameTime);
        }
    }
}
