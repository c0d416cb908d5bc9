using System;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cars
{
    /// <summary>
    /// This screen is the front door 
    /// </summary>
    public class PressStartScreen : Screen
    {

        private ImagePlayer imagePlayer;

        /// <summary>
        /// fadeLevel works as a mode flag as well as a fade. Above 100 the logo images play; from 0
        /// to 1 the title fades in; 10000 is set when the logo starts.
        /// </summary>
        public float fadeLevel = 0;
        /// <summary>
        /// fadeOutLevel starts at 1000, outside the 0 to 10 fade window, so input polling runs
        /// until Start sets it to 1.
        /// </summary>
        public float fadeOutLevel = 1000;
        public float backgroundfadeLevel = 0;
      
        public PressStartScreen(Game game)
            : base(game)
        {
        }

        public void LoadContent()
        {

           
        }

        /// <summary>
        /// Update game.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        private void UpdateUserInput(GameTime gameTime, Game game)
        {
            // is there a current selected car? if so start the game!
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four;i++ )
            {
                // The first connected pad that presses Start becomes the controller for the rest
                // of the game; if several press in the same frame, the highest index wins.
                if (XInputHelper.GamePads[i].IsConnected())
                {
                    if (XInputHelper.GamePads[i].StartPressed)
                    {
                        G.ControllerIdx = i;
                        fadeOutLevel = 1.0f; // this also triggers the background
                        backgroundfadeLevel = 1.0f;
                    }
                }
            }
        }
        public override void ButtonClicked(int button, Messenger clicker)
        {
            switch (button)
            {
                // The image timer ends logo playback: dropping fadeLevel to 0 leaves the >100
                // image mode and starts the one-second title fade-in.
                case Button.ButtonType_ImageTimer:
                    fadeLevel = 0.0f;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Kick off the Logo
        /// </summary>
        public void RunLogo(bool showCom)
        {
            if (showCom)
            {
                imagePlayer = new ImagePlayer("FrontMenu/CompletePics", this, 0);
                G.SoundManager.ChangeVolume(0.2f);
                // Volume is lowered before the intro sound plays, so the intro starts at 0.2.
                G.SoundManager.PlayIntro(36);    // 36 is "Enjoy this intro"
            }
            else
            {
                imagePlayer = new ImagePlayer("FrontMenu/LogoImages", this, 0);
            }
            // Any value above 100 switches Update and Draw into image-player mode until button 6
            // arrives.
            fadeLevel = 10000.0f; // Do this in one fell swoop
        }

        public override void Init()
        {
            base.Init();
        }

        public override bool Update(GameTime gameTime, Game game)
        {

            // The two-trigger mute is checked before the logo early return, so it works during
            // logo playback too.
            CheckSoundKill(gameTime, game);

            // imagePlayer is only created in RunLogo, so reaching this with fadeLevel above 100
            // but no logo run would throw.
            if (fadeLevel > 100.0f)
            {
                imagePlayer.Update(gameTime);
                return false;
            }

            float totsecs = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (fadeLevel < 1.0f)
            {
                fadeLevel += totsecs; // have a one second fade in
            }



            // Once the one-second fade-out runs to zero or below, control passes to the front end;
            // the fade-out values never reach 10 or more, so input is not read again.
            if (fadeOutLevel <= 0.0f)
            {
                // time to start game...
                G.TheGame.GotoFrontEnd(FrontEndScreen.BACK_FADE_TITLE);
                G.FrontScreen.bFromStart = true;
                G.TheGame.SelectDevice();
                return false;  // to load rest of game!
            }
            // Input is polled only when no fade-out is in progress, so Start cannot restart the
            // fade mid-way.
            if ((fadeOutLevel < 10.0f) && (fadeOutLevel > 0.0f))
            {
                fadeOutLevel -= totsecs;
            }
            else
            {
                XInputHelper.Update(game);

                UpdateUserInput(gameTime, game);
            }
            return false;
        }

        private void CheckSoundKill(GameTime gameTime, Game game)
        {
            // Need a way of zeroing the volume
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (XInputHelper.GamePads[i].IsConnected())
                {
                    if (XInputHelper.GamePads[i].LeftTriggerPressed && XInputHelper.GamePads[i].RightTriggerPressed)
                    {
                        G.SoundManager.ChangeVolume(0.0f);
                    }
                }
            }

        }

        public override void Draw(GameTime gameTime)
        {
            Byte pressStartFadeInAlpha = 255;

            // Alpha scales linearly with the fade; for example, fadeLevel 0.5 gives
            // (Byte)(0.5*255) = 127.
            if (fadeLevel < 1.0f)
            {
                pressStartFadeInAlpha = (Byte)((fadeLevel / 1.0f) * 255);
            }

            // The fade-out overrides the fade-in alpha. fadeOutLevel may dip below 0 for a frame
            // before the switch, so it is clamped before the cast to Byte.
            if (fadeOutLevel < 10.0f)
            {
                pressStartFadeInAlpha = (Byte)(MathHelper.Clamp(fadeOutLevel / 1.0f, 0, 1) * 255);
            }
            //Note, don't clear the screen in draw
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // The background is drawn first, so the press-start picture fades over it as its alpha
            // falls.
            if (backgroundfadeLevel > 0.0f)
            {
                Rectangle backgroundScreenRect = new Rectangle(0, 0, (int)G.GameSettings.GRAPHICS_SCREEN_WIDTH, (int)G.GameSettings.GRAPHICS_SCREEN_HEIGHT);
                batch.Draw(Images.TitleBackground, backgroundScreenRect, new Color(255, 255, 255, 255));
            }
            if (fadeLevel > 100.0f)
            {
                // we are rendering images...
                imagePlayer.Render(batch, gameTime);

                batch.End();
                return;
            }
                // draw title screen

            Rectangle screenRect = new Rectangle(0, 0, (int)G.GameSettings.GRAPHICS_SCREEN_WIDTH, (int)G.GameSettings.GRAPHICS_SCREEN_HEIGHT);
            batch.Draw(Images.PressStartScreen, screenRect, new Color(255, 255, 255, (int)pressStartFadeInAlpha));

            batch.End();
        }
    }
}
