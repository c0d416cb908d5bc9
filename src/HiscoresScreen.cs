/*
 * Shows a paged hiscore table that fades in, lets the player page through it and cycle between
 * local, online-around-player and online-top views, then fades out back to the front end. Update
 * runs the fade-out countdown or handles input. Input calls NewPage to step one page, or
 * UpdateScores to jump to a view's starting page. Both write "rank: gamertag" lines into text and
 * the matching scores into scoreText. DrawScores renders those two popups as columns, and Draw
 * picks a background from the mode, the trial state and the player's online privileges.
 * LoadContent must run before any input, because it creates the popups.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Cars
{
    public class HiscoresScreen : Screen
    {
        public const int PAGE_SIZE = 8;

        TextPopup text;
        TextPopup scoreText;
        TextPopup scoreLevelsText;
        public float fadeLevel;
        /// <summary>
        /// Also serves as a state flag. The constructor's 1000 means idle. Pressing B sets it to 1,
        /// and Update then counts it down to zero and leaves the screen.
        /// </summary>
        public float fadeOutLevel;
        public float backgroundfadeLevel;
        protected bool bLocal;
        protected bool bAroundUser;
        protected bool bShowWarning;
        protected int currentPage = 0;
        /// <summary>
        /// Seconds left before another page change is allowed; it is set to 0.25 after each change.
        /// </summary>
        protected float swapTimer = 0;

        public HiscoresScreen(Game game): base(game)
        {
            fadeLevel = 0.0f;
            fadeOutLevel = 1000.0f;
            backgroundfadeLevel = 0.0f;
            bAroundUser = true;
            bLocal = true;
            bShowWarning = false;
        }
        public void LoadContent()
        {
            text = new TextPopup();
            text.SetNumberOfLines(20);
            scoreText = new TextPopup();
            scoreText.SetNumberOfLines(20);
            text.SetWidth(1000);
            text.SetHeight(600);
            scoreText.SetWidth(1000);
            scoreText.SetHeight(600);

            // Always defaulting to local scores
            bLocal = true;
        }
        private void UpdateUserInput(GameTime gameTime, Game game)
        {
            float gamepadmove = XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftY;
            // Stick down past -0.5 or Down moves forward a page, and stick up past 0.5 or Up moves
            // back. The swapTimer stops a held input from flipping pages every frame.
            if (swapTimer <= 0)
            {
                if ((gamepadmove < -0.5f) || XInputHelper.GamePads[G.ControllerIdx].DownPressed)
                {
                    // If the new page is empty, NewPage steps currentPage back, so paging past the
                    // last page leaves the display unchanged.
                    currentPage++;
                    NewPage();
                    swapTimer = 0.25f;
                }
                if ((gamepadmove > 0.5f) || (XInputHelper.GamePads[G.ControllerIdx].UpPressed && (currentPage > 0)))
                {
                    currentPage--;
                    NewPage();
                    swapTimer = 0.25f;
                }
            }

            if (XInputHelper.GamePads[G.ControllerIdx].BPressed)
            {
                fadeOutLevel = 1.0f;

                backgroundfadeLevel = 1.0f;
            }

            if (XInputHelper.GamePads[G.ControllerIdx].APressed)
            {
                // A cycles the view: local, then online around the player, then online top, then
                // local again.
                if (bLocal)
                {
                    bLocal = false;
                    bAroundUser = true;
                }
                else
                {
                    if (bAroundUser)
                    {
                        bAroundUser = false;
                    }
                    else
                    {
                        bLocal = true;
                    }
                }
                bool scoreentryok = true;
                if (!bLocal)
                {
                    // In trial mode no online scores are fetched. The view is forced to top, and
                    // the first ten lines of both popups are blanked. Draw then shows the purchase
                    // image.
                    if (Guide.IsTrialMode)
                    {
                        bAroundUser = false;
                        scoreentryok = false;
                        for(int i = 0;i < 10;i++) {
                            text.AddText("", i);
                            scoreText.AddText("", i);
                        }
                    }
                }
                if (scoreentryok)
                {
                    UpdateScores();
                }
            }
        }
        public override void Init()
        {
            base.Init();
        }
        /// <summary>
        /// Fills one PAGE_SIZE page for currentPage. It uses the player's filtered list when local
        /// and signed in, and the full list otherwise. If G.Scores is null, the page stays empty.
        /// </summary>
        public void NewPage()
        {
            TopScoreEntry[] tempList = new TopScoreEntry[PAGE_SIZE];
            SignedInGamer player = Gamer.SignedInGamers[G.ControllerIdx];
            if (G.Scores != null)
            {
                if (bLocal && player != null)
                {
                    G.Scores.fillPageFromFilteredList(0, currentPage, tempList, player);
                }
                else
                {
                    G.Scores.fillPageFromFullList(0, currentPage, tempList);
                }
            }
            // An empty first slot means an empty page. currentPage steps back by one, not below 0,
            // and the lines already shown are kept.
            if (tempList[0] == null)
            {
                currentPage--;
                if (currentPage < 0)
                {
                    currentPage = 0;
                }
            }
            else
            {
                for (int i = 0; i < HiscoresScreen.PAGE_SIZE; i++)
                {
                    // Slots past the end of a partly filled page are blanked, so lines from the
                    // previous page do not linger.
                    if (tempList[i] != null)
                    {
                        string str = tempList[i].RankAtLastPageFill.ToString() + ": " + tempList[i].Gamertag;
                        text.AddText(str, i);

                        str = G.ScoreToString(tempList[i].Score);
                        scoreText.AddText(str, i);
                    }
                    else
                    {
                        text.AddText("", i);
                        scoreText.AddText("", i);
                    }
                }
            }
        }
        /// <summary>
        /// Jumps to the page that holds the player in the current view and redraws it. Local view:
        /// the filtered-list page containing the player. If that lookup throws, or nobody is signed
        /// in, it shows page 0 of the full list. Online view: if around-user is set and the player
        /// has an entry, it shows the full-list page containing their gamertag, and a result of 0
        /// switches to top view because that is the top page. Otherwise it shows the top page.
        /// </summary>
        public void UpdateScores()
        {
            if (G.Scores == null)
            {
                return;
            }
            // The warning is cleared on every refresh and set again only by the online branch.
            bShowWarning = false;
            SignedInGamer player = Gamer.SignedInGamers[G.ControllerIdx];
            TopScoreEntry[] tempList = new TopScoreEntry[PAGE_SIZE];
            if (bLocal)
            {
                if (player != null)
                {
                    try
                    {
                        currentPage = G.Scores.fillPageThatContainsGamertagFromFilteredList(0, tempList, player);
                    }
                    catch
                    {
                        G.Scores.fillPageFromFullList(0, 0, tempList);
                        currentPage = 0;
                    }
                }
                else
                {
                    G.Scores.fillPageFromFullList(0, 0, tempList);
                    currentPage = 0;
                }
            }
            else
            {
                if (bAroundUser && player != null &&
                    G.Scores.containsEntryForGamertag(0, player.Gamertag))
                {
                    int page = G.Scores.fillPageThatContainsGamertagFromFullList(0, tempList, player.Gamertag);
                    if (page == 0)
                    {
                        bAroundUser = false;
                    }
                    currentPage = page;
                }
                else
                {
                    G.Scores.fillPageFromFullList(0, 0, tempList);
                    currentPage = 0;
                    bAroundUser = false;
                }

                // With fewer than 5 entries in the full list, the online view overlays a warning
                // image.
                if (G.Scores.getFullListSize(0) < 5)
                {
                    bShowWarning = true;
                }
            }
            for (int i = 0; i < HiscoresScreen.PAGE_SIZE; i++)
            {
                if (tempList[i] != null)
                {
                    string str = tempList[i].RankAtLastPageFill.ToString() + ": " + tempList[i].Gamertag;
                    text.AddText(str, i);

                    str = G.ScoreToString(tempList[i].Score);
                    scoreText.AddText(str, i);
                }
                else
                {
                    text.AddText("", i);
                    scoreText.AddText("", i);
                }
            }
        }
        /// <summary>
        /// Always returns false. fadeLevel rises with elapsed seconds for the fade-in, and
        /// swapTimer counts down. Input is read only while fadeOutLevel is 10 or more, the idle
        /// state. Once B sets it to 1, it falls by elapsed time. At 0 or below, the front end is
        /// shown with the blue fade and bFromStart cleared.
        /// </summary>
        public override bool Update(GameTime gameTime, Game game)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (fadeLevel < 1.0f)
            {
                fadeLevel += elapsed;
            }
            if (swapTimer >= 0)
            {
                swapTimer -= elapsed;
            }
            if (fadeOutLevel <= 0.0f)
            {
                G.TheGame.GotoFrontEnd(FrontEndScreen.BACK_FADE_BLUE);
                G.FrontScreen.bFromStart = false;
                return false;
            }
            else if ((fadeOutLevel < 10.0f) && (fadeOutLevel > 0.0f))
            {
                fadeOutLevel -= elapsed;
            }
            else
            {
                // XInputHelper is refreshed here, just before UpdateUserInput reads its pressed
                // flags, so the pads are polled only while the screen is idle.
                XInputHelper.Update(game);
                UpdateUserInput(gameTime, game);
            }
            return false;
        }
        /// <summary>
        /// Draws each non-null line of text at x=100 and its score at x=590 on the same row. Rows
        /// start at y=150 and step by the font's line spacing plus 9. Null lines are skipped
        /// without moving down. cols repeats black and dark grey three times, and c runs from 0 to
        /// 5 and wraps, so the drawn rows alternate between the two colours.
        /// </summary>
        public void DrawScores(SpriteBatch batch)
        {
            Vector2 origin = new Vector2(0, 0);
            int i;
            int yPos = 150;
            Color[] cols = new Color[6];
            cols[0] = Color.Black;
            cols[1] = new Color(40, 40, 40, 255);
            cols[2] = Color.Black;
            cols[3] = new Color(40, 40, 40, 255);
            cols[4] = Color.Black;
            cols[5] = new Color(40, 40, 40, 255);

            int c = 0;
            for (i = 0; i < text.NumLines; i++)
            {
                if (text.Lines[i] != null)
                {
                    string str = text.Lines[i];
                    Vector2 pos = new Vector2(100, yPos);
                    batch.DrawString(Images.FontMenu, str, pos, cols[c], 0,
                        origin, 1.0f, SpriteEffects.None, 0.5f);

                    pos = new Vector2(590, yPos);

                    if (scoreText.Lines[i] != null)
                    {
                        batch.DrawString(Images.FontMenu, scoreText.Lines[i], pos, cols[c], 0,
                            origin, 1.0f, SpriteEffects.None, 0.5f);
                    }

                    yPos += Images.FontMenu.LineSpacing + 9;

                    c++;
                    if (c > 5)
                    {
                        c = 0;
                    }
                }
            }
        }
        public override void Draw(GameTime gameTime)
        {
            // alpha is first the visible amount and is then inverted into the overlay's opacity.
            // At fadeLevel 0.25 it is 63, which becomes 192, so the overlay is mostly opaque and
            // clears as fadeLevel reaches 1. During fade-out, fadeOutLevel replaces it: at 0.5 it
            // gives 127, so the overlay is 128. While idle at 1000, the fade-out branch is
            // skipped.
            byte alpha = 255;

            if (fadeLevel < 1.0f)
            {
                alpha = (byte)((fadeLevel / 1.0f) * 255);
            }
            if (fadeOutLevel < 10.0f)
            {
                alpha = (byte)(MathHelper.Clamp(fadeOutLevel / 1.0f, 0, 1) * 255);
            }
            alpha = (byte)(255 - alpha);

            G.Device.Clear(Color.White);
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // The online table is drawn only for a signed-in player whose privileges allow online
            // sessions. Otherwise a separate image is shown instead of scores.
            bool bCanContactLive = false;
            SignedInGamer player = Gamer.SignedInGamers[G.ControllerIdx];
            if (player != null)
            {
                if (player.Privileges.AllowOnlineSessions)
                {
                    bCanContactLive = true;
                }
            }
            Rectangle rect = new Rectangle(0, 0, 1280, 720);
            if (bLocal)
            {
                // The local table is drawn whatever the sign-in or trial state.
                batch.Draw(Images.HiscoresLocalScreen, rect, new Color(255, 255, 255, 255));
                DrawScores(batch);
            }
            else
            {
                if (Guide.IsTrialMode)
                {
                    batch.Draw(Images.NoHiscoresBuy, rect, new Color(255, 255, 255, 255));
                }
                else
                {
                    if (bCanContactLive)
                    {
                        if (bAroundUser)
                        {
                            batch.Draw(Images.HiscoresOnlineScreen, rect, new Color(255, 255, 255, 255));
                        }
                        else
                        {
                            batch.Draw(Images.HiscoresTopOnlineScreen, rect, new Color(255, 255, 255, 255));
                        }

                        if (bShowWarning)
                        {
                            batch.Draw(Images.HiscoresWarning, rect, new Color(255, 255, 255, 255));
                        }
                        DrawScores(batch);
                    }
                    else
                    {
                        batch.Draw(Images.NoHiscoresGold, rect, new Color(255, 255, 255, 255));
                    }
                }
            }
            if (alpha > 0)
            {
                batch.Draw(Images.BlankWhite, rect, new Color(
                    Defines.BACK_FADE_COL.R,
                    Defines.BACK_FADE_COL.G,
                    Defines.BACK_FADE_COL.B,
                    (int)alpha));
            }

            batch.End();
        }
    }
}
