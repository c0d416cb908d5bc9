/*
 * Loads one level and forwards the per-frame work to its layers. LoadLevel reads a setup text file
 * for the screen images, layer names, three medal times and a background colour, then loads the
 * textures. It builds one LevelLayer per name over shared screen and collision arrays, works out
 * the finish position, and fills the collision polygons from a data file. Collision polygons can
 * also be traced from the screen textures and saved to a storage container, in the text format
 * that LoadCollisionInfo reads. LoadLevel allocates the per-screen arrays, so it must run before
 * the other methods.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision;
using FarseerPhysics.Factories;
using FarseerPhysics.DebugViews;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using System.IO;
using System.Globalization;
using Microsoft.Xna.Framework.GamerServices;

namespace Cars
{
    class Level
    {
        int numScreens;
        Texture2D[] levelScreens;
        string[] screenNames;

        List<Vertices>[] collisionList;

        int numLayers;
        LevelLayer[] layers;
        string[] layerNames;

        /// <summary>
        /// Each entry defaults to 100 until LoadLevel reads the real values.
        /// </summary>
        float[] medalTimes = new float[3];

        Color backgroundColor;

        float finishPosition;

        public LevelLayer[] Layers
        {
            get { return layers; }
            set { layers = value; }
        }

        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }

        public int NumScreens
        {
            get { return numScreens; }
            set { numScreens = value; }
        }

        public float[] MedalTimes
        {
            get { return medalTimes; }
            set { medalTimes = value; }
        }

        public float FinishPosition
        {
            get { return finishPosition; }
            set { finishPosition = value; }
        }


        public Level()
        {
            numScreens = 0;
            numLayers = 0;
            finishPosition = 0.0f;

            medalTimes[0] = 100.0f;
            medalTimes[1] = 100.0f;
            medalTimes[2] = 100.0f;
        }

        public void LoadCollisionInfo(StreamReader reader)
        {
            string sin = reader.ReadLine();
            int tmpnum = Convert.ToInt32(sin);

            // The loop count is numScreens, so LoadLevel must have sized collisionList first. Each
            // screen is a run of x and y lines; END LIST closes a polygon and END SCREEN closes
            // the screen.
            for (int a = 0; a < numScreens; a++)
            {
                collisionList[a] = new List<Vertices>();
                sin = reader.ReadLine();

                while (sin != "END SCREEN")
                {
                    Vertices AddV = new Vertices();
                    while ((sin != "END SCREEN") && (sin != "END LIST"))
                    {
                        Vector2 V;
                        V.X = (float)Convert.ToDouble(sin, CultureInfo.InvariantCulture);
                        sin = reader.ReadLine();
                        V.Y = (float)Convert.ToDouble(sin, CultureInfo.InvariantCulture);
                        sin = reader.ReadLine();
                        AddV.Add(V);
                    }
                    collisionList[a].Add(AddV);
                    sin = reader.ReadLine();
                }

            }
        }

        public void LoadCollisionInfo(int levelID)
        {
            // For level 3 this reads the content root plus /Level/CollisionInfo_3.dat.
            string sp = G.ContentManager.RootDirectory + "/Level/";

            string fileName = sp + "CollisionInfo_" + levelID + ".dat";

            using (StreamReader reader = new StreamReader(fileName))
            {
                LoadCollisionInfo(reader);
            }
        }

        public void SaveCollisionInfo(int levelID)
        {
            // Without storage access nothing is written and no error is raised.
            if (!PlayerIndexExtensions.CanSaveOrLoadGame())
                return;

            StorageContainer container = G.OpenContainer(G.StorageDevice, Defines.CONTAINER_NAME);

            string fileName = "CollisionInfo_" + levelID + ".dat";

            using (Stream stream = container.CreateFile(fileName))
            {
                StreamWriter writer = new StreamWriter(stream);
                // Points are written one after another through G.Write, each polygon is closed by
                // END LIST and each screen by END SCREEN.
                writer.WriteLine(numScreens);
                for (int a = 0; a < numScreens; a++)
                {
                    foreach (Vertices V in collisionList[a])
                    {
                        for (int b = 0; b < V.Count; b++)
                        {
                            G.Write(writer, V[b]);
                        }
                        writer.WriteLine("END LIST");
                    }
                    writer.WriteLine("END SCREEN");
                }
                writer.Close();
            }
            container.Dispose();
        }


        public void UnLoad()
        {
            // Only the entries are cleared; the arrays and layers remain, and the next LoadLevel
            // reallocates the arrays.
            for (int a = 0; a < numScreens; a++)
            {
                levelScreens[a] = null;
                collisionList[a] = null;
                screenNames[a] = null;
            }
        }

        public void CreateCollisionInfo(int idx)
        {
            Texture2D levelScreen = levelScreens[idx];
            uint[] data = new uint[levelScreen.Width * levelScreen.Height];
            levelScreen.GetData(data);

            List<Vertices> vertices;

            // Traces the solid outlines in the screen's pixels with an alpha tolerance of 128,
            // detecting several separate shapes but not holes.
            vertices = PolygonTools.CreatePolygon(data, levelScreen.Width, G.GameSettings.CONVEX_HULL_TOLERANCE, 128, true, false);

            // Every outline adds its pieces to a new list; a texture with no solid pixels leaves it
            // empty.
            collisionList[idx] = new List<Vertices>();
            for (int a = 0; a < vertices.Count; a++)
            {
                // Each outline is split into convex pieces, because Farseer polygon shapes must be
                // convex.
                List<Vertices> v = BayazitDecomposer.ConvexPartition(vertices[a]);
                for (int b = 0; b < v.Count; b++)
                    collisionList[idx].Add(v[b]);
            }

            //Scale the vertices
            Vector2 physicsScale = new Vector2(G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS, G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS);
            // The traced points are in pixel units; scaling by SCALE_GRAPHICS_TO_PHYSICS puts them
            // in physics units.
            foreach (Vertices v in collisionList[idx])
                v.Scale(ref physicsScale);

        }

        public void CreateAllCollisionInfo()
        {
            for (int a = 0; a < numScreens; a++)
            {
                CreateCollisionInfo(a);
            }
        }

        public void LoadLevel(string dir, int levelID)
        {
            string sp = G.ContentManager.RootDirectory + "/" + dir + "_LevelSetup.txt";

            // The file is read twice. This first pass only counts screen names so that the arrays
            // can be sized.
            numScreens = 0;

            using (StreamReader reader = new StreamReader(sp))
            {
                String sin = reader.ReadLine();
                sin = reader.ReadLine();

                // The first line is always skipped. Lines beginning with // are comments and may
                // sit between entries.
                while (sin.StartsWith("//"))
                {
                    sin = reader.ReadLine();
                }

                while (!sin.StartsWith("_END_"))
                {
                    sin = reader.ReadLine();

                    while (sin.StartsWith("//"))
                    {
                        sin = reader.ReadLine();
                    }

                    // Every non-comment line before _END_ counts as one screen. For example,
                    // header, A, //x, B, _END_ gives 2.
                    numScreens++;
                }
            }

            levelScreens = new Texture2D[numScreens];
            collisionList = new List<Vertices>[numScreens];
            screenNames = new string[numScreens];

            int screenIdx = 0;

            using (StreamReader reader = new StreamReader(sp))
            {

                String line = reader.ReadLine();
                line = reader.ReadLine();

                while (line.StartsWith("//"))
                {
                    line = reader.ReadLine();
                }

                while (!line.StartsWith("_END_"))
                {

                    // The screen line is appended to dir to form the content asset name.
                    string imageName = dir + line;

                    screenNames[screenIdx] = line;
                    levelScreens[screenIdx] = G.TheGame.Content.Load<Texture2D>(imageName);

                    line = reader.ReadLine();
                    while (line.StartsWith("//"))
                    {
                        line = reader.ReadLine();
                    }

                    screenIdx++;
                }

                // After _END_ the lines are read by position: a label, the layer count, a label,
                // the layer names (comments are allowed only here), a label, three medal times, a
                // label, then red, green and blue. One extra or missing line shifts every later
                // value.
                line = reader.ReadLine();
                line = reader.ReadLine();
                numLayers = Convert.ToInt32(line);
                layers = new LevelLayer[numLayers];
                layerNames = new string[numLayers];

                line = reader.ReadLine();

                for (int a = 0; a < numLayers; a++)
                {
                    line = reader.ReadLine();
                    while (line.StartsWith("//"))
                    {
                        line = reader.ReadLine();
                    }

                    layerNames[a] = line;
                }

                line = reader.ReadLine();
                line = reader.ReadLine();
                medalTimes[0] = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);

                line = reader.ReadLine();
                medalTimes[1] = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);

                line = reader.ReadLine();
                medalTimes[2] = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);

                line = reader.ReadLine();
                line = reader.ReadLine();
                backgroundColor.R = (byte)Convert.ToInt32(line);

                line = reader.ReadLine();
                backgroundColor.G = (byte)Convert.ToInt32(line);

                line = reader.ReadLine();
                backgroundColor.B = (byte)Convert.ToInt32(line);
                // Alpha is forced to 255 so the background is always opaque.
                backgroundColor.A = 255;

            }

            int max = 0;

            for (int a = 0; a < numLayers; a++)
            {
                string spLayer = G.ContentManager.RootDirectory + "/" + dir + "_LayerSetup" + layerNames[a] + ".txt";
                // Every layer receives the same arrays. LoadCollisionInfo later fills entries of
                // this same collisionList object rather than replacing it.
                layers[a] = new LevelLayer(levelScreens, collisionList, screenNames, numScreens, a);
                layers[a].LoadLayer(spLayer, dir);

                int curmax = layers[a].NumIdxs;
                if (curmax > max)
                    max = curmax;
            }

            // Uses the longest layer's NumIdxs. For example, 10 gives 1280 × 8 + 640 = 10880
            // graphics units before scaling, and 1 gives -640.
            finishPosition = 1280.0f * (max - 2) + 640.0f;
            finishPosition *= G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS;

            LoadCollisionInfo(levelID);
        }

        public void RemoveAllScreens()
        {
            for (int a = 0; a < numLayers; a++)
                layers[a].RemoveAllScreens();
        }

        public void CheckScreenAddRemove(float playerX)
        {
            for (int a = 0; a < numLayers; a++)
                layers[a].CheckScreenAddRemove(playerX);
        }

        public void Update(GameTime gameTime)
        {
            for (int a = 0; a < numLayers; a++)
                layers[a].Update(gameTime);
        }

        /// <summary>
        /// Layers draw in index order, starting with layer 0.
        /// </summary>
        public void Draw(int drawOffset)
        {
            for (int a = 0; a < numLayers; a++)
                layers[a].Draw(drawOffset);
        }



    }

}
