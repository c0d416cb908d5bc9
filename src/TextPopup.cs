/*
 * A popup that shows a fixed number of text rows, word-wrapped to its rectangle, with rows flagged
 * as titles drawn in the larger title font and given extra spacing. Callers set the rectangle,
 * call SetNumberOfLines, set any flags, then fill rows with AddText or AddTextFrom; Render then
 * draws the rows top to bottom, its buttons, and the rest of the popup chain. AddTextFrom also
 * turns controller tokens into inline image buttons, tracking each row's y position with the same
 * spacing rules Render uses so the icons land on their rows.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Cars
{
    public class TextPopup : Popup
    {
        /// <summary>
        /// One entry per row; a null entry is a blank row that still takes up space when drawn.
        /// </summary>
        protected string[] lines;
        protected int[] lineFlags;
        protected  int numLines;
        protected int textPopupFlags;
        protected int gapAtEnd;
        private Color textColor;
        /// <summary>
        /// TextLineFlag_Title is a per-row bit in lineFlags, while the TextPopupFlags values are
        /// bits of textPopupFlags, so they can share the value 1.
        /// </summary>
        public static int TextLineFlag_Title = 1;
        public static int TextPopupFlags_NoBackGround = 1;
        public static int TextPopupFlags_NoBorder = 2;
        public static int TextPopupFlags_SelectionSpacing = 4;

        public Color TextColor
        {
            set { textColor = value; }
            get { return textColor; }
        }

       
        public string[] Lines
        {
            get { return lines;}
        }
 
        public int[] LineFlags
        {
            get { return lineFlags; }
        }
        public int NumLines
        {
            get { return numLines; }
        }
        public int TextPopupFlags
        {
            get { return textPopupFlags; }
            set { textPopupFlags = value; }
        }
        public int GapAtEnd
        {
            get { return gapAtEnd; }
            set { gapAtEnd = value; }
        }

        /// <summary>
        /// Text is drawn white unless TextColor is set.
        /// </summary>
        public TextPopup() 
        {
            numLines = 0;
            gapAtEnd = 0;
            textColor = Color.White; 
        }
 
        /// <summary>
        /// Replaces both arrays, dropping any earlier text and flags, so it must come before flags
        /// are set and before either Add method is called.
        /// </summary>
        public void SetNumberOfLines(int no)
        {
            lines = new string[no];
            lineFlags = new int[no];
            numLines = no;
        }

        /// <summary>
        /// Fills rows from startLine by greedy word wrap: words are added with a trailing space
        /// until the next word would push the measured size past maxWidth minus gapAtEnd, then a
        /// new row starts. The font is chosen once from startLine's flag and used for every
        /// continuation row.
        /// </summary>
        public void AddText(string l, int startLine)
        {
            // Firstly split up
            int maxWidth = rectangle.Width - 40;
            int currentLine = startLine;
            lines[currentLine] = String.Empty;

            SpriteFont font = Images.FontHint;
            if ((lineFlags[currentLine] & TextLineFlag_Title) != 0)
                font = Images.FontMenuTitle;

            string[] words = l.Split(' ');
            foreach (string word in words)
            {
 
                // The test is the length of the measured size vector, which grows with both width
                // and height; with a 600-wide rectangle and no gap the limit is 560.
                if (font.MeasureString(lines[currentLine] + word).Length() > (maxWidth - gapAtEnd))
                {
                    currentLine++;
                    // Words that do not fit in the last row are dropped.
                    if (currentLine >= numLines)
                        break;
                    lines[currentLine] = String.Empty;
                }
                lines[currentLine] = lines[currentLine]  + word + ' ';

            }
         }

        /// <summary>
        /// Reads a text file into rows from startLine after discarding skipLines file lines, and
        /// each file line begins a new row. With bWrap, long lines wrap over several rows and the
        /// tokens (A), (B), (X), (Y) and (START) become image buttons; without it, a file line
        /// stays on one row.
        /// </summary>
        public void AddTextFrom(string fileName, int startLine, int skipLines, bool bWrap)
        {
            // Firstly split up
            int maxWidth = rectangle.Width - 40;

            using (StreamReader sr = new StreamReader(fileName))
            {
                for (int i = 0; i < skipLines; i++)
                    sr.ReadLine(); // Discarded

                //Skip through number of lines to get to position
                int lineOffset = rectangle.Y + 18;

                // Replays the row spacing of the rows above startLine so lineOffset reaches
                // startLine's top; it starts at Y plus 18, two pixels above where Render starts
                // drawing text.
                for (int i = 0; i < startLine; i++)
                {

                    if ((lineFlags[i] & TextLineFlag_Title) != 0)
                    {
                        lineOffset += Images.FontMenuTitle.LineSpacing + 5;
                        if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                        {
                            lineOffset += 15;  // Moar!
                        }

                    }
                    else
                    {
                        lineOffset += Images.FontHint.LineSpacing;
                        if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                        {
                            lineOffset += 5;  // Moar!
                        }
                    }
                }

                int currentLine = startLine;
                while (!sr.EndOfStream)
                {
                    if (currentLine >= numLines)
                        break;
                    
                    string l = sr.ReadLine();
                    lines[currentLine] = String.Empty;

                    // The font comes from the flag of the row this file line starts on and is kept
                    // for its wrapped continuation rows.
                    SpriteFont font = Images.FontHint;
                    if ((lineFlags[currentLine] & TextLineFlag_Title) != 0)
                        font = Images.FontMenuTitle;

                    string[] words = l.Split(' ');
                    if (bWrap)
                    {
                        // Expand it out, go through the line by line and create image buttons so no line breaks
                        foreach (string word in words)
                        {
                            Vector2 testSize = font.MeasureString(lines[currentLine] + word);

                            if (testSize.Length() > (maxWidth - gapAtEnd))
                            {
                                // Jump down if necessary

                                if ((lineFlags[currentLine] & TextLineFlag_Title) != 0)
                                {
                                    // Moving to a new row adds the spacing of the row being left,
                                    // by the same rules as Render, so later icons on this file
                                    // line get the right y.
                                    lineOffset += Images.FontMenuTitle.LineSpacing + 5;
                                    if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                                    {
                                        lineOffset += 15;  // Moar!
                                    }

                                }
                                else
                                {
                                    lineOffset += Images.FontHint.LineSpacing;
                                    if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                                    {
                                        lineOffset += 5;  // Moar!
                                    }
                                }
                               
                                currentLine++;
                                // Running out of rows ends the whole method, not just this file
                                // line; the using block still closes the reader.
                                if (currentLine >= numLines)
                                    return;
                                lines[currentLine] = String.Empty;
                            }
                            // Is it a button?
                            if (word == "(A)" ||
                                word == "(B)" ||
                                word == "(X)" ||
                                word == "(Y)" ||
                                word == "(START)")
                            {
                                // The icon's x is the popup's left edge plus 13 plus the width of
                                // the row so far, and its y is the row's lineOffset.
                                float ofx = rectangle.X + 13 + font.MeasureString(lines[currentLine]).Length();
                                Button but = new Button(this);
                                but.Type = Button.ButtonType_Image;
                                if (word == "(A)")
                                    but.Image = Images.ButtonA;
                                else if (word == "(B)")
                                    but.Image = Images.ButtonB;
                                else if (word == "(X)")
                                    but.Image = Images.ButtonX;
                                AddButton(but);
                                but.Position = new Vector2(ofx, lineOffset);
                                // Four spaces hold the gap in the text where the icon is drawn.
                                lines[currentLine] = lines[currentLine] + "    ";
                            }
                            else
                            {
                                lines[currentLine] = lines[currentLine] + word + ' ';
                            }
                        }
                    }
                    else
                    {
                        // Don't wrap lines
                        foreach (string word in words)
                        {
                            // Each word is tested on its own, so a word that would overflow is
                            // skipped while a shorter word after it can still be added.
                            if(font.MeasureString(lines[currentLine] + word).Length() < (maxWidth - gapAtEnd)) 
                                lines[currentLine] = lines[currentLine] + word + ' ';
                        }
                    }
                    // Advances lineOffset past the row this file line ended on, before the next
                    // file line takes a new row.
                    if ((lineFlags[currentLine] & TextLineFlag_Title) != 0)
                    {
                        lineOffset += Images.FontMenuTitle.LineSpacing + 5;
                        if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                        {
                            lineOffset += 15;  // Moar!
                        }

                    }
                    else
                    {
                        lineOffset += Images.FontHint.LineSpacing;
                        if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                        {
                            lineOffset += 5;  // Moar!
                        }
                    }

                    currentLine++;
              }
            }
        }

        public override void Render(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // No rows means the arrays may never have been allocated, so nothing is drawn, not
            // even buttons or later popups.
            if (numLines == 0)
                return;

            Vector2 origin = new Vector2(0,0);
            // Rows start 20 pixels below the top and are indented 20 pixels from the left edge.
            int drawPoint = rectangle.Y + 20;
            for (int i = 0; i < numLines; i++)
            {
                // A row with no text still advances drawPoint by its spacing, so blank and
                // unfilled rows keep the layout in step with AddTextFrom's offsets.
                if ( lines[i]==null )
                {
                    if ((lineFlags[i] & TextLineFlag_Title) != 0)
                    {
                        drawPoint += Images.FontMenuTitle.LineSpacing + 5;
                        if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                        {
                            drawPoint += 15;  // Moar!
                        }

                    }
                    else
                    {
                        drawPoint += Images.FontHint.LineSpacing;
                        if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                        {
                            drawPoint += 5;  // Moar!
                        }

                    }
                }
                else
                {
                    Vector2 vl = new Vector2(rectangle.X + 20, drawPoint);
                    if ((lineFlags[i] & TextLineFlag_Title) != 0)
                    {
                        spriteBatch.DrawString(Images.FontMenuTitle, lines[i],
                              vl, textColor, 0, origin, 1.0f, SpriteEffects.None, 0.5f);
                        drawPoint += Images.FontMenuTitle.LineSpacing + 5;
                        if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                        {
                            drawPoint += 15;  // Moar!
                        }

                    }
                    else
                    {
                        spriteBatch.DrawString(Images.FontHint, lines[i],
                              vl, textColor, 0, origin, 1.0f, SpriteEffects.None, 0.5f);
                        drawPoint += Images.FontHint.LineSpacing;
                        if ((textPopupFlags & TextPopupFlags_SelectionSpacing) != 0)
                        {
                            drawPoint += 5;  // Moar!
                        }

                    }
                }
            }
            // Buttons draw after the text, so inline icons sit over the spaces reserved for them.
            RenderButtons(spriteBatch, gameTime);
            base.Render(spriteBatch, gameTime);

        }
    }
}
