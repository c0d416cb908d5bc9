/*
 * An on-screen prompt that forwards a click to a Messenger and can draw an image. Clicked passes
 * the button's type and owner to MessageTo.ButtonClicked, unless the timer is still running or no
 * target is set. Render counts that timer down by each frame's elapsed seconds and draws nothing
 * while it runs. Once the timer has run out, only the Image type draws its picture. Next holds a
 * link to another button, which this class never follows.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cars
{
    public class Button
    {
        // so, in the settings array for a state, you can set up?  idx of the state the button requires, button type
        // whether or not the button requires the state to be limited
       


        public const int ButtonType_A = 0;
        /// <summary>
        /// Among these values, only ImageTimer and Image change what Render does; Clicked passes
        /// any of them on unchanged.
        /// </summary>
        public const int ButtonType_LeftStick = 1;
        public const int ButtonType_RightStick = 2;
        public const int ButtonType_B = 3;
        public const int ButtonType_Start = 4;
        public const int ButtonType_Y = 5;
        public const int ButtonType_ImageTimer = 6;
        public const int ButtonType_Image = 7;
        public const int ButtonType_X = 8;
        public const int ButtonType_RGB = 9;
        public const int ButtonType_RG = 10;
        public const int ButtonType_RB = 11;
        public const int ButtonType_GB = 12;
        public const int ButtonType_VOICE = 13;
        public const int ButtonType_Triggers = 14;

       
        int type;
        /// <summary>
        /// Seconds the button stays inactive. It is counted down only in Render, so a button that
        /// is not rendered keeps its delay.
        /// </summary>
        float timer;
        Vector2 position;

        Button next;

        /// <summary>
        /// The receiver of clicks; while it is null, Clicked does nothing.
        /// </summary>
        Messenger messageTo;
        Messenger owner;

        Texture2D image;


        public int Type
        {
            get { return type; }
            set { type = value; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Texture2D Image
        {
            get { return image; }
            set { image = value; }
        }

        public Button Next
        {
            get { return next; }
            set { next = value; }
        }

        public Messenger MessageTo
        {
            get { return messageTo; }
            set { messageTo = value; }
        }

        public Messenger Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public float Timer
        {
            get { return timer; }
            set { timer = value; }
        }




         /// <summary>
         /// The button starts as type A with no delay, at (100, 100), with no link, target or
         /// image.
         /// </summary>
         public Button(Messenger own)
        {
            type = ButtonType_A;
            timer = 0;
            position = new Vector2(100, 100);
            next = null;
            owner = own;
        }


        public void Clicked()
        {
            // A click during the delay is ignored, not queued.
            if (timer > 0)
                return;

            if( MessageTo != null)
                MessageTo.ButtonClicked(type, owner);
        }


        public void Render(SpriteBatch spriteBatch, Messenger ClickFrom, GameTime gameTime)
        {
            float time = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // At 60 fps, a timer of 0.5 s runs out after about 30 frames; the last step can leave
            // it below zero, which counts as expired. Nothing is drawn on that last frame either.
            if (timer > 0)
            {
                timer -= time;
                return;
            }

            switch (type)
            {
                // ImageTimer draws nothing even after its delay, and the types without a case draw
                // nothing here.
                case ButtonType_ImageTimer:
                    return;
                case ButtonType_Image:
                    // Draws the image tinted light grey at 200 of 255 alpha, so it is partly
                    // see-through.
                    spriteBatch.Draw(image, position, new Color(180, 180, 180, 200));
                    break;
            }
        }


    }
}
