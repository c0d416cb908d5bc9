/*
 * Runs the main menu: a vertical list of up to four entries (New Game, Highscores, Buy, Exit)
 * driven by the gamepad, framed by a fade-in, an optional logo sequence and a fade-out that
 * triggers the chosen action. LoadContent must run before Draw shows anything, since it reads the
 * layout from MenuSetup.txt and sets bLoaded. Update works as a small state machine over two fade
 * values: fadeLevel above 100 means the logo player owns the screen, and fadeOutLevel counts from
 * 1 down to 0 after a choice, when DoSelection switches screens. Draw turns the active fade into
 * the alpha of a full-screen overlay.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cars
{
    public class FrontEndScreen : Screen
    {
        /// <summary>
        /// Indices are 0 New Game, 1 Highscores, 2 Buy and 3 Exit, shared by DoSelection,
        /// ShouldUseOpt, UpdateUserInput and Draw.
        /// </summary>
        public const int NUM_SELECTIONS = 4;

        /// <summary>
        /// Values for backFadeType, which picks the image or colour that Draw blends over the menu
        /// during a fade.
        /// </summary>
        public static int BACK_FADE_TITLE = 0;
        public static int BACK_FADE_BLUE = 1;
        public static int BACK_FADE_WHITE = 2;
        public static int BACK_FADE_BLACK = 3;

        Texture2D [] unselectedTextures = new Texture2D[NUM_SELECTIONS];
        Texture2D [] selectedTextures = new Texture2D[NUM_SELECTIONS];

        ImagePlayer imagePlayer;

        /// <summary>
        /// Seconds left before the stick or d-pad can move the selection again.
        /// </summary>
        float swapTimer;
        /// <summary>
        /// Fade-in progress from 0 (fully covered) to 1. RunLogo sets it to 10000, and any value
        /// above 100 is treated as logo mode.
        /// </summary>
        public float fadeLevel;
        /// <summary>
        /// 1000 means no fade-out is running and input is read. A sets it to 1, and Update then
        /// counts it down at 3 per second.
        /// </summary>
        public float fadeOutLevel;
        public int backFadeType;
        int currentSelected;

        int menuWidth;
        int menuHeight;
        int textStartX;
        int textStartY;

        int textStartXtrial;
        int textStartYtrial;

        int gapBetweenEntries;
        int gapBetweenTrial;


        public bool bLoaded;

        public bool bFromStart;

        bool bTextVersion = true;

        /// <summary>
        /// Multiplier on the fade-in rate; at 1 the fade-in takes one second.
        /// </summary>
        float fadeMod;

        public FrontEndScreen(Game game): base(game)
        {
            currentSelected = 0;
            swapTimer = 0;
            bLoaded = false;
            fadeLevel = 0;
            fadeOutLevel = 1000;

            // The first fade-in blends in from black.
            backFadeType = BACK_FADE_BLACK;

            bFromStart = false;


            fadeMod = 1.0f;

        }



        public void LoadContent()
        {


            
            // The path is built from the content root directory.
            string filename = G.ContentManager.RootDirectory + "/GameSetup/MenuSetup.txt";
            LoadSettings(filename);
            
            bLoaded = true;
        }

        /// <summary>
        /// Reads five layout groups in a fixed order, each after one discarded line: menu width and
        /// height, text start X and Y, trial text start X and Y, the entry gap, then the trial gap.
        /// Past the end of the file ReadLine gives null, which Convert.ToInt32 turns into 0; a
        /// non-integer line throws FormatException.
        /// </summary>
        void LoadSettings(string fileName)
        {

            using (System.IO.StreamReader sr = new System.IO.StreamReader(fileName))
            {

                string line;

                line = sr.ReadLine();
                line = sr.ReadLine();
                menuWidth = Convert.ToInt32(line);
                line = sr.ReadLine();
                menuHeight = Convert.ToInt32(line);

                line = sr.ReadLine();
                line = sr.ReadLine();
                textStartX = Convert.ToInt32(line);
                line = sr.ReadLine();
                textStartY = Convert.ToInt32(line);

                line = sr.ReadLine();
                line = sr.ReadLine();
                textStartXtrial = Convert.ToInt32(line);
                line = sr.ReadLine();
                textStartYtrial = Convert.ToInt32(line);

                line = sr.ReadLine();
                line = sr.ReadLine();
                gapBetweenEntries = Convert.ToInt32(line);
                line = sr.ReadLine();
                line = sr.ReadLine();
                gapBetweenTrial = Convert.ToInt32(line);
            }
        }

        /// <summary>
        /// Update calls this once the fade-out has reached 0, so the screen changes only after the
        /// overlay is fully opaque.
        /// </summary>
        private void DoSelection()
        {

            switch (currentSelected)
            {
                case 0:
                    G.TheGame.GotoLevelSelect(false,0);
                    break;
                case 1:

                    G.TheGame.GotoHiscores();

                    break;

                case 2:
                    G.TheGame.Purchase(true);
                    break;

                case 3:
                    G.RequestExit = true;
                    break;
            }
        }

        /// <summary>
        /// Only index 2 (Buy) can be hidden: it shows only in trial mode and when
        /// PlayerIndexExtensions.ShowBuy returns true. Every other index, including ones outside 0
        /// to 3, returns true, and the navigation loops rely on this to stop.
        /// </summary>
        public bool ShouldUseOpt(int i)
        {

            if (i == 2)
            {
                if (!Guide.IsTrialMode)
                {
                    return false;
                }

            }

            if (!PlayerIndexExtensions.ShowBuy())
            {
                if (i == 2)
                {
                    return false;
                }
            }

            return true;
        }

        private void UpdateUserInput(GameTime gameTime, Game game)
        {

            
            if (XInputHelper.GamePads[G.ControllerIdx].IsConnected())
            {

                // X clears the hint counter and saves it. LevelSelectScreen.Update plays a hint
                // voice while HintsCompleted is below 1, so the hint plays again on the next visit
                // there.
                if (XInputHelper.GamePads[G.ControllerIdx].XPressed)
                {
                    if (G.BestTimes.HintsCompleted > 0)
                    {
                        G.BestTimes.HintsCompleted = 0;
                        G.BestTimes.Save();
                    }
                }
                if (XInputHelper.GamePads[G.ControllerIdx].APressed)
                {
                    // Buy opens the purchase at once, with no fade-out.
                    if (currentSelected == 2)
                    {
                        G.TheGame.Purchase(true);
                    }
                    else
                    {
                        // A value of 1 starts the fade-out. Update stops reading input until it
                        // reaches 0 and DoSelection runs.
                        fadeOutLevel = 1.0f;


                        bFromStart = false;

                        switch (currentSelected)
                        {
                            case 0:
                                backFadeType = BACK_FADE_BLUE;
                                break;
                            case 1:
                                backFadeType = BACK_FADE_BLUE;
                                break;
                            case 2:
                                backFadeType = BACK_FADE_TITLE;

                                break;
                            case 3:
                                G.TheGame.StopHighscores(false);
                                // fadeMod scales only the fade-in in Update.
                                fadeMod = 0.5f;
                                backFadeType = BACK_FADE_BLUE;
                                break;

                        }
                    }
                }

                // B sets the game's bRunLogo flag, stops the highscores and calls GotoFrontEnd
                // with the title overlay.
                if (XInputHelper.GamePads[G.ControllerIdx].BPressed)
                {
                    G.TheGame.bRunLogo = true;
                    bFromStart = false;

                    G.TheGame.StopHighscores(false);
                    G.TheGame.GotoFrontEnd(FrontEndScreen.BACK_FADE_TITLE);
                }


                float move = XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftY;
                if (swapTimer <= 0)
                {
                    // Moving down skips hidden entries, wraps past the end to 0, then skips again.
                    // Example outside trial mode: from 1, index 2 is hidden, so the selection
                    // lands on 3; from 3 it goes to 4, which ShouldUseOpt accepts, then wraps to
                    // 0.
                    if (move < -0.5f || XInputHelper.GamePads[G.ControllerIdx].DownPressed)
                    {


                        currentSelected++;

                        while (!ShouldUseOpt(currentSelected))
                        {
                            currentSelected++;
                        }

                        if (currentSelected >= NUM_SELECTIONS)
                        {
                            currentSelected = 0;
                        }


                        while (!ShouldUseOpt(currentSelected))
                        {
                            currentSelected++;
                        }

                        swapTimer = 0.25f;
                    }
                    else if (move > 0.5f || XInputHelper.GamePads[G.ControllerIdx].UpPressed)
                    {
                        // Moving up mirrors this. Example outside trial mode: from 3 the selection
                        // goes to the hidden 2 and then on to 1; from 0 it goes to -1, which is
                        // accepted, and then wraps to 3.
                        currentSelected--;
                        while (!ShouldUseOpt(currentSelected))
                        {
                            currentSelected--;
                        }
                        if (currentSelected < 0)
                        {
                            currentSelected = NUM_SELECTIONS - 1;
                        }

                        while (!ShouldUseOpt(currentSelected))
                        {
                            currentSelected--;
                        }

                        swapTimer = 0.25f;
                    }
                }
                else
                {
                    // The timer counts down only while positive, so the first move is immediate
                    // and a held direction repeats every 0.25 s.
                    float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    swapTimer -= dt;
                }
            }
        }

        /// <summary>
        /// The image timer button restarts the fade-in from fully covered.
        /// </summary>
        public override void ButtonClicked(int button, Messenger clicker)
        {
            switch (button)
            {
                case Button.ButtonType_ImageTimer:
                    fadeLevel = 0;
                    break;
            }
        }


        public void RunLogo()
        {
            // Pushing fadeLevel far above 100 puts Update and Draw into logo mode until the image
            // timer button sets it back to 0.
            imagePlayer = new ImagePlayer("FrontMenu/LogoImages", this, 0);
            fadeLevel = 10000;
        }

        public override void Init()
        {
            base.Init();

        }

        public override bool Update(GameTime gameTime, Game game)
        {


            // In logo mode only the image player advances; the fades and input stay frozen.
            if (fadeLevel > 100)
            {
                imagePlayer.Update(gameTime);
                return false;
            }


            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (fadeLevel < 1.0f)
            {
                fadeLevel += dt * fadeMod;
            }

            // Checked before the countdown, so DoSelection runs on the update after fadeOutLevel
            // reaches 0 or below.
            if (fadeOutLevel <= 0.0f)
            {
                DoSelection();

                return false;
            }

            // Input is read only when no fade-out is running, that is when fadeOutLevel is 10 or
            // more (1000 from the constructor). A fade-in does not block input.
            if (fadeOutLevel < 10.0f && fadeOutLevel > 0.0f)
            {
                fadeOutLevel -= dt * 3.0f;
            }
            else
            {

                XInputHelper.Update(game);

                UpdateUserInput(gameTime, game);
            }

            return false;
        }

        public override void Draw(GameTime gameTime)
        {
            if (!bLoaded)
            {
                return;
            }

            // Overlay alpha: a fade-in gives (1 - fadeLevel) * 255, so fadeLevel 0.25 gives 191.
            // An active fade-out overrides it with the clamped (1 - fadeOutLevel) * 255, so 0.4
            // gives 153, rising to 255 as it reaches 0.
            byte fadev = 0;
            if (fadeLevel < 1)
            {
                fadev = (byte)(((1 - fadeLevel) / 1) * 255);
            }
            if (fadeOutLevel < 1)
            {
                fadev = (byte)(MathHelper.Clamp((1 - fadeOutLevel) / 1, 0, 1) * 255);
            }

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Logo mode draws only the image player; End must still run because Begin has already
            // been called.
            if (fadeLevel > 100)
            {
                imagePlayer.Render(batch, gameTime);
                batch.End();
                return;
            }


            Rectangle r = new Rectangle(0, 0, 1280, 720);

            batch.Draw(Images.TitleBackground, r, new Color(255, 255, 255, 255));


            // The connected overlay is drawn over the background while the game reports it is
            // online.
            if (G.TheGame.IsOnline())
            {
                batch.Draw(Images.ConnectedOverlay, r, new Color(255, 255, 255, 255));
            }

            int menuH = menuHeight;
            int menuW = menuWidth;
            int textX = textStartX;
            int textY = textStartY;
            int gap = gapBetweenEntries;
            // Trial mode takes its own start position and gap from the settings file.
            if (Guide.IsTrialMode)
            {
                textX = textStartXtrial;
                textY = textStartYtrial;
                gap = gapBetweenTrial;
            }
            Rectangle textRect = new Rectangle(textX, textY, menuW, menuH);
            for (int i = 0; i < NUM_SELECTIONS; i++)
            {
                bool bDo = ShouldUseOpt(i);


                if ((!bDo) && (i == 0))
                {
                    textRect.Y += menuH;
                }

                if (bDo)
                {

                    if (bTextVersion)
                    {

                        Vector2 pos = new Vector2(textRect.X, textRect.Y);
                        Vector2 origin = new Vector2(0, 0);
                        Color col;
                        string menuTxt;

                        if (i == 0)
                        {
                            col = Defines.MENU_COL_2;
                            menuTxt = "New Game";
                        }
                        else if (i == 1)
                        {
                            col = Defines.MENU_COL_4;
                            menuTxt = "Highscores";
                        }
                        else if (i == 2)
                        {
                            col = Defines.MENU_COL_3;
                            menuTxt = "Buy";
                        }
                        else
                        {
                            col = Defines.MENU_COL_5;
                            menuTxt = "Exit";
                        }

                        // The selected entry gets a ">>>" marker 60 pixels to its left and " <<<"
                        // appended to its text.
                        if (currentSelected == i)
                        {
                            menuTxt += " <<<";
                            batch.DrawString(Images.FontMenu, ">>>", pos - new Vector2(60, 0), col, 0, origin, 1.0f, SpriteEffects.None, 0.5f);
                        }

                        batch.DrawString(Images.FontMenu, menuTxt, pos, col, 0, origin, 1.0f, SpriteEffects.None, 0.5f);



                    }
                    else
                    {

                        if (currentSelected == i)
                        {
                            batch.Draw(selectedTextures[i], textRect, new Color(255, 255, 255, 255));
                        }
                        else
                        {
                            batch.Draw(unselectedTextures[i], textRect, new Color(255, 255, 255, 255));
                        }
                    }

                    // Only shown entries move the row down, by menuHeight plus the gap, so a
                    // hidden entry leaves no empty space.
                    textRect.Y += menuH + gap;
                }
                else
                {
                    // If the selection sits on a hidden entry, it moves on to the next index, so
                    // it does not stay on an entry that is not drawn.
                    if(currentSelected == i)
                    {
                        currentSelected++;
                    }
                }
            }

            // The overlay is drawn last so it covers the menu. backFadeType picks the title image,
            // or BlankWhite tinted with Defines.BACK_FADE_COL, black or white.
            if (fadev > 0)
            {
                if (backFadeType == BACK_FADE_TITLE)
                {

                    batch.Draw(Images.TitleBackground, r, new Color(255, 255, 255, (int)fadev));
                }
                else if (backFadeType == BACK_FADE_BLUE)
                {
                    batch.Draw(Images.BlankWhite, r, new Color(Defines.BACK_FADE_COL.R, Defines.BACK_FADE_COL.G, Defines.BACK_FADE_COL.B, (int)fadev));
                }
                else if (backFadeType == BACK_FADE_BLACK)
                {
                    batch.Draw(Images.BlankWhite, r, new Color(0, 0, 0, (int)fadev));
                }
                else if (backFadeType == BACK_FADE_WHITE)
                {
                    batch.Draw(Images.BlankWhite, r, new Color(255, 255, 255, (int)fadev));

                }
            }

            batch.End();
        }
    }
}
