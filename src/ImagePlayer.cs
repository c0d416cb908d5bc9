/*
 * Plays a timed slideshow of full-screen images as a popup. LoadData reads the image names and
 * durations from a text file and fills parallel arrays of textures, durations and fade flags.
 * Render draws the current image with an alpha taken from a countdown, subtracts the frame time,
 * and calls NextStage once the countdown drops below zero. After the last image, NextStage hands
 * control to the messenger instead of advancing.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cars
{
    public class ImagePlayer : Popup
    {
        protected Texture2D[] images;
        /// <summary>
        /// True when the name line starts with '^' or '_'. Such an image fades in over the previous
        /// image, which is drawn opaque beneath it.
        /// </summary>
        protected bool[] fadeOverTop;
        protected float[] imagesTimes;
        int stage;
        protected Messenger messageTo;
        protected string imageDirectory;
        public float timer;
       
        int numImages;
        float fadeTime;
        public float MaxFadeTime;
        public ImagePlayer(string directory, Messenger to, int imageIdx)
        {
            messageTo = to;
            imageDirectory = directory;

            stage = 0;
            numImages = 0;
            timer = -1;
            fadeTime = 1.0f;
            MaxFadeTime = 2.0f;
            // This runs last, so LoadData replaces the timer and fade time set above with values
            // based on the first image's duration.
            LoadData(directory, imageIdx);
        }


        public void NextStage()
        {
            stage++;
            if (stage >= numImages)
            {
                // Stage stays equal to numImages, so Render draws nothing more.
                messageTo.ButtonClicked(Button.ButtonType_ImageTimer, this);
                return;
            }

            timer = imagesTimes[stage];
            // The fade lasts a quarter of the image's duration, capped at MaxFadeTime. A 6 s image
            // fades for 1.5 s; a 12 s image fades for 2 s under the default cap.
            fadeTime = timer / 4.0f;
            if (fadeTime > MaxFadeTime)
                fadeTime = MaxFadeTime;
        }

        public override void Render(SpriteBatch spriteBatch, GameTime gameTime)
        {
            base.Render(spriteBatch, gameTime);
            if (stage >= numImages)
                return;

            Rectangle r = new Rectangle(0, 0, (int)G.GameSettings.GRAPHICS_SCREEN_WIDTH, (int)G.GameSettings.GRAPHICS_SCREEN_HEIGHT);

            bool drawCurrentOver = false;
            float alpha = 1.0f;

            bool nextImageFadesOverCurrent = false;
            if (stage < numImages - 1)
            {
                if (fadeOverTop[stage + 1])
                    nextImageFadesOverCurrent = true;
            }

            float tfadeTime = fadeTime;
            if (nextImageFadesOverCurrent)
                tfadeTime *= 2;

            // The timer counts down, so this branch covers the last fadeTime seconds of the stage.
            // With fadeTime 2, timer 1 gives alpha 0.5, which falls to 0 as the timer reaches
            // zero.
            if (timer < fadeTime && !nextImageFadesOverCurrent)
            {
                //then, fading in stage image. 
                alpha = timer / fadeTime;
                if (alpha < 0)
                    alpha = 0;
            }
            else if (timer > (imagesTimes[stage] - tfadeTime))
            {
                //then, fading out stage image.
                alpha = (imagesTimes[stage] - timer) / fadeTime;
                // Here the timer is still near the full duration, so alpha climbs from 0. With
                // duration 8 and fadeTime 2, timer 7 gives (8-7)/2 = 0.5. Alpha is clamped at 1
                // after fadeTime, even when the window is the doubled tfadeTime.
                if (alpha < 0)
                    alpha = 0;
                if (alpha > 1)
                    alpha = 1;

                //but also, if we're fading over the top, then;
                if (stage > 0 && fadeOverTop[stage])
                    drawCurrentOver = true;
            }

            // The previous image is drawn fully opaque first, so the partly transparent current
            // image blends over it rather than over the background.
            if (drawCurrentOver)
            {
                Color c = new Color(255, 255, 255, 255);
                spriteBatch.Draw(images[stage - 1], r, c);

            }

            byte alphaChannel = (byte)(alpha * 255);
            Color c2 = new Color(255, 255, 255, (int)alphaChannel);
            spriteBatch.Draw(images[stage], r, c2);

            float time = (float)gameTime.ElapsedGameTime.TotalSeconds;
            timer -= time;
            if (timer < 0.0f)
                NextStage();

            RenderButtons(spriteBatch, gameTime);


        }


        public void LoadData(string directory, int imageIdx)
        {
            string textFile = G.ContentManager.RootDirectory + "/" + directory + "/picinfo.txt";

            using (System.IO.StreamReader r = new System.IO.StreamReader(textFile))
            {
                string line = r.ReadLine();
               
                numImages = Convert.ToInt32(line);

                images = new Texture2D[numImages];
                imagesTimes = new float[numImages];
                fadeOverTop = new bool[numImages];

                for (int i = 0; i < numImages; i++)
                {
                    line = r.ReadLine();
                    string imageName = directory + "/" + line;

                    // The marker character stays in the asset name. With '^', imageIdx is also
                    // appended, so '^intro' with imageIdx 2 loads '^intro2'.
                    if (line[0] == '^')
                    {
                        fadeOverTop[i] = true;
                        imageName += imageIdx;
                    }
                    else if (line[0] == '_')
                    {
                        fadeOverTop[i] = true;
                    }
                    else
                        fadeOverTop[i] = false;

                    images[i] = G.ContentManager.Load<Texture2D>(imageName);
                    line = r.ReadLine();
                    // Durations are parsed with the invariant culture, so '.' is the decimal
                    // separator on any locale.
                    imagesTimes[i] = (float)Convert.ToDouble(line, System.Globalization.CultureInfo.InvariantCulture);

                   
                }
            }

            stage = 0;
            timer = imagesTimes[0];
            // The first stage's fade is a third of its duration, capped at 2 s, so a 3 s first
            // image fades for 1 s.
            fadeTime = timer / 3.0f;
            if (fadeTime > 2.0f)
                fadeTime = 2.0f;
        }
    }
}
