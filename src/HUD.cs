/*
 * Draws the race heads-up display: a full-screen overlay, then a throttle bar if the car uses
 * target-speed control, then the elapsed whole seconds. DrawHud is the entry point, and the caller
 * must already have begun the SpriteBatch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Cars
{
    public class HUD 
    {




        /// <summary>
        /// Forward throttle fills rightward from x = 200, with MaxThrottle filling all 300 pixels.
        /// Reverse throttle fills leftward from the same point.
        /// </summary>
        public void DrawSpeedBar(SpriteBatch batch, Car car)
        {

            int x = 200;
            int y = 600;
            int h = 20;
            int w = 300;

            // Pixel width of full reverse at the same pixels-per-unit scale. For example,
            // MinThrottle -1 and MaxThrottle 2 give 150.
            int maxDist = (int)((-w * car.Props.MinThrottle) / car.Props.MaxThrottle);

            if (car.Throttle > 0f)
            {
                float f = w * car.Throttle / car.Props.MaxThrottle;
                int val = (int)(f);

                Rectangle r = new Rectangle(x, y, val, h);
                batch.Draw(Images.BlankWhite, r, new Color(0, 255, 255, 255));
            }
            else
            {
                // With maxDist 150 and MinThrottle -1, a throttle of -0.5 gives a 75-pixel bar
                // from x = 125 to 200.
                float f = maxDist * car.Throttle / car.Props.MinThrottle;
                int val = (int)(f);
                Rectangle r = new Rectangle(x - val, y, val, h);
                batch.Draw(Images.BlankWhite, r, new Color(255, 0, 255, 255));
            }

            // Drawn after the fill so the frame lies on top. It spans 16 pixels past the reverse
            // end to 4 past the forward end, with 10 pixels above and below.
            Rectangle r2 = new Rectangle(x - maxDist - 16, y - 10, w + maxDist + 20, h + 20);
            batch.Draw(Images.SpeedBar, r2, new Color(255, 255, 255, 255));

        }

        public void DrawHud(SpriteBatch batch, Car car)
        {
           

                Rectangle hudbounds = new Rectangle(0, 0, 1280, 720);
                batch.Draw(Images.HUDOverlay, hudbounds, new Color(255, 255, 255, 255));
            // The bar only shows for the target-speed drive control type.
            if (car.Props.DriveControlType == CarProperties.DRIVE_CONTROL_TYPE_TARGETSPEED)
            {
                DrawSpeedBar(batch, car);
            }

                Vector2 vScore = new Vector2(1070f, 585f);
                
                String s = G.MainScreen.TimeToStringNoExtra();
                
                Vector2 v2 = Images.FontMenu.MeasureString(s);
                float mSize = v2.X;
                // Right-aligns the time at x = 1070 by subtracting its measured width.
                vScore.X -= mSize;
                batch.DrawString(Images.FontMenu, s, vScore, Color.Black);

        }

    }





}
