/*
 * Runs the level select menu: nine rows, eight levels (0 to 7) and Exit (8), each level showing
 * its best time and a medal or lock icon. Unlocking follows the best times in G.BestTimes, where a
 * negative time means the level has none recorded. Update follows the same fade, logo and input
 * flow as the front end: fadeLevel above 100 is logo mode, below 1 a fade-in, and once A sets
 * fadeOutLevel to 1 it counts down to 0, when DoSelection starts a level or returns to the front
 * end. On first entry Update also plays a hint voice and records that it did.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cars
{
    public class LevelSelectScreen : Screen
    {

        /// <summary>
        /// Rows 0 to 7 are levels and row 8 is Exit; row 7 is the final challenge.
        /// </summary>
        public const int NUM_SELECTIONS = 9;
        /// <summary>
        /// Values for backFadeType: the loading-screen image, a Defines.BACK_FADE_COL tint, or
        /// white.
        /// </summary>
        public static int BACK_FADE_LOADING = 0;
        public static int BACK_FADE_COLOR = 1;
        public static int BACK_FADE_WHITE = 2;




        ImagePlayer imagePlayer;

        float swapTimer;
        public float fadeLevel;
        public float fadeOutLevel;
        public int backFadeType;
        int currentSelected;

        int menuWidth;
        int menuHeight;
        int textStartX;
        int textStartY;

        int gapBetweenEntries;


        public bool bLoaded;


        float fadeMod;

        public LevelSelectScreen(Game game)
            : base(game)
        {
            currentSelected = 0;
            swapTimer = 0;
            bLoaded = false;
            fadeLevel = 0;

            // 1000 means no fade-out is running, so input is read.
            fadeOutLevel = 1000;

            // The first fade-in blends in from the BACK_FADE_COL tint.
            backFadeType = BACK_FADE_COLOR;


            fadeMod = 1.0f;


            // The layout is fixed here rather than read from a file, and rows sit 40 + 20 = 60
            // pixels apart.
            textStartX = 170;
            textStartY = 100;
            menuHeight = 40;
            menuWidth = 400;
            gapBetweenEntries = 20;
        }

        public void LoadContent()
        {

            // This only marks the screen as ready; Draw draws nothing until it runs.
            bLoaded = true;
        }

      

        private void DoSelection()
        {

            // The final-challenge fields are cleared before every choice, so a normal level starts
            // with FinalChallengeLevel at 0.
            G.TheGame.FinalChallengeLevel = 0;
            G.TheGame.FinalChallengeTime = 0f;
            switch (currentSelected) 
            {
                // Row 7 starts level 1 with FinalChallengeLevel set to 1, not a level numbered 8.
                case 7:
                    G.TheGame.FinalChallengeLevel = 1;
                    G.SoundManager.PlayNextBackground(Defines.MUSIC_VOL);
                    G.TheGame.StartGame(G.TheGame.FinalChallengeLevel);
                    break;

                case 8:
                    G.TheGame.GotoFrontEnd(FrontEndScreen.BACK_FADE_BLUE);
                    break;
                // Other rows start level row + 1 after switching to the next background track, so
                // row 0 starts level 1 and row 6 starts level 7.
                default:
                    G.SoundManager.PlayNextBackground(Defines.MUSIC_VOL);
                    G.TheGame.StartGame(currentSelected + 1);
                    break;

            }
        }

        /// <summary>
        /// Stores the index as given, with no range check. Moving down turns any value of 9 or more
        /// back to 0.
        /// </summary>
        public void SetSelectFromLevel(int prevLev)
        {
            currentSelected = prevLev;
        }

        /// <summary>
        /// Exit is never locked, and trial mode locks every row above 1. Otherwise a row needs
        /// earlier times: rows 1 to 3 need Times[0], row 4 at least two of Times[1] to Times[3],
        /// row 5 Times[4], row 6 Times[5], and row 7 Times[1], Times[2], Times[3] and Times[6]. Row
        /// 0 is never locked. Example: Times[1] = 40, Times[2] = -1 and Times[3] = 55 make c = 2,
        /// so row 4 is open.
        /// </summary>
        public bool IsIndexLocked(int idx)
        {
            if (idx == 8)
            {
                return false;
            }
            if (Guide.IsTrialMode)
            {
                if (idx > 1)
                {
                    return true;
                }

            }
            if (idx == 1 || idx == 2 || idx == 3)
            {
                if (G.BestTimes.Times[0] < 0)
                {
                    return true;
                }

            }
            else if (idx == 4)
            {
                int c = 0;

                if (G.BestTimes.Times[1] >= 0)
                {
                    c++;
                }
                if (G.BestTimes.Times[2] >= 0)
                {
                    c++;
                }
                if (G.BestTimes.Times[3] >= 0)
                {
                    c++;
                }
                if (c < 2)
                {
                    return true;
                }

            }
            else if (idx == 5)
            {
                if (G.BestTimes.Times[4] < 0)
                {
                    return true;
                }

            }
            else if (idx == 6)
            {
                if (G.BestTimes.Times[5] < 0)
                {
                   return true; 
                }
            }
            else if (idx == 7 )
            {
                if (G.BestTimes.Times[1] < 0 || G.BestTimes.Times[2] < 0 || G.BestTimes.Times[3] < 0 || G.BestTimes.Times[6] < 0)
                {
                    return true;
                }

            }

            return false;
        }

        private void UpdateUserInput(GameTime gameTime, Game game)
        {

            if (XInputHelper.GamePads[G.ControllerIdx].IsConnected())
            {
                if (XInputHelper.GamePads[G.ControllerIdx].APressed)
                {


                    // Locked rows stay selectable. In trial mode, A requests the buy voice and
                    // opens the purchase; otherwise it requests the more-levels voice. A voice is
                    // requested only while LowVolumeTime is negative.
                    if (IsIndexLocked(currentSelected))
                    {
                        if (Guide.IsTrialMode)
                        {
                            if (G.SoundManager.LowVolumeTime < 0)
                            {
                                G.SoundManager.RequestVoice(SoundManager.VOICE_BUY);
                            }
                            G.TheGame.Purchase(false);
                        }
                        else
                        {
                            if (G.SoundManager.LowVolumeTime < 0)
                            {
                                G.SoundManager.RequestVoice(SoundManager.VOICE_MORELEVELS);
                            }
                        }

                        
                    }
                    else
                    {

                        // An unlocked row starts the fade-out. Levels fade into the loading screen
                        // and Exit into the colour tint.
                        fadeOutLevel = 1.0f;
                        switch (currentSelected)
                        {

                            case 8:
                                backFadeType = BACK_FADE_COLOR;
                                break;
                            default:
                                backFadeType = BACK_FADE_LOADING;
                                break;
                        }

                    }
                }

                if (XInputHelper.GamePads[G.ControllerIdx].BPressed)
                {
                    // B returns to the front end at once, with no fade-out.
                    G.TheGame.GotoFrontEnd(FrontEndScreen.BACK_FADE_TITLE);
                }

                float move = XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftY;
                if (swapTimer <= 0)
                {
                    // Navigation wraps at both ends and does not skip locked rows.
                    if (move < -0.5f || XInputHelper.GamePads[G.ControllerIdx].DownPressed)
                    {
                        currentSelected++;
                        if (currentSelected >= NUM_SELECTIONS)
                        {
                            currentSelected = 0;
                        }
                        swapTimer = 0.25f;
                    }
                    else if (move > 0.5f || XInputHelper.GamePads[G.ControllerIdx].UpPressed)
                    {
                        currentSelected--;
                        if (currentSelected < 0)
                        {
                            currentSelected = NUM_SELECTIONS - 1;
                        }
                        swapTimer = 0.25f;
                    }
                }
                else
                {
                    // The timer counts down only while positive, so a held direction steps every
                    // 0.25 s.
                    float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    swapTimer -= dt;
                }
            }
        }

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
            // The image timer button sets fadeLevel back to 0, which ends logo mode and starts the
            // fade-in.
            imagePlayer = new ImagePlayer("FrontMenu/LogoImages", this, 0);
            fadeLevel = 10000;
        }

        public override void Init()
        {
            base.Init();

        }

        public override bool Update(GameTime gameTime, Game game)
        {
            // This runs before the logo and fade checks, so it fires on the first update.
            // HintsCompleted (0 here) selects the voice, then it is raised and saved so the voice
            // plays once, and the volume is reduced for 9.5 s. The X button in FrontEndScreen
            // resets the counter, so the hint plays again.
            if (G.BestTimes.HintsCompleted < 1)
            {
                G.SoundManager.RequestVoice(G.BestTimes.HintsCompleted);
                G.BestTimes.HintsCompleted++;
                G.BestTimes.Save();
                G.SoundManager.ReduceVolFor(9.5f);
            }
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

            // DoSelection runs once the fade-out has brought fadeOutLevel to 0 or below.
            if (fadeOutLevel <= 0.0f)
            {
                DoSelection();

                return false;
            }

            // Input is read only while no fade-out is running, that is with fadeOutLevel at 10 or
            // more.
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

            // Overlay alpha works as in the front end: fadeLevel 0.25 gives 191 and fadeOutLevel
            // 0.4 gives 153, and an active fade-out overrides the fade-in.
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

            if (fadeLevel > 100)
            {
                imagePlayer.Render(batch, gameTime);
                batch.End();
                return;
            }


            Rectangle r = new Rectangle(0, 0, 1280, 720);
            // The whole screen is filled with BACK_FADE_COL before the rows are drawn.
            batch.Draw(Images.BlankWhite, r, Defines.BACK_FADE_COL);



            

            int menuH = menuHeight;
            int textX = textStartX;
            int textY = textStartY;
            int gap = gapBetweenEntries;

            Vector2 textPos = new Vector2(textX, textY);
            Vector2 origin = new Vector2(0,0);

            // Each row picks a colour and a label. Row 0 falls to the else branch and keeps
            // "Countryside" with MENU_COL_2.
            for (int i = 0; i < NUM_SELECTIONS; i++)
                
            {
                string s = "";
                string levStr = "Countryside";
                Color sel;
               

                if (i == 1)
                {
                    sel = Defines.MENU_COL_3;
                    levStr = "Motorway City";
                }
                else if (i == 2)
                {
                    sel = Defines.MENU_COL_4;
                    levStr = "Egypt";
                }
                else if (i == 3)
                {
                    sel = Defines.MENU_COL_5;
                    levStr = "Haunted Spooky House";
                }
                else if (i == 4)
                {
                    sel = Defines.MENU_COL_6;
                    levStr = "The LaunchPad";
                }
                else if (i == 5)
                {
                    sel = Defines.MENU_COL_2;
                    levStr = "Space!";
                }
                else if (i == 6)
                {
                    sel = Defines.MENU_COL_3;
                    levStr = "Alien Ship";
                }
                else if (i == 7)
                {
                    sel = Defines.MENU_COL_4;
                    levStr = "Real Heros Only!";
                }
                else if (i == 8)
                {
                    sel = Defines.MENU_COL_5;
                }
                else
                {
                    
                    sel = Defines.MENU_COL_2;
                }

                // Exit is drawn further right, at X 550, and gets " <<< " when selected. Level
                // rows get their marker after the time instead.
                if (i == 8)
                {
                    textPos.X = 550;
                    s = "Exit";
                    if (currentSelected == i)
                    {
                        s += " <<< ";
                    }
                }
                else
                {
                    s += levStr;
                }
                batch.DrawString(Images.FontMenu, s, textPos, sel, 0, origin, 1.0f, SpriteEffects.None, 0.5f);
                // The selected row gets ">>>" 70 pixels to the left of its label.
                if (currentSelected == i)
                {
                    batch.DrawString(Images.FontMenu, ">>>", textPos - new Vector2(70, 0), sel, 0, origin, 1.0f, SpriteEffects.None, 0.5f);
                }


                // Times and Medals are indexed by the row index, so only rows below NUM_LEVELS
                // have a time and a medal.
                if (i < Defines.NUM_LEVELS)
                {
                    // The time column sits at X 780 for every level row, locked or not.
                    textPos.X = 780;
                    string txtStr = G.TimeToString(G.BestTimes.Times[i]);

                    if (currentSelected == i)
                    {
                        txtStr += " <<<";
                    }
                    batch.DrawString(Images.FontMenu, txtStr, textPos, sel, 0, origin, 1.0f, SpriteEffects.None, 0.5f);


                    // The icon sits 40 pixels left of the time. In trial mode rows above 1 show
                    // the buy lock, and other locked rows show the plain lock. Unlocked rows show
                    // a medal by value: 1 bronze, 2 silver, 3 or more gold, and none for 0 or
                    // less.
                    Vector2 medalPos = textPos - new Vector2(40, 0);
                    if (Guide.IsTrialMode && i > 1)
                    {
                        batch.Draw(Images.LockedBuy, medalPos, sel);
                    }
                    else if (IsIndexLocked(i))
                    {
                        batch.Draw(Images.Locked, medalPos, sel);
                    }
                    else
                    {
                        if (G.BestTimes.Medals[i] > 0)
                        {
                            if (G.BestTimes.Medals[i] == 1)
                            {
                                batch.Draw(Images.MedalBronze, medalPos, Color.White);
                            }
                            else if (G.BestTimes.Medals[i] == 2)
                            {
                                batch.Draw(Images.MedalSilver, medalPos, Color.White);
                            }
                            else
                            {
                                batch.Draw(Images.MedalGold, medalPos, Color.White);
                            }
                        }
                    }
                }


                // X is reset for the next label and Y moves down 60, so row 3 is drawn at Y 100 +
                // 3 * 60 = 280.
                textPos.X = textStartX;
                textPos.Y += menuH + gap;
                
            }

            // The overlay is drawn last so the fade covers the list. A chosen level fades into the
            // loading image.
            if (fadev > 0)
            {
                if (backFadeType == BACK_FADE_LOADING)
                {

                    batch.Draw(Images.LoadingScreen, r, new Color(255, 255, 255, (int)fadev));
                }
                else if (backFadeType == BACK_FADE_COLOR)
                {
                    batch.Draw(Images.BlankWhite, r, new Color(Defines.BACK_FADE_COL.R, Defines.BACK_FADE_COL.G, Defines.BACK_FADE_COL.B, (int)fadev));
                }else if (backFadeType == BACK_FADE_WHITE)
                {
                    batch.Draw(Images.BlankWhite, r, new Color(255,255,255, (int)fadev));
                }
            }

            batch.End();
        }
    }
}
