// Shared by every game test: one G for the whole run, started once (graphics device, content,
// screens) on its own thread, and stepped by hand. A test class joins with [Collection("Game")]
// and a GameFixture constructor argument, and runs all game code inside fx.Do(() => ...):
//   fx.Step(seconds, frames)  runs G's Update and Draw with that frame time;
//   fx.Press(Keys.Enter, n)   holds a key as controller One for n frames, 1 by default (keys: stubs/Pad);
//   fx.Show(screen)           makes a screen current;  Field/SetField reach a private field.
// Saves go to a temporary data folder.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Cars;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }

public class TestGame : G
{
    TimeSpan total;

    public void Step(float seconds)
    {
        total += TimeSpan.FromSeconds(seconds);
        GameTime time = new GameTime(total, TimeSpan.FromSeconds(seconds));
        Update(time);
        Draw(time);
    }

    public void Show(Screen screen)
    {
        currentScreen = screen;
    }
}

public sealed class GameFixture : IDisposable
{
    readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
    readonly List<Keys> keys;
    readonly string dataFolder = Directory.CreateTempSubdirectory("gametests").FullName;
    public TestGame Game;

    public GameFixture()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder);
        new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true }.Start();
        Do(() =>
        {
            Game = new TestGame();
            G.TheGame = Game;
            Game.RunOneFrame();
        });
        keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
    }

    public void Do(Action action)
    {
        Exception error = null;
        ManualResetEventSlim done = new ManualResetEventSlim();
        work.Add(() => { try { action(); } catch (Exception e) { error = e; } done.Set(); });
        done.Wait();
        if (error != null) ExceptionDispatchInfo.Throw(error);
    }

    public void Step(float seconds, int frames = 1)
    {
        for (int i = 0; i < frames; i++) Game.Step(seconds);
    }

    public void Press(Keys key, int frames = 1)
    {
        keys.Add(key);
        Step(1 / 60f, frames);
        keys.Remove(key);
        Step(0.3f);
    }

    public void Show(Screen screen)
    {
        Game.Show(screen);
    }

    public static T Field<T>(object obj, string name)
    {
        return (T)FindField(obj, name).GetValue(obj);
    }

    public static void SetField(object obj, string name, object value)
    {
        FindField(obj, name).SetValue(obj, value);
    }

    static FieldInfo FindField(object obj, string name)
    {
        for (Type t = obj.GetType(); ; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            if (f != null) return f;
        }
    }

    public void Dispose()
    {
        work.CompleteAdding();
        Directory.Delete(dataFolder, true);
    }
}
