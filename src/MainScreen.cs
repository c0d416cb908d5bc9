/*
 * Runs one race: it owns the physics World, the player car, the level manager, the HUD and the
 * pause/finish and hint popups. Each Update clamps the timestep, updates rumble and sound counters
 * and advances the countdown or race clock. It then steps physics, sends input to whichever popup
 * is open, checks the finish line, and finally updates the car, the streamed level screens and the
 * dynamic objects. Draw renders the background, level layers, car, objects, countdown, HUD, popups
 * and a fade-in. Level changes are deferred: MoveOnNextRender and NextNewGame hold the screen on a
 * loading image for several Draw calls, and Update does nothing until the next game starts.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;

using Microsoft.Xna.Framework.GamerServices;

namespace Cars
{
    public class MainScreen : Screen
    {
        /// <summary>
        /// Created once by LoadContent; later loads and final-challenge restarts clear it instead.
        /// </summary>
        public World World;
        private Car playerCar;

        private HUD theHUD = new HUD();
        private LevelManager levels = new LevelManager();
        public DynamicObject DynamicObjectListHead { get { return dynamicObjectListHead; } }

        /// <summary>
        /// Head of an intrusive doubly linked list threaded through each DynamicObject's Next and
        /// Previous. The newest object is first.
        /// </summary>
        DynamicObject dynamicObjectListHead;
        int currentColorSwitch;

        Animation[] explosionTypes;
        public Animation[] ExplosionTypes { get { return explosionTypes; } }

        public Car PlayerCar { get { return playerCar; } }

        /// <summary>
        /// goTimer is race time in seconds and runs only after the countdown. startTimer counts
        /// down from 3.
        /// </summary>
        float goTimer;
        float startTimer;
        RetryPopup retryPop;
        HintPopup hintPop;
        public float GoTimer { get { return goTimer; } }
        public int ThisLevel { get { return thisLevel; } }

        int thisLevel;
        bool bPaused;
        bool bRunHints;
        bool bWronghintPlayed;

        /// <summary>
        /// Falls from 1 to 0 at half a unit per second, so a fade lasts two seconds.
        /// </summary>
        float fadeIn;
        float lastSpeed;
        float lastSpeedY;
        float vibrateTime;

        /// <summary>
        /// Number of Draw calls still to show the loading screen before StartGame runs. Update
        /// returns at once while it is positive.
        /// </summary>
        int MoveOnNextRender;

        int wooIdx;
        int owIdx;
        int goIdx;
        int goIdx2;

        /// <summary>
        /// When positive, this is the level that Draw loads once NewGameCount runs out.
        /// </summary>
        int NextNewGame;
        int NewGameCount;

        /// <summary>
        /// Cooldown so one rollover is counted at most once every two seconds.
        /// </summary>
        float loopDetectTimer;

        public MainScreen(Game game)
            : base(game)
        {
            playerCar = null;
            currentColorSwitch = 0;
            dynamicObjectListHead = null;
            loopDetectTimer = 0f;
            retryPop = null;
            bPaused = false;
            bRunHints = true;
            fadeIn = 1f;
            MoveOnNextRender = 0;
            wooIdx = 0;
            owIdx = 0;
            goIdx = 0;
            lastSpeed = 0f;
            lastSpeedY = 0f;
            vibrateTime = -1f;
            NextNewGame = 0;
            NewGameCount = 0;
            bWronghintPlayed = false;
        }
        public void UnLoad()
        {
            levels.Unload();
        }

        /// <summary>
        /// Loads one Animation per explosion type from its own folder, e.g. type 0 from
        /// "Explosions/Type0/".
        /// </summary>
        public void LoadExplosions()
        {
            explosionTypes = new Animation[G.GameSettings.NUM_EXPLOSION_TYPES];
            for (int i = 0; i < G.GameSettings.NUM_EXPLOSION_TYPES; i++)
            {
                string folderName = "Explosions/Type" + i + "/";
                explosionTypes[i] = new Animation();
                explosionTypes[i].LoadAnimationSettings(folderName);
            }
        }

        /// <summary>
        /// Scales the configured gravity by the given factor. Does nothing until LoadContent has
        /// created the World.
        /// </summary>
        public void SetGravity(float grav)
        {
            if (World != null)
            {
                World.Gravity = new Vector2(0.0f, grav * G.GameSettings.PHYSICS_GRAVITY);
            }
        }

        /// <summary>
        /// Reuses an existing World by clearing its bodies rather than replacing it.
        /// </summary>
        public void LoadContent()
        {
            if (World == null)
            {
                World = new World(new Vector2(0, G.GameSettings.PHYSICS_GRAVITY));
            }
            else
            {
                World.Clear();
            }
            LoadExplosions();
        }

        /// <summary>
        /// Pushes onto the list head. The object must not already be linked, or the list's links
        /// break.
        /// </summary>
        public void AddDynamicObject(DynamicObject obj)
        {
            obj.Next = dynamicObjectListHead;
            obj.Previous = null;
            dynamicObjectListHead = obj;
            if (obj.Next != null)
            {
                obj.Next.Previous = obj;
            }
        }

        /// <summary>
        /// Unlinks from any position and clears the object's own links so it can be added again.
        /// </summary>
        public void RemoveDynamicObject(DynamicObject obj)
        {
            if (dynamicObjectListHead == obj)
            {
                dynamicObjectListHead = obj.Next;
            }
            if (obj.Next != null)
            {
                obj.Next.Previous = obj.Previous;
            }
            if (obj.Previous != null)
            {
                obj.Previous.Next = obj.Next;
            }
            obj.Previous = null;
            obj.Next = null;

        }

        /// <summary>
        /// Resets the countdown to 3 seconds, zeroes the clocks and speed history, closes the
        /// popup, and rebuilds level screens around the car's current position. It needs a non-null
        /// playerCar.
        /// </summary>
        public void Restarted()
        {

            startTimer = 3f;

            lastSpeed = 0.0f;
            lastSpeedY = 0.0f;
            goTimer = 0f;
            retryPop = null;

            bPaused = false;
            if (G.SoundManager.LowVolumeTime < 0f)
            {
                // Cycles 0 to 12, advancing only when no voice clip has the volume lowered.
                goIdx++;
                if (goIdx > 12) goIdx = 0;
            }

            StopParticles();
            levels.RemoveAllScreens();
            levels.AddScreensOnPlayerPosition(playerCar.Position.X);
          
            

        }

        public void NewGame(int level)
        {
            bWronghintPlayed = false;
            DoNewGame(level);
        }

        /// <summary>
        /// Levels 2, 3 and 5 have their own car folders, 6 and 7 share Car04, and every other level
        /// uses Car01. The level is loaded first so that screens can be added around the new car's
        /// start position.
        /// </summary>
        public void DoNewGame(int level)
        {

            levels.LoadLevel(level);

            playerCar = new Car();
            String csvDir;
            csvDir = "Cars/Car01/";
            if (level == 2) csvDir = "Cars/Car02/";
            if (level == 3) csvDir = "Cars/Car03/";
            if (level == 6 || level == 7) csvDir = "Cars/Car04/";
            if (level == 5) csvDir = "Cars/Car05/";

            playerCar.Setup(new Vector2(80, 18), csvDir);

            levels.AddScreensOnPlayerPosition(playerCar.Position.X);
            playerCar.DoRespawn();



            thisLevel = level;
            fadeIn = 1f;
            // Drops the list head without unlinking the old objects.
            dynamicObjectListHead = null;

            SetGravity(playerCar.Props.Gravity);
        }


        /// <summary>
        /// In the final challenge, a retry restarts from stage 1 with zero accumulated time. The
        /// world is cleared and StartGame runs on the third Draw call. Otherwise only the car
        /// respawns.
        /// </summary>
        public void Retry()
        {
            if (G.TheGame.FinalChallengeLevel > 0)
            {
                World.Clear();
                G.TheGame.FinalChallengeTime = 0f;
                G.TheGame.FinalChallengeLevel = 1;
                MoveOnNextRender = 3;
                return;
            }
            playerCar.Respawn();
        }

        public void Continue()
        {
            bPaused = false;
            retryPop = null;
        }

        public void Pause()
        {
        }
        public void UnPause()
        {
        }
        /// <summary>
        /// B, A and X choose switch 0, 1 and 2. If several are pressed in one frame, X wins over A
        /// and A over B. The choice persists while no button is pressed.
        /// </summary>
        public void UpdateColourSwitching()
        {


            if (XInputHelper.GamePads[G.ControllerIdx].IsConnected())
            {
                if (XInputHelper.GamePads[G.ControllerIdx].BPressed)
                {
                    currentColorSwitch = 0;
                }
                if (XInputHelper.GamePads[G.ControllerIdx].APressed)
                {
                    currentColorSwitch = 1;
                }
                if (XInputHelper.GamePads[G.ControllerIdx].XPressed)
                {
                    currentColorSwitch = 2;
                }
            }
            playerCar.SetCurrentColourSwitch(currentColorSwitch);
        }
        public void UpdateDynamicObjects(GameTime time)
        {
            DynamicObject obj = dynamicObjectListHead;
            while (obj != null)
            {
               
                // Next is read before Update so an object may remove itself during its own update
                // without ending the walk.
                DynamicObject nextObj = obj.Next;
                obj.Update(time);
                obj = nextObj;
            }
        }
        /// <summary>
        /// hintPop is checked again after each call, so input stops being routed once the popup has
        /// been cleared mid-frame, as HintDone does. Face-button presses also set the colour
        /// switch, so the button a hint asks for takes effect.
        /// </summary>
        public void UpdateHintPopup(GameTime gameTime)
        {
            if (!XInputHelper.GamePads[G.ControllerIdx].IsConnected()) 
                return;

            if (hintPop == null) return;

            hintPop.Update(gameTime);

            hintPop.PassThumbStick(XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftX, XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftY, false, gameTime);
            if (hintPop == null) return;

            hintPop.PassThumbStick(XInputHelper.GamePads[G.ControllerIdx].ThumbStickRightX, XInputHelper.GamePads[G.ControllerIdx].ThumbStickRightY, true, gameTime);
            if (hintPop == null) return;
            
            if (XInputHelper.GamePads[G.ControllerIdx].APressed)
            {
                hintPop.PassButtonPress(Button.ButtonType_A, gameTime);
                currentColorSwitch = 1;
                if (hintPop == null) return;

            }
            if (XInputHelper.GamePads[G.ControllerIdx].XPressed)
            {
                hintPop.PassButtonPress(Button.ButtonType_X, gameTime);
                currentColorSwitch = 2;
                if (hintPop == null) return;
            }
            if (XInputHelper.GamePads[G.ControllerIdx].BPressed)
            {
                hintPop.PassButtonPress(Button.ButtonType_B, gameTime);
                currentColorSwitch = 0;
                if (hintPop == null) return;

            }
            if (XInputHelper.GamePads[G.ControllerIdx].RightTriggerPressed)
            {
                if (hintPop != null) hintPop.PassButtonPress(Button.ButtonType_Triggers, gameTime);
            }
            if (XInputHelper.GamePads[G.ControllerIdx].LeftTriggerPressed)
            {
                if (hintPop != null) hintPop.PassButtonPress(Button.ButtonType_Triggers, gameTime);
            }
         

        }
        /// <summary>
        /// Up and down on the d-pad are passed as full stick deflection, so menu navigation works
        /// with either.
        /// </summary>
        public void UpdateRetryPopup(GameTime gameTime)
        {
            if (!XInputHelper.GamePads[G.ControllerIdx].IsConnected())
                return;

            if (retryPop == null) return;

            retryPop.Update(gameTime);

            retryPop.PassThumbStick(XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftX, XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftY, false, gameTime);
            retryPop.PassThumbStick(XInputHelper.GamePads[G.ControllerIdx].ThumbStickRightX, XInputHelper.GamePads[G.ControllerIdx].ThumbStickRightY, true, gameTime);
  
            if (XInputHelper.GamePads[G.ControllerIdx].DownPressed)
            {
                retryPop.PassThumbStick(0f, -1f, false, gameTime);
            }
            if (XInputHelper.GamePads[G.ControllerIdx].UpPressed)
            {
                retryPop.PassThumbStick(0f, 1f, false, gameTime);
            }
            if (XInputHelper.GamePads[G.ControllerIdx].APressed)
            {
                retryPop.PassButtonPress(Button.ButtonType_A, gameTime);
            }
        }
        public String TimeToString()
        {
            return G.TimeToString(goTimer + G.TheGame.FinalChallengeTime);
        }
        /// <summary>
        /// Whole seconds, truncated, with negatives shown as 0. For example, 12.9 gives "12".
        /// </summary>
        public String TimeToStringNoExtra()
        {
            float m = (goTimer + G.TheGame.FinalChallengeTime);
            string str = "";
            if (m < 0) m = 0;
            int v = (int)m;
            str += v;
            return str;
        }

        public void StopParticles()
        {
            for (int i = 0; i < levels.TheLevel.Layers.Length; i++)
            {
                levels.TheLevel.Layers[i].StopParticles();
            }
        }


        /// <summary>
        /// Medals 1 to 3 show bronze, silver or gold, and any other value shows "Level Complete".
        /// The record text goes only to layer 2, and only when there are at least three layers.
        /// </summary>
        public void StartParticles(bool bHi, int medal)
        {
            String s = "Level Complete";
            if (medal == 1) s = "Bronze Medal";
            if (medal == 2) s = "Silver Medal";
            if (medal == 3) s = "Gold Medal";

            for (int i = 0; i < levels.TheLevel.Layers.Length; i++)
            {
                levels.TheLevel.Layers[i].StartParticles(s);
            }
            if (bHi && levels.TheLevel.Layers.Length > 2)
            {
                levels.TheLevel.Layers[2].StartParticles("New Record!!!!");
            }
        }
        /// <summary>
        /// Final-challenge stages add their time to the running total, advance the stage, clear the
        /// world and defer the next StartGame. Stage 7 instead shows the total with a gold medal
        /// and records it as result 7.
        /// </summary>
        public void FinishedTrack()
        {
            int medal;
            bool bHiScore;
            if (G.TheGame.FinalChallengeLevel > 0)
            {
                if (G.TheGame.FinalChallengeLevel == 7)
                {

                    medal = 3;
                    G.TheGame.FinalChallengeTime += goTimer;
                    retryPop = new RetryPopup(Images.RetryBackground, TimeToString(), 0, medal);
                    bHiScore = G.TheGame.SetLevelResult(7, G.TheGame.FinalChallengeTime, medal);
                    StartParticles(bHiScore, medal);

                    return;
                }
                G.MainScreen.World.Clear();
                G.TheGame.FinalChallengeTime += goTimer;
                G.TheGame.FinalChallengeLevel = G.TheGame.FinalChallengeLevel + 1;
                MoveOnNextRender = 3;
                return;
            }
            medal = 0;
            // MedalTimes[2] is the gold limit, [1] silver and [0] bronze, and the time must be
            // strictly below a limit. For example, limits {60, 45, 30} and a time of 40 give
            // silver.
            if (goTimer < levels.TheLevel.MedalTimes[2])
            {
                medal = 3;
            }
            else
                if (goTimer < levels.TheLevel.MedalTimes[1])
                {
                    medal = 2;
                }
                else
                    if (goTimer < levels.TheLevel.MedalTimes[0])
                    {
                        medal = 1;
                    }


            retryPop = new RetryPopup(Images.RetryBackground, TimeToString(), 0, medal);
            retryPop.CurrentLevel = levels.CurrentLevel;



            // Results are stored one index below CurrentLevel.
            bHiScore = G.TheGame.SetLevelResult(levels.CurrentLevel - 1, goTimer, medal);
            StartParticles(bHiScore, medal);
        }

        /// <summary>
        /// Advances the saved count of completed hints, saves it and unpauses.
        /// </summary>
        public void HintDone()
        {
            G.BestTimes.HintsCompleted++;
            G.BestTimes.Save();
            hintPop = null;
            bPaused = false;
        }
        /// <summary>
        /// Hints play in saved order, indexed by HintsCompleted. A hint fires once the car's X
        /// passes Dist times 128; for example, Dist 10 triggers at 1280. Level 8 hints play only
        /// during the final challenge.
        /// </summary>
        public void UpdateHints()
        {
           

            if (G.BestTimes.HintsCompleted >= G.TOTAL_HINTS) return;
            Hintinfo hint = G.Hints[G.BestTimes.HintsCompleted];
            bool bPoplist=false;
           
            int hintIdx = G.BestTimes.HintsCompleted;
            while (hint.Level < thisLevel && hintIdx < G.TOTAL_HINTS-1 && !bWronghintPlayed)
            {
                hintIdx++;
                if (hint.Type == Button.ButtonType_VOICE)
                {
                    hint =    G.Hints[hintIdx];
                    bPoplist = true;
                }
            }

            
            if (hint.Level != thisLevel && hint.Level != 8) return;
            if (hint.Level == 8 && G.TheGame.FinalChallengeLevel <= 0) return;

            if ((hint.Dist * 128f) > playerCar.Position.X) return;
            
            // Plays the clip for this hint index and lowers the volume for 7 seconds. Other code
            // checks LowVolumeTime to hold back sounds and the countdown meanwhile.
            G.SoundManager.RequestVoice(hintIdx);
            G.SoundManager.ReduceVolFor(7f);

            // A voice hint needs no popup and counts as done at once. If it was reached by
            // skipping ahead, bWronghintPlayed is set instead, which stops further skipping until
            // NewGame clears it.
            if (hint.Type == Button.ButtonType_VOICE)
            {
                if (!bPoplist) HintDone();
                else bWronghintPlayed = true;
                return;
            }

            // Other hint types open a popup, and Update keeps the game paused while it exists.
            hintPop = new HintPopup(Images.HintBackground, hint.Type);
            hintPop.AddText(hint.Text, 0);
            hintPop.PressTimer = hint.PressTimer;
        }

        public void Loop()
        {
            bool bCon = XInputHelper.GamePads[G.ControllerIdx].IsConnected();
        }
        /// <summary>
        /// Rumbles while vibrateTime is positive and the countdown has ended. It also tracks
        /// rollovers and sudden impacts from the chassis velocity.
        /// </summary>
        public void UpdateSounds(float time)
        {
            
            if (XInputHelper.GamePads[G.ControllerIdx].IsConnected())
            {
                if (vibrateTime > 0 && startTimer <= 0f)
                {
                    vibrateTime -= time;
                    GamePad.SetVibration(G.ControllerIdx, 0.0f, 1.0f);
                }
                else
                {
                    GamePad.SetVibration(G.ControllerIdx, 0.0f, 0.0f);
                }
            }
            if (loopDetectTimer > 0f)
            {
                loopDetectTimer -= time;
            }
            else
                if (playerCar.Chasis.Position.Y < 50)
                {
                    // Chassis Y below 50 with a rotation beyond plus or minus 90 degrees counts as
                    // a rollover.
                    if (playerCar.Chasis.Rotation > MathHelper.PiOver2 || playerCar.Chasis.Rotation < -MathHelper.PiOver2)
                    {
                        loopDetectTimer = 2.0f;
                        if (G.SoundManager.LowVolumeTime < 0f && retryPop == null)
                        {
                            wooIdx++;
                            if (wooIdx > 2) wooIdx = 0;
                        }
                    }
                }
            float speed = Math.Abs( playerCar.Chasis.LinearVelocity.X);
            // A drop in horizontal speed of more than 50 in one frame, e.g. from 120 to 60, counts
            // as a crash and rumbles for 0.4 seconds.
            if (speed < lastSpeed - 50f)
            {
                if (G.SoundManager.LowVolumeTime < 0f && retryPop == null) 
                {
                    owIdx++;
                    if (owIdx > 1) owIdx = 0;
                }
                vibrateTime = 0.4f;
                
            }
            float speedY = playerCar.Chasis.LinearVelocity.Y;
            // A drop in vertical velocity of more than 40 in one frame rumbles for 0.2 seconds.
            if (speedY < lastSpeedY - 40f)
            {
                vibrateTime = 0.2f;
            }
            lastSpeedY = speedY;
            lastSpeed = speed;
        }
        /// <summary>
        /// Always returns false. While a deferred level change is pending, or no car exists, it
        /// does nothing.
        /// </summary>
        public override bool Update(GameTime gameTime, Game game)
        {
            if (MoveOnNextRender > 0) return false;

            if (playerCar == null) return false;
            if (NextNewGame > 0) return false;
            
            if (!G.GameSettings.ENABLE_COLOUR_SWITCHING) playerCar.ResetWheelCollidesWith();
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // A 0.1-second frame steps only 1/30 of a second, so long frames cannot push physics
            // too far in one step.
            deltaTime = Math.Min(deltaTime, 1.0f / 30.0f);


            UpdateSounds(deltaTime);

            bool bCounting = false;
            if (startTimer > 0f) 
            {
                bCounting = true;
            }

            if (retryPop == null && hintPop == null)
            {

                if (bCounting)
                {
                    startTimer -= deltaTime;
                    // While a voice clip has the volume lowered, the countdown holds just above
                    // zero, so GO waits for the clip to end.
                    if (G.SoundManager.LowVolumeTime > 0f && startTimer < 0f) startTimer = 0.02f;
                }
                else
                {
                    goTimer += deltaTime;
                }
            }

            if (fadeIn > 0f) fadeIn -= 1.0f * 0.5f * deltaTime;
   
            // Physics keeps stepping while the finish popup is open and the game is not paused.
            if (!bPaused) World.Step(deltaTime);
            bool bGotToFinish = false;
            // Only one branch runs per frame: an open finish popup, an open hint, Start opening
            // the pause popup, or a check for new hints.
            if (retryPop != null)
            {
                if (!bPaused) bGotToFinish = true;
                UpdateRetryPopup(gameTime);
            }
            else if (hintPop != null)
            {
                bPaused = true;
                UpdateHintPopup(gameTime);
            }
            else if (XInputHelper.GamePads[G.ControllerIdx].StartPressed)
            {
                 bPaused = true;
                 retryPop = new RetryPopup(Images.RetryBackground, TimeToString(), 0, -1);
                 return false;
            }
            else if (!bCounting || G.BestTimes.HintsCompleted == 0) 
            {
                UpdateHints();
            }
            //update logic
            if (!bGotToFinish && playerCar.Position.X > levels.FinishPosition)
            {
                FinishedTrack();
                bGotToFinish = true;
                // Stops here when a final-challenge stage has just deferred the next StartGame.
                if (MoveOnNextRender > 0) return false;

            }
            if (bGotToFinish) playerCar.RestoreHealth();
            if (!bPaused && !bGotToFinish)
            {
                // Losing the controller or opening the system guide pauses the game and shows the
                // pause popup, unless the finish popup is up.
                if (!XInputHelper.GamePads[G.ControllerIdx].IsConnected() || Guide.IsVisible)
                {
                    bPaused = true;
                    retryPop = new RetryPopup(Images.RetryBackground, TimeToString(), 0, -1);
                }
            }
            if (hintPop != null) return false;
            if (bPaused)
            {
                if (XInputHelper.GamePads[G.ControllerIdx].StartPressed)
                {
                    Continue();
                }
                return false;
            }

            // The car only takes input and moves once the countdown has ended.
            if (!bCounting)
            {
                if (G.GameSettings.ENABLE_COLOUR_SWITCHING) UpdateColourSwitching();
                playerCar.Update(gameTime, bGotToFinish);
            }
            
            if (NextNewGame > 0) return false;
            
            // Streams level screens in around the car's position every frame.
            levels.AddScreensOnPlayerPosition(playerCar.Position.X);

            
            levels.Update(gameTime);
            
            if (NextNewGame > 0) return false;
            
            UpdateDynamicObjects(gameTime);
           
            return false;
        }
        public void DrawDynamicObjects(SpriteBatch batch, int offset)
        {
            DynamicObject obj = dynamicObjectListHead;
            while (obj != null)
            {
                DynamicObject nextObj = obj.Next;
                obj.Draw(batch, offset);
                obj = nextObj;
            }
        }

        /// <summary>
        /// Each marker sits where the car would be if it raced at an even pace and finished exactly
        /// on that medal time. With a finish at 920, half the gold time places it at 0.5 × 1000 −
        /// 80 = 420. Markers outside −100 to 1380 pixels are skipped. Index 0 is bronze, 1 silver
        /// and 2 gold.
        /// </summary>
        public void DrawMedalPos(SpriteBatch batch, int offset)
        {
            if (G.TheGame.FinalChallengeLevel > 0) return;
            if (levels.TheLevel == null) return;

            float Width = levels.FinishPosition + 80f;
            for (int i = 0; i < 3; i++)
            {
                float dist = goTimer / levels.TheLevel.MedalTimes[i];
                if (dist > 1f) dist = 1.0f;
                float metres = dist * Width - 80f;
                float graphicPos = metres * G.GameSettings.SCALE_PHYSICS_TO_GRAPHICS - offset;
                if (graphicPos < -100.0f) continue;
                if (graphicPos > 1380.0f) continue;

                Vector2 pos = new Vector2(graphicPos, 0);
                Color col = Color.Gold;
                if (i == 1) col =Color.Silver;
                else if (i == 0) col =new Color(180,105,0);
                   
                batch.Draw(Images.MedalPos, pos, col);
            }
        }

        /// <summary>
        /// Shows 3, 2 or 1 for each second left of startTimer, then "GO!" shifted 100 pixels left
        /// until one second of racing has passed. Levels 6 and 7 use purple. The batch must already
        /// be begun.
        /// </summary>
        public void DrawCountdown()
        {
            if (goTimer > 1f) return;
            Color c = new Color(0, 0, 0, 255);

            if (thisLevel == 6  || thisLevel ==7)
            {
                c = new Color(150,0, 130, 255);
            }


            int x = 600;
            String s = "";
            if (startTimer > 2f) { s = "3"; } else if (startTimer > 1f) { s = "2"; } else if (startTimer > 0f) { s = "1"; } else { s = "GO!"; x -= 100; }
            Vector2 v = new Vector2(0f, 0f);
            Vector2 pos = new Vector2( x, 200 );
            batch.DrawString(Images.FontMenuTitle, s, pos, c, 0f, v, 1.0f, SpriteEffects.None, 0.5f);
  

        }

        /// <summary>
        /// While NextNewGame is positive, Draw shows only the loading screen and counts
        /// NewGameCount down. When the count runs out, it loads the level here, inside Draw.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            
           


            Rectangle bounds = new Rectangle( 0,0,1280,720);

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            if (NextNewGame > 0)
            {
                batch.Draw(Images.LoadingScreen, bounds, new Color(255, 255, 255, 255));

                if (NewGameCount-- < 1)
                {
                    DoNewGame(NextNewGame);
                    NextNewGame = 0;
                    fadeIn = 1.0f;
                }
                batch.End();
                return;
            }

            if (levels.TheLevel != null)
            {
                batch.Draw(Images.BlankWhite, bounds, levels.TheLevel.BackgroundColor);
            }
            batch.End();

            if (playerCar == null) return;

            // Camera offset in pixels that keeps the car 130 pixels from the left edge.
            int offset = (int)(playerCar.Position.X * G.GameSettings.SCALE_PHYSICS_TO_GRAPHICS) - 130;


            levels.Draw(offset);

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);




            playerCar.Draw(batch, offset);



            DrawDynamicObjects(batch, offset);

        
            DrawCountdown();

            theHUD.DrawHud(batch, playerCar);



            playerCar.DrawEnergy(batch);

            if (retryPop != null)
                retryPop.Render(batch, gameTime);
            if (hintPop != null)
                hintPop.Render(batch, gameTime);

            if (fadeIn > 0f)
            {
                // Above 0.5, black is shown under a fading loading screen. Below 0.5, black itself
                // fades out. For example, fadeIn 0.75 gives the loading screen alpha 127.
                if(fadeIn> 0.5f)
                {
                    batch.Draw(Images.BlankBlack, bounds, new Color(255, 255, 255, 255));
                    float f = (fadeIn - 0.5f)/0.5f;
                    byte b = (byte)(255f * f);
                    batch.Draw(Images.LoadingScreen, bounds, new Color(255, 255, 255, (int)b));
                }
                else
                {
                    float f = fadeIn / 0.5f;
                    byte b = (byte)(255f * f);
                    batch.Draw(Images.BlankBlack, bounds, new Color(255, 255, 255, (int)b));
                }
            }
            // A value of 3 shows the loading screen on three Draw calls and starts the game on the
            // third.
            if (MoveOnNextRender > 0)
            {
                batch.Draw(Images.LoadingScreen, bounds, new Color(255, 255, 255, 255));
                MoveOnNextRender--;
                if (MoveOnNextRender == 0)
                {
                    G.TheGame.StartGame(G.TheGame.FinalChallengeLevel);
                }
            }

            batch.End();
        }
        
    }
}
