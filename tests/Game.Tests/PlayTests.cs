// Playing a level, through G and MainScreen as the game joins them, then the rules the
// play rests on. Level 1: car spawns at x 80, finish at x 576, floater and box on screen 1,
// follower on screen 2 (src/Content/Level).
using System.Collections.Generic;
using System.IO;
using Cars;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

/// <summary>
/// Shares the "Game" collection, so these tests never run at the same time as the menu tests on the
/// shared G statics.
/// </summary>
[Collection("Game")]
public class PlayTests
{
    /// <summary>
    /// A 60 fps frame; 200 steps of F make 3.33 s of game time.
    /// </summary>
    const float F = 1 / 60f;
    readonly GameFixture fx;

    public PlayTests(GameFixture fx) { this.fx = fx; }

    /// <summary>
    /// Both are re-read through G on every use, so after a restart they refer to the new screen
    /// state and the replacement car.
    /// </summary>
    static MainScreen M { get { return G.MainScreen; } }
    static Car Car { get { return G.MainScreen.PlayerCar; } }

    // A fresh save with every hint done, level started and the countdown over.
    void Play(int level)
    {
        G.BestTimes = new BestTimeInfo();
        G.BestTimes.HintsCompleted = G.TOTAL_HINTS;
        GameFixture.SetField(G.SoundManager, "lowVolumeTime", -1f);
        G.TheGame.StartGame(level);
        // 200 frames passes the countdown; LevelStartsWithCountdownThenTimeRuns shows it ending
        // between 120 and 240 frames.
        fx.Step(F, 200);
    }

    /// <summary>
    /// Walks the live dynamic-object list from its head through Next, keeping the objects of type
    /// T. Call it again after stepping, because the list changes.
    /// </summary>
    static List<T> Dynamic<T>() where T : DynamicObject
    {
        List<T> list = new List<T>();
        for (DynamicObject o = M.DynamicObjectListHead; o != null; o = o.Next)
            if (o is T) list.Add((T)o);
        return list;
    }

    /// <summary>
    /// Layer 0 of the level held by MainScreen's private LevelManager.
    /// </summary>
    static LevelLayer Layer { get { return GameFixture.Field<LevelManager>(M, "levels").TheLevel.Layers[0]; } }

    /// <summary>
    /// objectLists is an array of list heads; the inner loop skips null heads and follows each list
    /// through Next, collecting every Placement of type T.
    /// </summary>
    static List<T> Placed<T>() where T : Placement
    {
        List<T> list = new List<T>();
        foreach (Placement head in GameFixture.Field<Placement[]>(Layer, "objectLists"))
            for (Placement p = head; p != null; p = p.Next)
                if (p is T) list.Add((T)p);
        return list;
    }

    [Fact]
    public void LevelStartsWithCountdownThenTimeRuns()
    {
        fx.Do(() =>
        {
            // Starts without Play's wait. At 120 frames GoTimer is still 0 and the car has full
            // health; by 240 frames the clock has passed 0.5 s and the string without extras is
            // its whole seconds.
            G.BestTimes = new BestTimeInfo();
            G.BestTimes.HintsCompleted = G.TOTAL_HINTS;
            G.TheGame.StartGame(1);
            fx.Step(F, 120);
            Assert.Same(M, G.TheGame.CurrentScreen);
            Assert.Equal(0f, M.GoTimer);
            Assert.Equal(Car.Props.MaxHealth, GameFixture.Field<float>(Car, "health"));
            fx.Step(F, 120);
            Assert.True(M.GoTimer > 0.5f);
            Assert.Equal(((int)M.GoTimer).ToString(), M.TimeToStringNoExtra());
        });
    }

    [Fact]
    public void ThrottleDrivesJumpAndRocket()
    {
        fx.Do(() =>
        {
            Play(1);
            float x = Car.Position.X;
            // 90 frames of Right move the car more than 10 units. Space gives a Y velocity below
            // -10, while the falling test uses a larger Y for lower down.
            fx.Press(Keys.Right, 90);
            Assert.True(Car.Position.X > x + 10);

            fx.Press(Keys.Space);
            Assert.True(Car.Chasis.LinearVelocity.Y < -10);
            fx.Step(F, 30);
            // A second Space 30 frames after the jump lowers jumpTimer, and D adds a projectile.
            float timer = GameFixture.Field<float>(Car, "jumpTimer");
            fx.Press(Keys.Space);
            Assert.True(GameFixture.Field<float>(Car, "jumpTimer") < timer);

            fx.Press(Keys.D);
            Assert.NotEmpty(Dynamic<Projectile>());
        });
    }

    [Fact]
    public void EnemiesShootAndRocketsAndBoxesDestroyThem()
    {
        fx.Do(() =>
        {
            Play(1);
            List<Enemy> enemies = Placed<Enemy>();
            // Over 300 frames the loop watches for a projectile whose body collides with Cat2 and
            // for any loss of car health.
            Assert.Equal(2, enemies.Count);
            bool shot = false, hit = false;
            for (int i = 0; i < 300; i++)
            {
                fx.Step(F);
                foreach (Projectile p in Dynamic<Projectile>())
                {
                    Body b = GameFixture.Field<Body>(p, "controlBody");
                    shot |= b != null && (b.CollidesWith & Category.Cat2) != 0;
                }
                hit |= GameFixture.Field<float>(Car, "health") < Car.Props.MaxHealth;
            }
            Assert.True(shot && hit);

            EnemyBrainFloat floater = GameFixture.Field<EnemyBrainFloat>(enemies.Find(n => GameFixture.Field<EnemyBrain>(n, "brain") is EnemyBrainFloat), "brain");
            // The floater's endPos lies 8 units above its StartPos.
            Assert.Equal(new Vector2(0, -8), GameFixture.Field<Vector2>(floater, "endPos") - floater.StartPos);

            Enemy e = enemies[0];
            // Up to three rockets are fired straight down at 70 from 8 units above the first
            // enemy, each given 20 frames. The loop stops once the enemy's body is null.
            for (int i = 0; i < 3 && e.PhysicsBody != null; i++)
            {
                Projectile rocket = new Projectile();
                rocket.SetupAnimatable(Images.BulletAnims[0]);
                rocket.SetupProjectile(e.GetCentrePosition() - new Vector2(0, 8), new Vector2(0, 70), 25f, 1f, Projectile.FLAG_HITENEMY);
                M.AddDynamicObject(rocket);
                fx.Step(F, 20);
            }
            Assert.Null(e.PhysicsBody);

            Enemy e2 = enemies[1];
            // The box is placed 5 units above the second enemy, falling at 30. Within half a
            // second both bodies are gone and at least one AnimatableObject is in the dynamic
            // list.
            Physics box = Placed<Physics>()[0];
            box.PhysicsBody.Position = e2.Position - new Vector2(0, 5);
            box.PhysicsBody.LinearVelocity = new Vector2(0, 30);
            fx.Step(F, 30);
            Assert.Null(e2.PhysicsBody);
            Assert.Null(box.PhysicsBody);
            Assert.NotEmpty(Dynamic<AnimatableObject>());

            // Replays the level for intact enemies, then checks that Dead still clears the body
            // when brain is null.
            Play(1);
            Enemy brainless = Placed<Enemy>()[0];
            GameFixture.SetField(brainless, "brain", null);
            brainless.Dead();
            Assert.Null(brainless.PhysicsBody);
        });
    }

    [Fact]
    public void ScreensStreamedOutKeepTheirObjectsUntilAllScreensAreRemoved()
    {
        fx.Do(() =>
        {
            Play(1);
            LevelLayer layer = Layer;
            // Moving the streaming point 520 units ahead and back again leaves the count of placed
            // objects unchanged; only RemoveAllScreens empties every list.
            int placed = Placed<Placement>().Count;
            layer.CheckScreenAddRemove(Car.Position.X + 520);
            Assert.Equal(placed, Placed<Placement>().Count);
            layer.CheckScreenAddRemove(Car.Position.X);
            Assert.Equal(placed, Placed<Placement>().Count);
            layer.CheckScreenAddRemove(Car.Position.X + 520);
            layer.RemoveAllScreens();
            Assert.Empty(Placed<Placement>());

            // A minimal layer description with Supports objects set to False. The plain layer
            // reuses level 1's textures, collision and names, and after AddAllScreensToWorld and
            // RemoveAllScreens its first idxAddedToWorld flag must be false.
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "Layer screens", "Start", "_END_", "Collision category", "1", "Blend type", "0",
                "Colour", "255", "255", "255", "255", "Supports objects", "False" });
            LevelLayer plain = new LevelLayer(GameFixture.Field<Texture2D[]>(layer, "levelScreens"), GameFixture.Field<List<Vertices>[]>(layer, "collisionList"),
                GameFixture.Field<string[]>(layer, "screenNames"), GameFixture.Field<int>(layer, "numNames"), 1);
            plain.LoadLayer(file, "Level/Level01/");
            File.Delete(file);
            plain.AddAllScreensToWorld();
            plain.RemoveAllScreens();
            Assert.False(GameFixture.Field<bool[]>(plain, "idxAddedToWorld")[0]);
        });
    }

    [Fact]
    public void FallingBrokenWheelsAndNoEnergyRestartTheLevel()
    {
        fx.Do(() =>
        {
            Play(1);
            Car first = Car;
            // The chassis is put 5 units below PHYSICS_SCREEN_HEIGHT; within four frames a new car
            // replaces it and GoTimer is 0 again.
            first.Chasis.Position = new Vector2(100, G.GameSettings.PHYSICS_SCREEN_HEIGHT + 5);
            fx.Step(F, 4);
            Assert.NotSame(first, Car);
            Assert.Equal(0f, M.GoTimer);

            // The 200 frames between cases let the restarted level's countdown finish.
            fx.Step(F, 200);
            first = Car;
            Body wheel = GameFixture.Field<Body[]>(first, "wheels")[0];
            // The first wheel is pinned 20 units below the chassis each frame until the car is
            // replaced, for at most 60 frames.
            for (int i = 0; i < 60 && Car == first; i++)
            {
                wheel.Position = first.Chasis.Position + new Vector2(0, 20);
                fx.Step(F);
            }
            Assert.NotSame(first, Car);

            fx.Step(F, 200);
            first = Car;
            Projectile shot = new Projectile();
            // Three hits from a default Projectile use up the car, and it is replaced within four
            // frames.
            for (int i = 0; i < 3; i++) first.HitByProjectile(shot);
            fx.Step(F, 4);
            Assert.NotSame(first, Car);
        });
    }

    [Fact]
    public void PauseMenuContinuesRetriesAndExits()
    {
        fx.Do(() =>
        {
            Play(1);
            // Enter opens the retry popup and GoTimer holds still for 30 frames; Space on the
            // first option closes it.
            fx.Press(Keys.Enter);
            Assert.NotNull(GameFixture.Field<RetryPopup>(M, "retryPop"));
            float t = M.GoTimer;
            fx.Step(F, 30);
            Assert.Equal(t, M.GoTimer);
            fx.Press(Keys.Space);
            Assert.Null(GameFixture.Field<RetryPopup>(M, "retryPop"));

            Car first = Car;
            // Option 1 restarts with a new car. Option 2 shows the front screen as soon as Space
            // is pressed, with no step.
            fx.Press(Keys.Enter);
            fx.Press(Keys.Down);
            fx.Press(Keys.Space);
            fx.Step(F, 3);
            Assert.NotSame(first, Car);

            fx.Step(F, 200);
            fx.Press(Keys.Enter);
            fx.Press(Keys.Down);
            fx.Press(Keys.Down);
            fx.Press(Keys.Space);
            Assert.Same(G.FrontScreen, G.TheGame.CurrentScreen);
        });
    }

    [Fact]
    public void FinishShowsMedalSavesTimeUnlocksAndScores()
    {
        fx.Do(() =>
        {
            // A device is needed so the finish can save. Scores are replaced after Play so the
            // finish adds the only entry.
            G.StorageDevice = StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(PlayerIndex.One, null, null));
            Play(1);
            G.Scores = new TopScoreTable(1, 10);
            Assert.True(G.LevelScreen.IsIndexLocked(1));
            // 600 units ahead of the car, which spawns at 80, is past the finish at 576. Two
            // frames later the popup shows finished 3, the time and medal 3 are stored, row 1 is
            // unlocked and one score is listed.
            Car.Chasis.Position = new Vector2(M.PlayerCar.Position.X + 600, 40);
            fx.Step(F, 2);
            RetryPopup pop = GameFixture.Field<RetryPopup>(M, "retryPop");
            Assert.NotNull(pop);
            Assert.Equal(3, GameFixture.Field<int>(pop, "finished"));
            Assert.Equal(M.GoTimer, G.BestTimes.Times[0], 2);
            Assert.Equal(3, G.BestTimes.Medals[0]);
            Assert.False(G.LevelScreen.IsIndexLocked(1));
            Assert.Equal(1, G.Scores.getFullListSize(0));

            // With no button held on the pad, one direct Update keeps the same retry popup.
            GameFixture.SetField(XInputHelper.GamePads[G.ControllerIdx], "state", new GamePadState());
            M.Update(new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(F)), G.TheGame);
            Assert.Same(pop, GameFixture.Field<RetryPopup>(M, "retryPop"));

            // A separate BestTimeInfo loaded from storage shows the time and medal were written
            // out, not only set in memory.
            BestTimeInfo saved = new BestTimeInfo();
            saved.Load();
            Assert.Equal(G.BestTimes.Times[0], saved.Times[0]);
            Assert.Equal(3, saved.Medals[0]);
            G.StorageDevice = null;
        });
    }

    [Fact]
    public void HintPopupsShowOnFirstPlayAndCloseOnTheirButton()
    {
        fx.Do(() =>
        {
            // Without HintsCompleted preset, ten frames mark the first hint done.
            G.BestTimes = new BestTimeInfo();
            GameFixture.SetField(G.SoundManager, "lowVolumeTime", -1f);
            G.TheGame.StartGame(1);
            fx.Step(F, 10);
            Assert.Equal(1, G.BestTimes.HintsCompleted);
            fx.Step(F, 480);
            // After 480 more frames, HintsCompleted jumps to the first hint whose Type is not 13,
            // and the car is put one unit past that hint's Dist * 128f to open its popup.
            int popup = System.Array.FindIndex(G.Hints, h => h.Type != 13);
            G.BestTimes.HintsCompleted = popup;
            Car.Chasis.Position = new Vector2(G.Hints[popup].Dist * 128f + 1, 40);
            fx.Step(F, 2);
            Assert.NotNull(GameFixture.Field<HintPopup>(M, "hintPop"));
            // After 90 frames, two frames of Right close the popup and raise HintsCompleted by
            // one.
            fx.Step(F, 90);
            fx.Press(Keys.Right, 2);
            Assert.Null(GameFixture.Field<HintPopup>(M, "hintPop"));
            Assert.Equal(popup + 1, G.BestTimes.HintsCompleted);
        });
    }

    [Fact]
    public void LevelTwoPlaysWithItsOwnCar()
    {
        fx.Do(() =>
        {
            Play(1);
            // Width of level 1's collision texture; a different width after Play(2) shows level 2
            // built a different car.
            int width1 = GameFixture.Field<Texture2D>(Car, "CollisionTexture").Width;
            Play(2);
            Assert.Equal(2, M.ThisLevel);
            Assert.NotEqual(width1, GameFixture.Field<Texture2D>(Car, "CollisionTexture").Width);
            float x = Car.Position.X;
            fx.Press(Keys.Right, 60);
            Assert.True(Car.Position.X > x + 5);
        });
    }

    /// <summary>
    /// MedalTimes[2] plus 0 gives medal 2, not 3, so the limit is exclusive. Plus 15 gives 1 and
    /// plus 30 gives 0.
    /// </summary>
    [Theory]
    [InlineData(0f, 2)]
    [InlineData(15f, 1)]
    [InlineData(30f, 0)]
    public void MedalNeedsATimeStrictlyBelowItsLimit(float overGold, int medal)
    {
        fx.Do(() =>
        {
            Play(1);
            Level level = GameFixture.Field<LevelManager>(M, "levels").TheLevel;
            GameFixture.SetField(M, "goTimer", level.MedalTimes[2] + overGold);
            M.FinishedTrack();
            Assert.Equal(medal, G.BestTimes.Medals[0]);
        });
    }

    [Fact]
    public void SetLevelResultKeepsTheBetterTimeAndMedal()
    {
        fx.Do(() =>
        {
            G.BestTimes = new BestTimeInfo();
            // 40 s with medal 1 returns true. 50 s with medal 2 returns false but still raises the
            // medal to 2. 30 s with medal 0 returns true, takes the time and keeps medal 2.
            Assert.True(G.TheGame.SetLevelResult(1, 40f, 1));
            Assert.False(G.TheGame.SetLevelResult(1, 50f, 2));
            Assert.Equal(40f, G.BestTimes.Times[1]);
            Assert.Equal(2, G.BestTimes.Medals[1]);
            Assert.True(G.TheGame.SetLevelResult(1, 30f, 0));
            Assert.Equal(30f, G.BestTimes.Times[1]);
            Assert.Equal(2, G.BestTimes.Medals[1]);
        });
    }

    [Fact]
    public void SelfRightTorqueTurnsTheCarBackByTheTiltPastTheCutoff()
    {
        fx.Do(() =>
        {
            Play(1);
            CarProperties p = Car.Props;
            // SelfRightTimeFull 0 gives full strength at once. A tilt 0.2 past SelfRightCutoff
            // each way gives torque -side * 0.1, which is 0.5 * 0.2 against the tilt.
            p.RotationControlType = 0;
            p.SelfRightTimeFull = 0f;
            p.SelfRightStrength = 0.5f;
            foreach (float side in new[] { 1f, -1f })
            {
                // Torque is cleared by field before each side so the second reading is not added
                // to the first.
                GameFixture.SetField(Car.Chasis, "Torque", 0f);
                Car.Chasis.Rotation = side * (p.SelfRightCutoff + 0.2f);
                Car.SelfRight(F);
                Assert.Equal(-side * 0.1f, GameFixture.Field<float>(Car.Chasis, "Torque"), 4);
            }
        });
    }

    [Fact]
    public void ThrottleMapInterpolatesBetweenPoints()
    {
        fx.Do(() =>
        {
            Play(1);
            // Car01's map: (-1,-0.5) (0,0) (0.5,0.8) (1,1)
            Assert.Equal(0.4f, Car.MapThrottleToDrive(0.25f), 4);
            Assert.Equal(0.9f, Car.MapThrottleToDrive(0.75f), 4);
            Assert.Equal(-0.25f, Car.MapThrottleToDrive(-0.5f), 4);
            Assert.Equal(-0.5f, Car.MapThrottleToDrive(-3f), 4);
            Assert.Equal(1f, Car.MapThrottleToDrive(3f), 4);
        });
    }

    [Fact]
    public void UpdateHintsStepsPastEarlierLevelsOnlyAtVoiceHints()
    {
        fx.Do(() =>
        {
            // Hints and TOTAL_HINTS are shared statics, replaced by a three-entry list while level
            // 2 plays and restored in finally.
            Hintinfo[] hints = G.Hints;
            int total = G.TOTAL_HINTS;
            try
            {
                Play(2);
                G.Hints = new[] { new Hintinfo { Level = 1, Type = 13 }, new Hintinfo { Level = 2, Type = 13 }, new Hintinfo { Level = 2, Type = 0 } };
                G.TOTAL_HINTS = 3;
                G.BestTimes.HintsCompleted = 0;
                // With hint 0 a level-1 Type 13 hint, UpdateHints does not advance and sets
                // bWronghintPlayed.
                M.UpdateHints();
                Assert.Equal(0, G.BestTimes.HintsCompleted);
                Assert.True(GameFixture.Field<bool>(M, "bWronghintPlayed"));
                Assert.Null(GameFixture.Field<HintPopup>(M, "hintPop"));

                // Once hint 0 is Type 0, it neither sets the flag nor opens a popup. Started from
                // 1, the level-2 Type 13 hint moves the count to 2.
                G.Hints[0].Type = 0;
                GameFixture.SetField(M, "bWronghintPlayed", false);
                M.UpdateHints();
                Assert.False(GameFixture.Field<bool>(M, "bWronghintPlayed"));
                Assert.Null(GameFixture.Field<HintPopup>(M, "hintPop"));

                G.BestTimes.HintsCompleted = 1;
                M.UpdateHints();
                Assert.Equal(2, G.BestTimes.HintsCompleted);
            }
            finally
            {
                G.Hints = hints;
                G.TOTAL_HINTS = total;
            }
        });
    }

    [Fact]
    public void ObjectRemovingItselfWhileUpdatingLeavesTheRestInTheList()
    {
        fx.Do(() =>
        {
            Play(1);
            // The list is emptied first. The head afterwards is the last object added, so the list
            // runs first, middle, last.
            GameFixture.SetField(M, "dynamicObjectListHead", null);
            DynamicObject last = new DynamicObject { LifeSpan = 5f };
            DynamicObject middle = new DynamicObject { LifeSpan = 0.01f };
            DynamicObject first = new DynamicObject { LifeSpan = 5f };
            M.AddDynamicObject(last);
            M.AddDynamicObject(middle);
            M.AddDynamicObject(first);
            // One 0.1 s update removes middle, whose life is 0.01 s. The links then join first and
            // last directly, middle's Next is cleared, and last still loses its 0.1 s.
            M.UpdateDynamicObjects(new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(0.1)));
            Assert.Same(first, M.DynamicObjectListHead);
            Assert.Same(last, first.Next);
            Assert.Same(first, last.Previous);
            Assert.Null(middle.Next);
            Assert.Equal(4.9f, last.LifeSpan, 4);
        });
    }
}
