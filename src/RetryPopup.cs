/*
 * End-of-level and pause menu offering New Level or Continue, Retry, Buy and Exit. The finished
 * value passed to the constructor picks the heading and decides which rows exist. UpdateSelections
 * recomputes the rows and their indexes on every Update, so the Buy row appears or disappears with
 * the trial state. PassButtonPress turns an A press on a row into the matching game action after a
 * short input delay. Render lays out the heading, score text and rows by hand over a full-screen
 * picture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision;
using FarseerPhysics.Factories;
using FarseerPhysics.DebugViews;
using Microsoft.Xna.Framework.GamerServices;


namespace Cars
{
    public class RetryPopup : SelectionPopup
    {
        ImagePlayer imagePlayer;
        int topheight;
        Texture2D topPic;
        string scoreString;
        float pressTimer;

        int newIdx;
        int retryIdx;
        int buyIdx;
        int exitIdx;
        int currentLevel;
        /// <summary>
        /// Below -1 there is no New Level row; -1 means paused and row 0 reads Continue; 0 shows
        /// Level Complete!; 1 to 3 show the bronze, silver and gold medal headings.
        /// </summary>
        int finished;

        public int CurrentLevel
        {
            get { return currentLevel; }
            set { currentLevel = value; }
        }

        public RetryPopup(Texture2D top, string sc, int imPlay, int fin)
        {
            topheight = 230;

            topPic = top;
            scoreString = sc;
            finished = fin;

            // The heading that Render draws comes from a local string chosen by finished, not from
            // this field.
            title = "";
            UpdateSelections();
            SetCentreAndMargin(350, 210);

            // Input is ignored for the first 0.2 seconds, about 12 frames at 60 frames a second.
            pressTimer = 0.2f;
        }

        void UpdateSelections()
        {
            // Indexes of rows that do not exist are set to -1, which Render uses to skip those
            // rows.
            if (finished < -1)
            {
                newIdx = -1;
                if (Guide.IsTrialMode && PlayerIndexExtensions.ShowBuy())
                {
                    SetNumberOfLines(3);
                    numSelections = 3;
                    lines[0] = "Retry";
                    lines[1] = "Buy";
                    lines[2] = "Exit";
                    retryIdx = 0;
                    buyIdx = 1;
                    exitIdx = 2;
                }
                else
                {
                    SetNumberOfLines(2);
                    numSelections = 2;
                    lines[0] = "Retry";
                    lines[1] = "Exit";
                    retryIdx = 0;
                    buyIdx = -1;
                    exitIdx = 1;
                }
            }
            else if (Guide.IsTrialMode && PlayerIndexExtensions.ShowBuy())
            {
                SetNumberOfLines(4);
                numSelections = 4;
                lines[0] = "New Level";
                lines[1] = "Retry";
                lines[2] = "Buy";
                lines[3] = "Exit";
                newIdx = 0;
                retryIdx = 1;
                buyIdx = 2;
                exitIdx = 3;
            }
            else
            {
                SetNumberOfLines(3);
                numSelections = 3;
                lines[0] = "New Level";
                lines[1] = "Retry";
                lines[2] = "Exit";
                newIdx = 0;
                retryIdx = 1;
                buyIdx = -1;
                exitIdx = 2;

            }
            // Only the label changes. newIdx still points at row 0, and PassButtonPress sends it
            // to Continue because finished is negative.
            if (finished == -1)
                lines[0] = "Continue";
        }

        public override bool PassButtonPress(int button, GameTime gameTime)
        {
            // While the delay runs, the press is swallowed entirely, including navigation.
            if (pressTimer > 0.0f)
                return false;

            // With a child popup open, presses go straight to the base class and skip this menu's
            // actions.
            if (nextPopup != null)
                return base.PassButtonPress(button, gameTime);

            if (numSelections > 0)
            {
                // A confirms the selection; any other button goes to the base class for
                // navigation.
                if (button == Button.ButtonType_A)
                {
                    // Checks run in the order Retry, New Level, Exit, Buy, and each action returns
                    // false once it has started.
                    if (currentSelected == retryIdx)
                    {
                        G.MainScreen.Retry();
                        return false;
                    }
                    if (currentSelected == newIdx)
                    {
                        // A negative finished value here means the pause menu, which resumes play;
                        // otherwise the level select opens on the current level.
                        if (finished < 0)
                        {
                            G.MainScreen.Continue();
                        }
                        else
                        {
                            G.TheGame.GotoLevelSelect(true, currentLevel);
                        }
                        return false;
                    }
                    if (currentSelected == exitIdx)
                    {
                        G.TheGame.GotoFrontEnd(FrontEndScreen.BACK_FADE_BLUE);
                        return false;
                    }
                    if (currentSelected == buyIdx)
                    {
                        G.TheGame.Purchase(false);
                        return false;
                    }
                }
            }

            return base.PassButtonPress(button, gameTime);
        }

        public override void Update(GameTime gameTime)
        {
            // Rows are rebuilt every frame so that changes in trial or purchase state show at
            // once.
            UpdateSelections();

            if (imagePlayer != null)
                imagePlayer.Update(gameTime);
            
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (pressTimer > 0.0f)
                pressTimer -= elapsed;

            base.Update(gameTime);
        }
        public override void Render(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The top picture is stretched over the whole 1280 by 720 area first, so everything
            // else is drawn over it.
            Rectangle destRect = new Rectangle(0, 0, 1280, 720);
            spriteBatch.Draw(topPic, destRect, new Color(255, 255, 255, 255));

            Vector2 orig = new Vector2(0.0f, 0.0f);
            int YGap = 60;

            int startx = 500;
            int starty = 200;
            Vector2 pos = new Vector2(startx, starty);

            Color textColour = Color.Yellow;

            // A finished value of 0, or one below -1, keeps the Level Complete! heading.
            string title = "Level Complete!";
            if (finished == -1)
                title = "    Paused";
            else if (finished == 1)
            {
                title = "Bronze Medal!";
                textColour = new Color(180, 105, 0);
            }
            else if (finished == 2)
            {
                title = "Silver Medal!";
                textColour = Color.Silver;
            }
            else if (finished == 3)
            {
                title = "Gold Medal!";
                textColour = Color.Gold;
            }

            spriteBatch.DrawString(Images.FontMenu, title, pos - new Vector2(40.0f, 0.0f), textColour, 0.0f, orig, 1.0f, SpriteEffects.None, 0.5f);


            // With four rows every step is tightened: heading to score and score to rows become 60
            // instead of 70, and the row gap becomes 55 instead of 60. For example, three rows sit
            // at y 340, 400 and 460, and four rows at 320, 375, 430 and 485.
            pos.Y += 70.0f;
            if (numSelections > 3)
                pos.Y -= 10.0f;

            textColour = Color.Cyan;
            spriteBatch.DrawString(Images.FontMenu, scoreString, pos - new Vector2(70.0f, 0.0f), textColour, 0.0f, orig, 1.0f, SpriteEffects.None, 0.5f);


            pos.Y += 70.0f;
            if (numSelections > 3)
                pos.Y -= 10.0f;

            if (newIdx >= 0)
            {
                textColour = Color.Green;
                // Only this row reads its text from lines, so it shows either New Level or
                // Continue.
                string tmp = lines[0];
                // The selected row gets >>> 60 pixels to its left and <<< after its text.
                if (currentSelected == newIdx)
                {
                    tmp += " <<<";
                    spriteBatch.DrawString(Images.FontMenu, ">>>", pos - new Vector2(60, 0), textColour, 0.0f, orig, 1.0f, SpriteEffects.None, 0.5f);
                }
                spriteBatch.DrawString(Images.FontMenu, tmp, pos, textColour, 0.0f, orig, 1.0f, SpriteEffects.None, 0.5f);

                pos.Y += YGap;
                if (numSelections > 3)
                    pos.Y -= 5.0f;
            }

            if (retryIdx >= 0)
            {
                textColour = Color.Magenta;

                string tmp = "Retry";
                // Retry, Buy and Exit sit 30 pixels to the right of the first row.
                Vector2 extraPos = pos + new Vector2(30.0f, 0.0f);
                if (currentSelected == retryIdx)
                {
                    tmp += " <<<";
                    spriteBatch.DrawString(Images.FontMenu, ">>>", extraPos - new Vector2(60, 0), textColour, 0.0f, orig, 1.0f, SpriteEffects.None, 0.5f);
                }
                spriteBatch.DrawString(Images.FontMenu, tmp, extraPos, textColour, 0.0f, orig, 1.0f, SpriteEffects.None, 0.5f);

                pos.Y += YGap;
                if (numSelections > 3)
                    pos.Y -= 5.0f;

            }

            if (buyIdx >= 0)
            {
                textColour = Color.Blue;

                string tmp = "Buy";
                Vector2 extraPos = pos + new Vector2(30.0f, 0.0f);
                if (currentSelected == buyIdx)
                {
                    tmp += " <<<";
                    spriteBatch.DrawString(Images.FontMenu, ">>>", extraPos - new Vector2(60, 0), textColour, 0.0f, orig, 1.0f, SpriteEffects.None, 0.5f);
                }
                spriteBatch.DrawString(Images.FontMenu, tmp, extraPos, textColour, 0.0f, orig, 1.0f, SpriteEffects.None, 0.5f);

                pos.Y += YGap;
                if (numSelections > 3)
                    pos.Y -= 5.0f;
            }


            // Exit has no index check because every layout includes it.
            textColour = Color.Red;

            string tmp2 = "Exit";
            Vector2 extraPos3 = pos + new Vector2(30.0f, 0.0f);
            if (currentSelected == exitIdx)
            {
                tmp2 += " <<<";
                spriteBatch.DrawString(Images.FontMenu, ">>>", extraPos3 - new Vector2(60, 0), textColour, 0.0f, orig, 1.0f, SpriteEffects.None, 0.5f);
            }
            spriteBatch.DrawString(Images.FontMenu, tmp2, extraPos3, textColour, 0.0f, orig, 1.0f, SpriteEffects.None, 0.5f);
            
            RenderButtons(spriteBatch, gameTime);

            // A child popup is drawn after this menu's own content.
            if (nextPopup != null)
                nextPopup.Render(spriteBatch, gameTime);


            if (imagePlayer != null)
                imagePlayer.Render(spriteBatch, gameTime);
        }


    }
}
