/*
 * Drives the front-end menus, the press-start logo, level select, high scores and popups through
 * the shared GameFixture, and also checks unlock rules, collision save and load, and the voice
 * queue. Each test runs its body inside fx.Do and asserts on screen changes and on fields read or
 * written by name through GameFixture.Field and SetField. All of them share the static state in G,
 * so several put back what they change (trial mode, scores, best times, exit flags) before
 * returning. AtMenu puts the front screen at its first option, so the menu tests count key presses
 * from a known cursor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cars;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

/// <summary>
/// Tests in the "Game" collection do not run in parallel with each other, which matters because
/// they all change the static state held in G.
/// </summary>
[Collection("Game")]
public class MenuTests
{
    readonly GameFixture fx;

    public MenuTests(GameFixture fx)
    {
        this.fx = fx;
    }

    /// <summary>
    /// Returns to the front end and forces the cursor to option 0 before letting the screen settle,
    /// so each menu test starts from the top entry whatever an earlier test left selected.
    /// </summary>
    void AtMenu()
    {
        G.TheGame.GotoFrontEnd(FrontEndScreen.BACK_FADE_BLUE);
        GameFixture.SetField(G.FrontScreen, "currentSelected", 0);
        fx.Step(0.5f, 3);
    }

    /// <summary>
    /// Reads a screen's cursor field by name, so it works for any Screen that has a currentSelected
    /// field.
    /// </summary>
    static int Selected(Screen screen)
    {
        return GameFixture.Field<int>(screen, "currentSelected");
    }

    /// <summary>
    /// Runs the selector's begin and end calls back to back with no callback, which gives player
    /// one's device synchronously for saving or loading.
    /// </summary>
    static StorageDevice Device()
    {
        return StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(PlayerIndex.One, null, null));
    }

    [Fact]
    public void StartPlaysLogoThenStartChoosesDeviceAndLoadsBestTimes()
    {
        fx.Do(() =>
        {
            // Saves a best time while a device is selected, then drops both the device and the
            // in-memory times, so a 42.5 seen later can only come from loading during the start
            // sequence.
            G.StorageDevice = Device();
            G.BestTimes.Times[0] = 42.5f;
            G.BestTimes.Save();
            G.StorageDevice = null;
            G.BestTimes = new BestTimeInfo();

            G.PressScreen.fadeOutLevel = 1000;
            G.PressScreen.RunLogo(false);
            fx.Show(G.PressScreen);
            // The fade level is above 100 after one second and back within 0 to 2 by four seconds,
            // before Enter is pressed.
            fx.Step(0.5f, 2);
            Assert.True(G.PressScreen.fadeLevel > 100);
            fx.Step(0.5f, 6);
            Assert.InRange(G.PressScreen.fadeLevel, 0f, 2f);

            // After Enter the front screen is current, a device has been chosen and the saved 42.5
            // is back in BestTimes.
            fx.Press(Keys.Enter);
            fx.Step(0.5f, 3);
            Assert.Same(G.FrontScreen, fx.Game.CurrentScreen);
            Assert.NotNull(G.StorageDevice);
            Assert.Equal(42.5f, G.BestTimes.Times[0]);
        });
    }

    [Fact]
    public void TitleMenuSkipsHiddenBuyWrapsAndExits()
    {
        fx.Do(() =>
        {
            AtMenu();
            // Option 2 is hidden here, so Up from option 0 wraps to 3, and three Downs from 3 go
            // to 0, then 1, then skip 2 and land on 3 again.
            Assert.False(G.FrontScreen.ShouldUseOpt(2));
            fx.Press(Keys.Up);
            Assert.Equal(3, Selected(G.FrontScreen));
            fx.Press(Keys.Down);
            fx.Press(Keys.Down);
            fx.Press(Keys.Down);
            Assert.Equal(3, Selected(G.FrontScreen));

            // Selecting option 3 sets G.RequestExit, and one more step passes it on to the game's
            // _shouldExit. Both flags are cleared afterwards so the shared game keeps running for
            // the tests that follow.
            fx.Press(Keys.Space);
            fx.Step(0.2f, 3);
            Assert.True(G.RequestExit);
            fx.Step(0.1f);
            Assert.True(GameFixture.Field<bool>(fx.Game, "_shouldExit"));
            G.RequestExit = false;
            GameFixture.SetField(fx.Game, "_shouldExit", false);
        });
    }

    [Fact]
    public void TitleMenuXResetsHintsAndBReplaysLogo()
    {
        fx.Do(() =>
        {
            AtMenu();
            G.BestTimes.HintsCompleted = 3;
            // X clears HintsCompleted with no step in between. Escape then raises the fade above
            // 100, it drops below 100 within four seconds, and the front screen stays current
            // throughout.
            fx.Press(Keys.X);
            Assert.Equal(0, G.BestTimes.HintsCompleted);

            fx.Press(Keys.Escape);
            Assert.True(G.FrontScreen.fadeLevel > 100);
            fx.Step(0.5f, 8);
            Assert.True(G.FrontScreen.fadeLevel < 100);
            Assert.Same(G.FrontScreen, fx.Game.CurrentScreen);
        });
    }

    [Fact]
    public void LevelSelectKeepsLockedRowsAndStartsAnOpenOne()
    {
        fx.Do(() =>
        {
            AtMenu();
            // Space on option 0 opens level select.
            fx.Press(Keys.Space);
            fx.Step(0.2f, 3);
            Assert.Same(G.LevelScreen, fx.Game.CurrentScreen);

            // With the cursor set to row 1, Down and Space leave level select current while trial
            // mode is on. Two Ups and Space then start a level whose ThisLevel is 1.
            GameFixture.SetField(G.LevelScreen, "currentSelected", 1);
            fx.Press(Keys.Down);
            fx.Press(Keys.Space);
            fx.Step(0.2f, 3);
            Assert.Same(G.LevelScreen, fx.Game.CurrentScreen);
            Assert.True(Guide.IsTrialMode);

            fx.Press(Keys.Up);
            fx.Press(Keys.Up);
            fx.Press(Keys.Space);
            fx.Step(0.2f, 3);
            Assert.Same(G.MainScreen, fx.Game.CurrentScreen);
            Assert.Equal(1, G.MainScreen.ThisLevel);

            // Returns to level select directly; once it has settled, Escape switches to the front
            // screen with no step in between.
            G.TheGame.GotoLevelSelect(true, 0);
            fx.Step(0.5f, 2);
            fx.Press(Keys.Escape);
            Assert.Same(G.FrontScreen, fx.Game.CurrentScreen);
        });
    }

    [Fact]
    public void HighscoresShowLocalTableCycleViewsAndGoBack()
    {
        fx.Do(() =>
        {
            // Fresh times and one score table, then a single level-0 result of 16.8667 s, which
            // the score text shows rounded as "1 levels  0:16.87".
            G.BestTimes = new BestTimeInfo();
            G.Scores = new TopScoreTable(1, G.MAX_SCORES_PER_LIST);
            G.TheGame.SetLevelResult(0, 16.8667f, 2);
            AtMenu();
            fx.Press(Keys.Down);
            fx.Press(Keys.Space);
            fx.Step(0.2f, 3);
            Assert.Same(G.HiscoresScreen, fx.Game.CurrentScreen);

            TextPopup text = GameFixture.Field<TextPopup>(G.HiscoresScreen, "text");
            string tag = Gamer.SignedInGamers[PlayerIndex.One].Gamertag;
            // The first line is rank 1 with the signed-in gamer's tag. One Space switches to a
            // view whose first line is empty, and a second Space brings the local table back.
            Assert.Equal("1: " + tag, text.Lines[0].Trim());
            Assert.Equal("1 levels  0:16.87", GameFixture.Field<TextPopup>(G.HiscoresScreen, "scoreText").Lines[0].Trim());
            fx.Press(Keys.Space);
            Assert.Equal("", text.Lines[0].Trim());
            fx.Press(Keys.Space);
            Assert.Equal("1: " + tag, text.Lines[0].Trim());

            fx.Press(Keys.Escape);
            fx.Step(0.5f, 3);
            Assert.Same(G.FrontScreen, fx.Game.CurrentScreen);
        });
    }

    [Fact]
    public void HighscoresBackToLocalShowTheGamersPage()
    {
        fx.Do(() =>
        {
            // The shared table is kept here and put back in finally.
            TopScoreTable scores = G.Scores;
            G.Scores = new TopScoreTable(1, 50);
            // Twenty entries plus the gamer's score of 1 give a table of 21. Trial mode is
            // switched off and set back to true in finally, the state the other tests expect.
            for (int i = 0; i < 20; i++)
                G.Scores.addEntry(0, "p" + i, 1000 + i);
            string tag = Gamer.SignedInGamers[PlayerIndex.One].Gamertag;
            G.Scores.addEntry(0, tag, 1);
            Guide.IsTrialMode = false;
            try
            {
                AtMenu();
                fx.Press(Keys.Down);
                fx.Press(Keys.Space);
                fx.Step(0.2f, 3);
                fx.Press(Keys.Space);
                // After the first Space the page index is 2, and Down presses in that view leave
                // it at 2. The next Space goes back to the local table, resets the page to 0 and
                // shows the gamer's tag first.
                Assert.Equal(2, GameFixture.Field<int>(G.HiscoresScreen, "currentPage"));
                fx.Press(Keys.Space);
                fx.Press(Keys.Down);
                fx.Press(Keys.Down);
                Assert.Equal(2, GameFixture.Field<int>(G.HiscoresScreen, "currentPage"));
                fx.Press(Keys.Space);
                Assert.Equal("1: " + tag, GameFixture.Field<TextPopup>(G.HiscoresScreen, "text").Lines[0].Trim());
                Assert.Equal(0, GameFixture.Field<int>(G.HiscoresScreen, "currentPage"));
            }
            finally
            {
                Guide.IsTrialMode = true;
                G.Scores = scores;
            }
        });
    }

    [Fact]
    public void PopupsPassOnWhatALaterPopupHandlesAndShowEachMarkersIcon()
    {
        fx.Do(() =>
        {
            Popup first = new Popup();
            Popup next = new Popup();
            first.NextPopup = next;
            // Only the later popup owns an X button. PassButtonPress through the first popup
            // returns false for X and true for B.
            Button x = new Button(next);
            x.Type = Button.ButtonType_X;
            next.AddButton(x);
            Assert.False(first.PassButtonPress(Button.ButtonType_X, new GameTime()));
            Assert.True(first.PassButtonPress(Button.ButtonType_B, new GameTime()));

            // The (A) and (B) markers in the text become the first two ButtonList entries, in
            // order, with the A and B images. The temp file is deleted only after AddTextFrom
            // returns.
            TextPopup text = new TextPopup();
            text.Rectangle = new Rectangle(0, 0, 1000, 600);
            text.SetNumberOfLines(4);
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "Press (A) to jump and (B) to go back.");
            text.AddTextFrom(file, 0, 0, true);
            File.Delete(file);
            Assert.Same(Images.ButtonA, text.ButtonList.Image);
            Assert.Same(Images.ButtonB, text.ButtonList.Next.Image);
        });
    }

    [Fact]
    public void UnlockRulesInAndOutOfTrial()
    {
        fx.Do(() =>
        {
            // IsIndexLocked's results follow the live Times array, so it is changed in place and a
            // clone is copied back in finally.
            float[] t = G.BestTimes.Times;
            float[] saved = (float[])t.Clone();
            LevelSelectScreen ls = G.LevelScreen;
            try
            {
                // With every time at -1, row 0 is open and row 1 is locked. Setting time 0 opens
                // row 1, but row 2 stays locked in trial mode.
                Array.Fill(t, -1f);
                Assert.False(ls.IsIndexLocked(0));
                Assert.True(ls.IsIndexLocked(1));
                t[0] = 50;
                Assert.False(ls.IsIndexLocked(1));
                Assert.True(ls.IsIndexLocked(2));

                // Out of trial, row 3 is open with only time 0 set. Row 4 opens once time 3 is set
                // and row 5 once time 4 is. Row 7 stays locked with times 0 to 4 set until time 6
                // is, and row 8 is then open.
                Guide.IsTrialMode = false;
                Assert.False(ls.IsIndexLocked(3));
                t[1] = 50;
                Assert.True(ls.IsIndexLocked(4));
                t[3] = 50;
                Assert.False(ls.IsIndexLocked(4));
                Assert.True(ls.IsIndexLocked(5));
                t[4] = 50;
                Assert.False(ls.IsIndexLocked(5));
                t[2] = 50;
                Assert.True(ls.IsIndexLocked(7));
                t[6] = 50;
                Assert.False(ls.IsIndexLocked(7));
                Assert.False(ls.IsIndexLocked(8));
            }
            finally
            {
                Guide.IsTrialMode = true;
                Array.Copy(saved, t, t.Length);
            }
        });
    }

    [Fact]
    public void CollisionInfoWrittenToTheContainerReadsBack()
    {
        fx.Do(() =>
        {
            // Edits one vertex of the loaded collision data and saves it under index 1. Level b
            // then loads the same level fresh and reads the file over it, so matching vertices
            // show the edit came from the container.
            G.StorageDevice = Device();
            Level a = new Level();
            a.LoadLevel("Level/Level01/", 1);
            List<Vertices>[] written = GameFixture.Field<List<Vertices>[]>(a, "collisionList");
            written[0][0][0] = new Vector2(1.25f, -2.5f);
            a.SaveCollisionInfo(1);

            Level b = new Level();
            b.LoadLevel("Level/Level01/", 1);
            StorageContainer c = G.OpenContainer(G.StorageDevice, Defines.CONTAINER_NAME);
            // LoadCollisionInfo takes an open reader, and the using block disposes it before the
            // comparison.
            using (StreamReader r = new StreamReader(c.OpenFile("CollisionInfo_1.dat", FileMode.Open, FileAccess.Read)))
            {
                b.LoadCollisionInfo(r);
            }
            List<Vertices>[] read = GameFixture.Field<List<Vertices>[]>(b, "collisionList");
            Assert.Equal(written.Length, read.Length);
            for (int i = 0; i < written.Length; i++)
            {
                Assert.Equal(written[i].Count, read[i].Count);
                for (int j = 0; j < written[i].Count; j++)
                    Assert.Equal(written[i][j], read[i][j]);
            }
        });
    }

    [Fact]
    public void VoiceQueueTakesThreeDropsRepeatsAndPlaysOneASecond()
    {
        fx.Do(() =>
        {
            SoundManager sm = new SoundManager();
            sm.LoadContent();
            sm.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.01)));
            // Of the requests 13, 13, 1, 2, 3, the repeated 13 is dropped and only three fit in
            // the queue, so 3 is dropped too.
            foreach (int v in new[] { 13, 13, 1, 2, 3 })
                sm.RequestVoice(v);
            Assert.Equal(3, GameFixture.Field<int>(sm, "voiceQueueLength"));
            Assert.Equal(new[] { 13, 1, 2 }, GameFixture.Field<int[]>(sm, "voiceQueue"));

            // The first 0.4 s update plays 13 and moves 1 to the front. Three more updates still
            // leave two voices queued, and the fifth, 1.6 s after the first play, takes the next
            // one.
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.4));
            sm.Update(frame);
            Assert.Equal(2, GameFixture.Field<int>(sm, "voiceQueueLength"));
            Assert.Equal(1, GameFixture.Field<int[]>(sm, "voiceQueue")[0]);
            sm.Update(frame);
            sm.Update(frame);
            sm.Update(frame);
            Assert.Equal(2, GameFixture.Field<int>(sm, "voiceQueueLength"));
            sm.Update(frame);
            Assert.Equal(1, GameFixture.Field<int>(sm, "voiceQueueLength"));
        });
    }
}
