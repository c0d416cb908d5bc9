/*
 * Tracks one controller between frames so callers can ask about new presses rather than held
 * buttons. Update must run once per frame: it moves the previous snapshot into lastState and reads
 * a fresh one. Each *Pressed property compares the two snapshots. Stick values come straight from
 * the latest snapshot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Cars
{
    /// <summary>
    /// One controller's state. Each *Pressed is true only on the update where its button went
    /// down.
    /// </summary>
    public class GamePadHelper
    {
        PlayerIndex player;
        GamePadState state;
        GamePadState lastState;

        public GamePadHelper(PlayerIndex player)
        {
            this.player = player;
        }

        public void Update(Game game)
        {
            // Before the first Update both snapshots are defaults with all buttons up. After it,
            // lastState is still that default, so a button already held then reads as pressed
            // once.
            lastState = state;
            state = GamePad.GetState(player);
        }

        public bool IsConnected()
        {
            return state.IsConnected;
        }

        public float ThumbStickLeftX { get { return state.ThumbSticks.Left.X; } }
        public float ThumbStickLeftY { get { return state.ThumbSticks.Left.Y; } }
        public float ThumbStickRightX { get { return state.ThumbSticks.Right.X; } }
        public float ThumbStickRightY { get { return state.ThumbSticks.Right.Y; } }

        public bool APressed { get { return Pressed(Buttons.A); } }
        public bool BPressed { get { return Pressed(Buttons.B); } }
        public bool XPressed { get { return Pressed(Buttons.X); } }
        public bool StartPressed { get { return Pressed(Buttons.Start); } }
        public bool UpPressed { get { return Pressed(Buttons.DPadUp); } }
        public bool DownPressed { get { return Pressed(Buttons.DPadDown); } }
        public bool LeftTriggerPressed { get { return Pressed(Buttons.LeftTrigger); } }
        public bool RightTriggerPressed { get { return Pressed(Buttons.RightTrigger); } }

        bool Pressed(Buttons button)
        {
            // A button held across two updates gives false; it reports true again only after being
            // released and pressed anew.
            return state.IsButtonDown(button) && lastState.IsButtonUp(button);
        }
    }
}
