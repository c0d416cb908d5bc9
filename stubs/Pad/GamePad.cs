// Stands in for a game controller: forwards to MonoGame's GamePad, and when controller One has no
// pad connected, builds a connected pad state for it from the keyboard. Being in namespace Cars,
// it takes precedence over Microsoft.Xna.Framework.Input.GamePad inside the game.
//   Arrows: left stick and DPad     W/A/S/D: right stick (fires)
//   Space: A   Escape: B   X: X   Enter: Start   Backspace: Back
//   Q: left trigger   E: right trigger
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Cars
{
    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            GamePadState state = Microsoft.Xna.Framework.Input.GamePad.GetState(playerIndex);
            if (state.IsConnected || playerIndex != PlayerIndex.One)
                return state;
            return FromKeyboard(Keyboard.GetState());
        }

        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            return Microsoft.Xna.Framework.Input.GamePad.SetVibration(playerIndex, leftMotor, rightMotor);
        }

        static GamePadState FromKeyboard(KeyboardState keys)
        {
            Buttons buttons = 0;
            if (keys.IsKeyDown(Keys.Space)) buttons |= Buttons.A;
            if (keys.IsKeyDown(Keys.Escape)) buttons |= Buttons.B;
            if (keys.IsKeyDown(Keys.X)) buttons |= Buttons.X;
            if (keys.IsKeyDown(Keys.Enter)) buttons |= Buttons.Start;
            if (keys.IsKeyDown(Keys.Back)) buttons |= Buttons.Back;

            Vector2 left = Axes(keys, Keys.Left, Keys.Right, Keys.Down, Keys.Up);
            Vector2 right = Axes(keys, Keys.A, Keys.D, Keys.S, Keys.W);

            return new GamePadState(
                new GamePadThumbSticks(left, right),
                new GamePadTriggers(keys.IsKeyDown(Keys.Q) ? 1f : 0f, keys.IsKeyDown(Keys.E) ? 1f : 0f),
                new GamePadButtons(buttons),
                new GamePadDPad(Down(keys, Keys.Up), Down(keys, Keys.Down), Down(keys, Keys.Left), Down(keys, Keys.Right)));
        }

        /// <summary>
        /// X from the left/right keys, Y from the down/up keys; up is positive as on a stick.
        /// </summary>
        static Vector2 Axes(KeyboardState keys, Keys left, Keys right, Keys down, Keys up)
        {
            return new Vector2(
                (keys.IsKeyDown(right) ? 1f : 0f) - (keys.IsKeyDown(left) ? 1f : 0f),
                (keys.IsKeyDown(up) ? 1f : 0f) - (keys.IsKeyDown(down) ? 1f : 0f));
        }

        static ButtonState Down(KeyboardState keys, Keys key)
        {
            return keys.IsKeyDown(key) ? ButtonState.Pressed : ButtonState.Released;
        }
    }
}
