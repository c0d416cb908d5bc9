/*
 * A TextPopup that draws a title and its lines, highlights the selected line, and moves that
 * selection with the left thumbstick. PassThumbStick uses moveTimer to limit movement, so a held
 * stick steps once every 0.2 seconds, wrapping at both ends of numSelections. It then forwards the
 * input to nextPopup. Render stacks the title and lines downward by adding to yPos, then draws the
 * buttons and any next popup after them. numSelections is set separately from NumLines, and Render
 * compares currentSelected with the raw line index.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cars
{
    public class SelectionPopup : TextPopup
    {
        protected string title;
        protected int currentSelected;
        protected float moveTimer;
        protected int numSelections;

        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public int CurrentSelected
        {
            get { return currentSelected; }
            set { currentSelected = value; }
        }
        public int NumSelections
        {
            get { return numSelections; }
            set { numSelections = value; }
        }
        public SelectionPopup()
        {
            currentSelected = 0;
            moveTimer = 0;
            numSelections = 0;
        }
        public override bool PassThumbStick(float X, float Y, bool bRight, GameTime gameTime)
        {
            if (!bRight)
            {
                // While the timer is positive, stick input is ignored and the frame time is
                // subtracted. At 60 fps, 0.2 seconds lasts about 12 frames.
                if (moveTimer > 0)
                {
                    float secs = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    moveTimer -= secs;
                }
                else
                {
                    float amountY = Math.Abs(Y);

                    // Dead zone of 0.5. A positive Y decrements the index, moving up the list; a
                    // negative Y increments it.
                    if (amountY > 0.5f)
                    {
                        if (Y > 0)
                        {
                            currentSelected--;
                            moveTimer = 0.2f;

                            // Wraps to the last entry. With 3 selections, moving up from 0 gives
                            // 2. With 0 selections it gives -1.
                            if (currentSelected < 0)
                                currentSelected = numSelections - 1;
                        }
                        else
                        {
                            currentSelected++;
                            moveTimer = 0.2f;

                            // Wraps to the first entry. With 3 selections, moving down from 2
                            // gives 0.
                            if (currentSelected >= numSelections)
                                currentSelected = 0;
                        }
                    }
                }
            }

            // Pass to next screen if needed. Last one should be the screen keyboard.
            if (nextPopup != null && nextPopup.PassThumbStick(X, Y, bRight, gameTime) == false)
                return false;

            // Reached only if there is no next popup or the next popup accepted the input; a false
            // from nextPopup is returned instead.
            return true;
        }
        public override void Render(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Vector2 origin = new Vector2(0, 0);
            // The title sits 20 pixels below the popup's top edge. The first line starts one title
            // line height plus 20 pixels further down.
            int yPos = Rectangle.Y + 20;

            // Draw title

            Vector2 textPos = new Vector2(Rectangle.X + 20, yPos);

            if (title != null)
                spriteBatch.DrawString(Images.FontMenuTitle, title, textPos, Color.Black, 0, origin, 1.0f, SpriteEffects.None, 0.5f);

            // Main screen menus add an extrs gap.
            yPos += (Images.FontMenuTitle.LineSpacing + 20);

            for (int i = 0; i < NumLines; i++)
            {
                // Blank lines take a single line height
                if (lines[i] == null)
                {
                    // A blank line skips the highlight check, so selecting its index shows no box.
                    yPos += Images.FontMenu.LineSpacing;
                    continue;
                }

                // Extra gap for sub menu items.
                if ((lineFlags[i] & TextLineFlag_Title) != 0)
                    yPos += 10;

                textPos = new Vector2(Rectangle.X + 20, yPos);

                if ((lineFlags[i] & TextLineFlag_Title) != 0)
                    spriteBatch.DrawString(Images.FontMenuTitle, lines[i], textPos, Color.Black, 0, origin, 1, SpriteEffects.None, 0.5f);
                else
                    spriteBatch.DrawString(Images.FontMenu, lines[i], textPos, Color.Black, 0, origin, 1, SpriteEffects.None, 0.5f);

                // Draw selection box over current line.
                if (currentSelected == i)
                {
                    // The box leaves a 20-pixel margin on each side and is one FontMenu line tall,
                    // even for title-flagged lines drawn in the larger font.
                    Rectangle blockRect = new Rectangle(Rectangle.X + 20, yPos, Rectangle.Width - 40, Images.FontMenu.LineSpacing);

                    spriteBatch.Draw(Images.SelectedImage, blockRect, new Color(255, 0, 0, 128));
                }

                // Each drawn line moves down by the menu font's line spacing plus 5 pixels.
                yPos += (Images.FontMenu.LineSpacing + 5);
            }

            RenderButtons(spriteBatch, gameTime);

            // Get the next popup if there is one.
            if (nextPopup != null)
                nextPopup.Render(spriteBatch, gameTime);
        }
    }
}
