/*
 * A popup is a screen region with its own singly linked list of buttons and a link to a next
 * popup, forming a chain. Render, Update, button presses and thumbstick moves enter at the head
 * and are passed down the chain, so later popups draw after earlier ones and only get input that
 * earlier ones left unhandled. Within one popup, buttons stay in the order they were added, which
 * is also the order they render and the order checked for a matching input.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Cars
{
    public class Popup : Messenger
    {
        protected Rectangle rectangle;
        protected Popup nextPopup;  // Used for popups at the end of the list
        /// <summary>
        /// PreviousPopup is only stored here; no method in this class reads it.
        /// </summary>
        protected Popup previousPopup;  // Lets me go back
        protected Button buttonList;

        public Popup NextPopup
        {
            set { nextPopup = value; }
            get { return nextPopup; }
        }
        public Popup PreviousPopup
        {
            set { previousPopup = value; }
            get { return previousPopup; }
        }

        public Button ButtonList
        {
            set { buttonList = value; }
            get { return buttonList; }
        }

        public Rectangle Rectangle
        {
            get { return rectangle; }
            set { rectangle = value; }
        }

 


        public Popup()
        {
            nextPopup = null;
            previousPopup = null;
            buttonList = null;
        }
        // To go along with the use of rectangle :(
        public void SetHeight(int h)
        {
            rectangle.Height = h;
        }
        public void SetX(int x)
        {
            rectangle.X = x;
        }
        public void SetY(int y)
        {
            rectangle.Y = y;
        }
        public void SetWidth(int w)
        {
            rectangle.Width = w;
        }


        /// <summary>
        /// Unlinks but, either by moving the head on or by pointing its predecessor past it, and
        /// clears but.Next so the removed button keeps no link into the list.
        /// </summary>
        public void RemoveButton(Button but)
        {
            if (buttonList == but)
            {
                buttonList = but.Next;
                but.Next = null;
                return;
            }
            for (Button current = buttonList; current.Next != null; current = current.Next)
            {
                if (current.Next == but)
                {
                    current.Next = but.Next;
                    but.Next = null;
                    return;
                }
            }
        }

        public void RemoveNonImageButtons()
        {
            Button current = buttonList;
            while (current != null)
            {
                // Next is read before removal because RemoveButton sets current.Next to null,
                // which would end the walk after the first removed button.
                Button next = current.Next;
                // Buttons of type ButtonType_Image stay; these are the inline icons made by
                // AddTextFrom.
                if(current.Type != Button.ButtonType_Image)
                {
                    RemoveButton(current);
                }
                current = next;
            }
        }
        public void RemoveAllButtons()
        {
            Button current = buttonList;
            while (current != null)
            {
                Button next = current.Next;
                RemoveButton(current);
                current = next;
            }
        }

        /// <summary>
        /// Walks to the tail and appends, so buttons added first are rendered first and win when
        /// two share a type in PassButtonPress.
        /// </summary>
        public void AddButton(Button but)
        {
            if (buttonList == null)
            {
                buttonList = but;
            }
            else
            {
                Button current;
                for (current = buttonList; current.Next != null; current = current.Next)
                { }
                current.Next = but;
            }
        }

        /// <summary>
        /// Insets the popup by the margins on every side: on a 1280 by 720 screen, margins 100 and
        /// 50 give a rectangle at (100, 50) sized 1080 by 620.
        /// </summary>
        public virtual void SetCentreAndMargin(int xmargin, int ymargin)
        {
            Rectangle = new Rectangle(xmargin,ymargin,(int)G.GameSettings.GRAPHICS_SCREEN_WIDTH - 2 * xmargin, (int)G.GameSettings.GRAPHICS_SCREEN_HEIGHT - 2 * ymargin);
        }

        public void RenderButtons(SpriteBatch spriteBatch, GameTime gameTime)
        {
            for (Button current = buttonList; current != null; current = current.Next)
            {
                current.Render(spriteBatch, this, gameTime);
            }
        }

        public void DrawBorder(SpriteBatch spriteBatch, int width, Rectangle rectangle)
        {
            Rectangle top = new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, width);
        }

 
        /// <summary>
        /// Returns false when a button on this popup, or a later popup in the chain, handles the
        /// press.
        /// </summary>
        public virtual bool PassButtonPress(int button, GameTime gameTime)
        {
            // A button matches when its Type equals the button code; only the first match is
            // clicked, and the press goes no further down the chain.
            for (Button current = buttonList; current != null; current = current.Next)
            {
                if (current.Type == button)
                {
                    current.Clicked();
                    return false;
                }
            }
            if (null != nextPopup)
            {
                if (!nextPopup.PassButtonPress(button, gameTime))
                    return false;
            }
            return true;
        }

        public virtual bool PassThumbStick(float X, float Y, bool bRight, GameTime gameTime)
        {
            // A stick counts as pushed only when its deflection exceeds 0.4: (0.3, 0.3) gives
            // about 0.42 and can match, while (0.3, 0.2) gives about 0.36 and only forwards the
            // values down the chain.
            float dist = (float)Math.Sqrt(X * X + Y * Y);
            if (dist > 0.4f)
            {
                int type = Button.ButtonType_LeftStick;
                if (bRight)
                    type = Button.ButtonType_RightStick;

                for (Button current = buttonList; current != null; current = current.Next)
                {
                    if (current.Type == type)
                    {
                        current.Clicked();
                        return false;
                    }
                }
            }
            if (null != nextPopup)
            {
                // As in PassButtonPress, the next popup's false result is passed on.
                if (!nextPopup.PassThumbStick(X, Y, bRight, gameTime))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The base draws nothing of its own; TextPopup draws itself and then calls this, so the
        /// next popup is painted on top.
        /// </summary>
        public virtual void Render(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (nextPopup != null)
            {
                nextPopup.Render(spriteBatch, gameTime);
            }
        }

        /// <summary>
        /// Forwards the update down the chain; this popup itself keeps no per-frame state.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (nextPopup != null)
            {
                nextPopup.Update(gameTime);
            }
        }
    }
}
