/*
 * Runs the game. It builds the window, loads settings, hints, sound and the five screens at start,
 * then hands each frame's Update and Draw to the current screen. Screens and shared tables sit in
 * static fields that any class reaches through G. StartGame and the Goto methods switch screens:
 * they reset the target screen's fades, and when leaving the main screen they unload it and
 * restart the menu music. Best times and scores load once a storage device is picked and are saved
 * after each level result. A score packs levels completed and total time into one int, which
 * ScoreToString unpacks.
 */
using System;
using System.IO;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Cars
{
    /// <summary>
    /// The game: loads the settings, sound, screens and tables, keeps the current screen and hands
    /// it Update and Draw.
    /// </summary>
    public class G : Defines
    {
        /// <summary>
        /// Animation loads its frame textures through TheGame.Content, so this must be set before
        /// any animation loads.
        /// </summary>
        public static G TheGame;
        /// <summary>
        /// The controller whose profile, storage device and marketplace the game uses.
        /// </summary>
        public static PlayerIndex ControllerIdx = PlayerIndex.One;
        public static GameSettings GameSettings;
        public static PressStartScreen PressScreen;
        public static FrontEndScreen FrontScreen;
        public static LevelSelectScreen LevelScreen;
        public static HiscoresScreen HiscoresScreen;
        public static MainScreen MainScreen;
        public static SoundManager SoundManager;
        public static BestTimeInfo BestTimes;
        public static StorageDevice StorageDevice;
        public static TopScoreTable Scores;
        public static Hintinfo[] Hints;
        /// <summary>
        /// The length of Hints, read from the hints file.
        /// </summary>
        public static int TOTAL_HINTS;
        /// <summary>
        /// Checked before anything else in Update; once set, the next Update saves the scores and
        /// exits without updating a screen.
        /// </summary>
        public static bool RequestExit;
        public static GraphicsDevice Device;
        /// <summary>
        /// This is the same manager as Content; Animation builds its AnimSetup.txt path from its
        /// RootDirectory.
        /// </summary>
        public static ContentManager ContentManager;

        public Random GeneralRandom = new Random();
        public int FinalChallengeLevel;
        public float FinalChallengeTime;
        /// <summary>
        /// When set, the next GotoFrontEnd runs the front screen's logo once and clears the flag.
        /// </summary>
        public bool bRunLogo;

        GraphicsDeviceManager graphics;
        /// <summary>
        /// Set first at the end of LoadContent; every Update and Draw goes to it.
        /// </summary>
        protected Screen currentScreen;

        public Screen CurrentScreen
        {
            get { return currentScreen; }
        }

        public G()
        {
            // The files read with StreamReader are named relative to the game's folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
            ContentManager = Content;
            // Gamer.SignedInGamers and Guide, used below, need the gamer services component.
            Components.Add(new GamerServicesComponent(this));
            Window.Title = "Cars";
        }

        /// <summary>
        /// MonoGame's desktop platform cannot start another game (the crash screen) once the first
        /// has shut SDL down, so only the graphics device is released; the program ends after.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                GraphicsDevice.Dispose();
            }
        }

        protected override void LoadContent()
        {
            Device = GraphicsDevice;
            GameSettings = new GameSettings();
            // Setup files are named under Content.RootDirectory, which resolves against the game
            // folder set in the constructor.
            GameSettings.LoadGameSettings(Content.RootDirectory + "/GameSetup/GameSettings.txt");

            base.LoadContent();

            GameSettings.LoadPlacementInfo(Content.RootDirectory + "/GameSetup/Placements.txt");
            LoadHints(Content.RootDirectory + "/GameSetup/Hints.txt");

            SoundManager = new SoundManager();
            SoundManager.LoadContent();

            BestTimes = new BestTimeInfo();
            Scores = new TopScoreTable(1, MAX_SCORES_PER_LIST);

            // Each screen is built and loaded once here; MainScreen is loaded again on every
            // StartGame.
            PressScreen = new PressStartScreen(this);
            PressScreen.LoadContent();
            FrontScreen = new FrontEndScreen(this);
            FrontScreen.LoadContent();
            LevelScreen = new LevelSelectScreen(this);
            LevelScreen.LoadContent();
            HiscoresScreen = new HiscoresScreen(this);
            HiscoresScreen.LoadContent();
            MainScreen = new MainScreen(this);
            MainScreen.LoadContent();

            PressScreen.RunLogo(false);
            currentScreen = PressScreen;
            SoundManager.PlayBackground(1, 2.0f, MUSIC_VOL, true);
        }

        /// <summary>
        /// A label line, the count, then five lines a hint: text, distance, level, type and press
        /// timer.
        /// </summary>
        void LoadHints(string fileName)
        {
            using (StreamReader sr = new StreamReader(fileName))
            {
                // The first line is a label and is skipped.
                sr.ReadLine();
                TOTAL_HINTS = Convert.ToInt32(sr.ReadLine());
                // A count of 3 reads the 15 lines that follow it, five per hint.
                Hints = new Hintinfo[TOTAL_HINTS];
                for (int i = 0; i < TOTAL_HINTS; i++)
                {
                    Hints[i] = new Hintinfo();
                    Hints[i].Text = sr.ReadLine();
                    // InvariantCulture makes "2.5" parse the same under any system locale.
                    Hints[i].Dist = (float)Convert.ToDouble(sr.ReadLine(), CultureInfo.InvariantCulture);
                    Hints[i].Level = Convert.ToInt32(sr.ReadLine());
                    Hints[i].Type = Convert.ToInt32(sr.ReadLine());
                    Hints[i].PressTimer = (float)Convert.ToDouble(sr.ReadLine(), CultureInfo.InvariantCulture);
                }
            }
        }

        protected override void Update(GameTime gameTime)
        {
            if (RequestExit)
            {
                StopHighscores(false);
                Exit();
                return;
            }
            SoundManager.Update(gameTime);

            // The menu screens read the pads themselves; the main screen only reads them.
            if (currentScreen == MainScreen)
            {
                XInputHelper.Update(this);
            }
            currentScreen.Update(gameTime, this);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            currentScreen.Draw(gameTime);
            base.Draw(gameTime);
        }

        public void StartGame(int level)
        {
            // Reloaded for each game, since leaving the main screen unloads it.
            MainScreen.LoadContent();
            MainScreen.NewGame(level);
            currentScreen = MainScreen;
        }

        public void GotoFrontEnd(int fadeType)
        {
            if (currentScreen == MainScreen)
            {
                // MainScreen is unloaded and the menu music restarted only when coming from the
                // game.
                MainScreen.UnLoad();
                SoundManager.PlayBackground(1, 2.0f, MUSIC_VOL, true);
            }
            // Each menu screen gets this same fade reset on entry.
            FrontScreen.fadeLevel = 0;
            FrontScreen.fadeOutLevel = 1000;
            FrontScreen.backFadeType = fadeType;
            if (bRunLogo)
            {
                bRunLogo = false;
                FrontScreen.RunLogo();
            }
            currentScreen = FrontScreen;
        }

        public void GotoLevelSelect(bool fromGame, int level)
        {
            if (fromGame)
            {
                MainScreen.UnLoad();
                SoundManager.PlayBackground(1, 2.0f, MUSIC_VOL, true);
            }
            LevelScreen.fadeLevel = 0;
            LevelScreen.fadeOutLevel = 1000;
            LevelScreen.backFadeType = LevelSelectScreen.BACK_FADE_COLOR;
            // A level outside the selectable range keeps the current selection.
            if (level < LevelSelectScreen.NUM_SELECTIONS)
            {
                LevelScreen.SetSelectFromLevel(level);
            }
            currentScreen = LevelScreen;
        }

        public void GotoHiscores()
        {
            HiscoresScreen.fadeLevel = 0;
            HiscoresScreen.fadeOutLevel = 1000;
            HiscoresScreen.backgroundfadeLevel = 0;
            // Reloaded and refreshed on each visit, so the table reflects the latest
            // SetLevelResult.
            HiscoresScreen.LoadContent();
            HiscoresScreen.UpdateScores();
            currentScreen = HiscoresScreen;
        }

        /// <summary>
        /// Opens the marketplace for a profile that can buy; bVoice also asks for the buy voice.
        /// </summary>
        public void Purchase(bool bVoice)
        {
            if (bVoice && SoundManager.LowVolumeTime < 0)
            {
                SoundManager.RequestVoice(SoundManager.VOICE_BUY);
            }
            // The marketplace opens only when ShowBuy allows it; the voice request does not depend
            // on that.
            if (PlayerIndexExtensions.ShowBuy())
            {
                Guide.ShowMarketplace(ControllerIdx);
            }
        }

        /// <summary>
        /// The table is not shared over LIVE here, so stopping it only keeps it on the device.
        /// </summary>
        public void StopHighscores(bool bRestart)
        {
            SaveScores();
        }

        public bool IsOnline()
        {
            // SignedInGamers gives null when no profile is signed in on that controller.
            SignedInGamer gamer = Gamer.SignedInGamers[ControllerIdx];
            return gamer != null && gamer.IsSignedInToLive;
        }

        /// <summary>
        /// Chooses the storage device for the controller, then loads the saved times and scores.
        /// </summary>
        public void SelectDevice()
        {
            // Asynchronous: DeviceSelected runs when the selector finishes. Until then
            // StorageDevice keeps its old value, and times and scores stay unloaded.
            StorageDevice.BeginShowSelector(ControllerIdx, DeviceSelected, null);
        }

        void DeviceSelected(IAsyncResult result)
        {
            StorageDevice = StorageDevice.EndShowSelector(result);
            BestTimes.Load();
            LoadScores();
        }

        /// <summary>
        /// Keeps the better time and medal of a level, adds the new score to the table, and
        /// returns whether the time is a new record.
        /// </summary>
        public bool SetLevelResult(int index, float time, int medal)
        {
            bool bRecord = false;
            // A negative stored time means no time yet. With a best of 62.5 s, a run of 61.0 s is
            // a record and 63.0 s is not.
            if (BestTimes.Times[index] < 0 || time < BestTimes.Times[index])
            {
                BestTimes.Times[index] = time;
                bRecord = true;
            }
            // The medal is kept as a separate maximum, so a slower run can still raise it.
            if (medal > BestTimes.Medals[index])
            {
                BestTimes.Medals[index] = medal;
            }
            // Saved on every call, even when nothing changed.
            BestTimes.Save();

            SignedInGamer gamer = Gamer.SignedInGamers[ControllerIdx];
            if (gamer != null)
            {
                // The score comes from all best times, not only this run, and is saved only when
                // addEntry returns true.
                if (Scores.addEntry(0, gamer.Gamertag, GetScore()))
                {
                    SaveScores();
                }
            }
            return bRecord;
        }

        /// <summary>
        /// More levels completed is better, then less total time: levels * 1000000 less the total
        /// time in hundredths.
        /// </summary>
        public static int GetScore()
        {
            // With 3 levels and a total of 125.67 s: 3,000,000 − 12,567 = 2,987,433.
            return BestTimes.GetLevelsCompleted() * 1000000 - (int)Math.Round(BestTimes.GetTotalTime() * 100);
        }

        public static string ScoreToString(int score)
        {
            // Rounds up to recover the levels: 2,987,433 + 999,999 gives 3, and the time is
            // (3,000,000 − 2,987,433) / 100 = 125.67. This holds while the total stays under
            // 10,000 s.
            int levels = (score + 999999) / 1000000;
            float time = (levels * 1000000 - score) / 100.0f;
            return levels + " levels  " + TimeToString(time);
        }

        public static string TimeToString(float time)
        {
            if (time < 0)
            {
                // Matches the negative marker that BestTimes uses for levels without a time.
                return "--:--.--";
            }
            // 125.67 gives 2 minutes and 5.67 seconds, shown as "2:05.67".
            int mins = (int)(time / 60);
            float secs = time - mins * 60;
            return mins + ":" + secs.ToString("00.00", CultureInfo.InvariantCulture);
        }

        void LoadScores()
        {
            // When CanSaveOrLoadGame is false, the in-memory table is left as it is.
            if (!PlayerIndexExtensions.CanSaveOrLoadGame())
                return;

            StorageContainer container = OpenContainer(StorageDevice, CONTAINER_NAME);
            // Without a saved file, Scores keeps the entries it was constructed with.
            if (container.FileExists(HIGHSCORES_FILE))
            {
                using (Stream stream = container.OpenFile(HIGHSCORES_FILE, FileMode.Open, FileAccess.Read))
                {
                    Scores.load(stream);
                }
            }
            container.Dispose();
        }

        void SaveScores()
        {
            if (!PlayerIndexExtensions.CanSaveOrLoadGame())
                return;

            StorageContainer container = OpenContainer(StorageDevice, CONTAINER_NAME);
            // CreateFile replaces any earlier table in the container.
            using (Stream stream = container.CreateFile(HIGHSCORES_FILE))
            {
                Scores.save(stream);
            }
            container.Dispose();
        }

        public static StorageContainer OpenContainer(StorageDevice device, string name)
        {
            // Blocks the calling thread until the container opens, then closes the wait handle.
            IAsyncResult result = device.BeginOpenContainer(name, null, null);
            result.AsyncWaitHandle.WaitOne();
            StorageContainer container = device.EndOpenContainer(result);
            result.AsyncWaitHandle.Close();
            return container;
        }

        /// <summary>
        /// R, G, B and A, a line each.
        /// </summary>
        public static Color ReadColor(StreamReader sr)
        {
            Color col = new Color();
            // Each line must hold 0 to 255, or Convert.ToByte throws.
            col.R = Convert.ToByte(sr.ReadLine());
            col.G = Convert.ToByte(sr.ReadLine());
            col.B = Convert.ToByte(sr.ReadLine());
            col.A = Convert.ToByte(sr.ReadLine());
            return col;
        }

        /// <summary>
        /// X and Y, a line each; Write puts a vector the same way.
        /// </summary>
        public static Vector2 ReadVector2(StreamReader sr)
        {
            Vector2 v;
            // Written by Write with InvariantCulture, so both sides use '.' as the decimal point.
            v.X = (float)Convert.ToDouble(sr.ReadLine(), CultureInfo.InvariantCulture);
            v.Y = (float)Convert.ToDouble(sr.ReadLine(), CultureInfo.InvariantCulture);
            return v;
        }

        public static void Write(StreamWriter writer, Vector2 v)
        {
            writer.WriteLine(v.X.ToString(CultureInfo.InvariantCulture));
            writer.WriteLine(v.Y.ToString(CultureInfo.InvariantCulture));
        }
    }
}
