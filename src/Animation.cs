using System;
using System.IO;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cars
{
    /// <summary>
    /// Frames of an animation folder, read from its AnimSetup.txt: the frame count, then for each
    /// frame its texture name in the folder and its length in seconds, a line each.
    /// </summary>
    public class Animation
    {
        public int NumFrames;
        public float[] FrameLengths;
        public Texture2D[] FrameTextures;

        /// <summary>
        /// folder ends with a slash, e.g. "Projectiles/Rocket01/".
        /// </summary>
        public void LoadAnimationSettings(string folder)
        {
            string fileName = G.ContentManager.RootDirectory + "/" + folder + "AnimSetup.txt";

            using (StreamReader sr = new StreamReader(fileName))
            {
                NumFrames = Convert.ToInt32(sr.ReadLine());
                FrameLengths = new float[NumFrames];
                FrameTextures = new Texture2D[NumFrames];
                for (int i = 0; i < NumFrames; i++)
                {
                    FrameTextures[i] = G.TheGame.Content.Load<Texture2D>(folder + sr.ReadLine());
                    FrameLengths[i] = (float)Convert.ToDouble(sr.ReadLine(), CultureInfo.InvariantCulture);
                }
            }
        }
    }
}
