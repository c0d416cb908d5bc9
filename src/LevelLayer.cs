/*
 * Manages one scrolling layer built from a row of 1280-pixel screens. Each position along the row
 * names one of the screen textures and collision sets passed to the constructor. LoadLayer reads
 * the screen order and layer settings from a text file. CheckScreenAddRemove then adds or removes
 * each screen's physics body from the shared world by its distance from the player, and spawns the
 * objects painted in the screen's placement image when it enters. Update advances those objects
 * and the falling text particles. Draw renders the particles, the visible screens and the objects.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using System.IO;

namespace Cars
{
    public class LevelLayer
    {
        SpriteBatch spriteBatch;

        private Texture2D[] levelScreens;
        private string[] screenNames;
        /// <summary>
        /// Holds the polygon lists for each screen type. A list's count is shown as the cost in
        /// debug drawing.
        /// </summary>
        private List<Vertices>[] collisionList;
        private Texture2D[] objectPlacements;
        private const int MAX_PARTICLES = 30;

        /// <summary>
        /// Only the first numParticles slots are live. Particles are never removed one at a time;
        /// StopParticles clears them all at once.
        /// </summary>
        private Vector2[] particlePos = new Vector2[MAX_PARTICLES];
        /// <summary>
        /// For each screen position, the index of the placement image that describes its objects.
        /// </summary>
        private int[] placementIdxs;
        private int numPlacementImages;

        public int NumIdxs { get { return numIdxs; } set { numIdxs = value; } }
        private int numIdxs;
        /// <summary>
        /// Maps each position in the level to an index into the screen textures, collision lists
        /// and names. The value is -1 when the level file's name matched none.
        /// </summary>
        private int [] screenIdxs;
        private Boolean[] idxAddedToWorld;
        private Body[] anchorBody;
        /// <summary>
        /// Holds, for each screen position, the head of a singly linked list of placements chained
        /// through Next. A null head means that position has no objects.
        /// </summary>
        private Placement[] objectLists;
        private Color renderColour = new Color();
        private int numParticles;
        private float particleSpeed;
        private float particleAddChance;
        private int collisionType;
        private int blendType;
        private int layerIdx;
        private int numNames;
        private string particleString;
        private bool supportsObjects;
        private bool runningParticles;
        /// <summary>
        /// The offset from the last Draw call, used so that new particles appear in the visible
        /// part of the level.
        /// </summary>
        private float lastOffset;


        public LevelLayer(Texture2D[] screens, List<Vertices>[] collision, string[] names, int numN, int id) 
        {
            numIdxs = 0;
            numPlacementImages = 0;
            levelScreens = screens;
            collisionList = collision;
            screenNames = names;
            numNames = numN;
            supportsObjects = false;
            layerIdx = id;
            numParticles = 0;
            particleString = "Particle";
            particleSpeed = 100.0f;
            particleAddChance= 0.008f;
            runningParticles = false;
        }


        public void StartParticles( string st)
        {
            particleString = st;
            runningParticles = true;
        }

        public void StopParticles( )
        {
            runningParticles = false;
            // Resetting the count drops every particle; stale positions are overwritten as new
            // particles are added.
            numParticles = 0;
        }

        public void AddParticle()
        {
            if (numParticles >= MAX_PARTICLES)
                return;
            // Picks x in [-100, 1280), a screen width plus a 100-pixel margin on the left. It then
            // shifts x by the last draw offset so the particle starts in view, 150 pixels above
            // the top.
            float x = -100 + (1280.0f + 100.0f) * ((float)G.TheGame.GeneralRandom.NextDouble());
            particlePos[numParticles] = new Vector2(x + lastOffset, -150.0f);
            numParticles++;
        }


        public void RunParticles(float time) 
        {
            for (int i = 0; i < numParticles; i++)
            {
                particlePos[i] += new Vector2(0.0f, particleSpeed * time);
                // A particle that passes the 720-pixel bottom wraps back above the top and keeps
                // its x. At the default 100 px/s, one pass takes 8.7 s.
                if (particlePos[i].Y > 720.0f)
                    particlePos[i].Y = -150.0f;
            }


            // The chance applies once per call. At 60 calls a second with 0.008, about one
            // particle is added every two seconds until all 30 slots are full.
            if (numParticles < MAX_PARTICLES && ((float)G.TheGame.GeneralRandom.NextDouble()) < particleAddChance)
            {
                AddParticle();
            }
        }

        public void AddToObjectList(int idx, Placement pl)
        {
            // A non-negative InList means the placement is already linked into a list, so it is
            // not linked again.
            if (pl.InList >= 0)
                return;

            // New placements are pushed at the head, so each list runs newest first.
            pl.Next = objectLists[idx];
            objectLists[idx] = pl;
            pl.InList = idx;
            pl.OwnerLayer = this;
        }


        public void EmptyObjectList(int idx)
        {
            Placement ptr = objectLists[idx];
            while (ptr != null)
            {
                Placement delPtr = ptr;
                // Next is read before Destroy, so the walk does not depend on what Destroy leaves
                // in the object.
                ptr = ptr.Next;
                delPtr.Destroy();
                delPtr.Next = null;
            }
            objectLists[idx] = null;
        }


        public void AddPlacementObject(int idx, Vector2 GraphicsPos, Color lookup)
        {
            // The pixel colour is the key into the placement table; a colour with no entry places
            // nothing.
            PlacementInfo f = G.GameSettings.FindPlacement(lookup);

            if (f == null)
                return;

            // Placement pixels give graphics coordinates, while objects are set up in physics
            // units.
            Vector2 PhysPos = G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS * GraphicsPos;

            if (f.TYPE == PlacementInfo.TYPE_PHYSICS)
            {
                Physics p = new Physics();
                p.Setup((PhysicsInfo)f, PhysPos);
                AddToObjectList(idx, p);
            }
            else if (f.TYPE == PlacementInfo.TYPE_ENEMY)
            {
                Enemy e = new Enemy();
                e.Setup((EnemyInfo)f, PhysPos);
                AddToObjectList(idx, e);
            }

        }

        public void AddPlacementObjects(int inIdx)
        {
            int idx = placementIdxs[inIdx];
            // GetData fills one Color per texel in row-major order, which is why the array is w*h
            // and the index is i + j*w.
            int w = objectPlacements[idx].Width;
            int h = objectPlacements[idx].Height;
            Color[] colors = new Color[w * h];
            objectPlacements[idx].GetData<Color>(colors);
           
            for (int i = 0; i < w; i++)
            {
                for (int j = 0; j < h; j++)
                {
                    Color lookup = colors[i + j * w];
                    if (lookup.A > 0)
                    {
                        // then, place the corresponding object.
                        Vector2 graphicsPos = new Vector2(10.0f * i, 10.0f * j);
                        // Each texel stands for a 10-pixel cell, so a 128x72 image spans one
                        // 1280x720 screen; the screen position then shifts the result right. Texel
                        // (3, 5) on screen 2 lands at (2590, 50).
                        graphicsPos += new Vector2(inIdx * 1280, 0);
                        AddPlacementObject(inIdx, graphicsPos, lookup);
                    }
                }
            }
        }

        public void AddIdxScreenToWorld(int i)
        {
            if (idxAddedToWorld[i])
                return;

            // Builds one compound body with density 10 from the screen type's polygons. A screen
            // type used at several positions gets a separate body at each one.
            anchorBody[i] = BodyFactory.CreateCompoundPolygon(G.MainScreen.World, collisionList[screenIdxs[i]], 10.0f );
            // The collision type from the level file is used directly as the category bit mask.
            anchorBody[i].CollisionCategories = (Category)collisionType;
            anchorBody[i].CollidesWith = Category.All;
            anchorBody[i].Friction = 1.0f;
            // The body's position is the screen's left edge in physics units, matching the x
            // offsets used for placements.
            anchorBody[i].Position = new Vector2(1280.0f * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS * i, 0.0f);

           
            // Objects are created only when the screen enters the world, not at load time, and
            // not again for a screen whose objects were kept when it left.
            if (supportsObjects && objectLists[i] == null)
                AddPlacementObjects(i);

            idxAddedToWorld[i] = true;
        }


        /// <summary>
        /// Streaming passes false for bObj, so objects outlive their screen's body. True destroys
        /// them along with it.
        /// </summary>
        public void RemoveIdxScreenFromWorld(int i, bool bObj)
        {
            if (!idxAddedToWorld[i])
                return;
            

            G.MainScreen.World.RemoveBody(anchorBody[i]);
            idxAddedToWorld[i] = false;
            if (bObj && supportsObjects)
                EmptyObjectList(i);
        }


        public void RemoveAllScreens()
        {
            for (int i = 0; i < numIdxs; i++)
            {
                if (idxAddedToWorld[i])
                    RemoveIdxScreenFromWorld(i, true);
                // A screen already streamed out may still hold the objects it kept.
                else if (supportsObjects)
                    EmptyObjectList(i);
            }

        }

        /// <summary>
        /// Screen edges advance by PHYSICS_SCREEN_WIDTH, so playerX is compared in physics units.
        /// Adding and removing use separate distances, each with its own ahead and behind value.
        /// </summary>
        public void CheckScreenAddRemove(float playerX)
        {
            float screenX = 0;

            for (int i = 0; i < numIdxs; i++)
            {
                // dif is measured from the screen's left edge. It is positive when that edge is
                // ahead of the player and negative when it is behind.
                float dif = screenX - playerX;

                if (idxAddedToWorld[i])
                {
                    if (dif > 0)
                    {
                        if (dif > G.GameSettings.DISTANCE_AHEAD_TO_REMOVE_SCREENS)
                            RemoveIdxScreenFromWorld(i, false);
                    }
                    else
                    {
                        if ((-dif) > G.GameSettings.DISTANCE_BEHIND_TO_REMOVE_SCREENS)
                            RemoveIdxScreenFromWorld(i, false);
                    }

                }
                else
                {
                    if (dif > 0)
                    {
                        if (dif < G.GameSettings.DISTANCE_AHEAD_TO_ADD_SCREENS)
                            AddIdxScreenToWorld(i);
                    }
                    else
                    {
                        if ((-dif) < G.GameSettings.DISTANCE_BEHIND_TO_ADD_SCREENS)
                            AddIdxScreenToWorld(i);
                    }

                }

                screenX += G.GameSettings.PHYSICS_SCREEN_WIDTH;
            }

        }




        public void AddAllScreensToWorld()
        {
            for (int i = 0; i < numIdxs; i++)
            {
                AddIdxScreenToWorld(i);
            }
        }

        /// <summary>
        /// Reads the file twice: first to count the screen lines so the arrays can be sized, then
        /// to fill them. The first line is ignored, and lines starting with '//' are skipped in the
        /// screen list.
        /// </summary>
        public void LoadLayer(string fileName, string dir)
        {
            spriteBatch = new SpriteBatch(G.TheGame.GraphicsDevice);
            numIdxs = 0;
            using (StreamReader r = new StreamReader(fileName))
            {
                string line = r.ReadLine();

                line = r.ReadLine();

                while (line.StartsWith("//"))
                    line = r.ReadLine();


                // Counts every non-comment line from the first screen name up to the _END_ marker.
                while (!line.StartsWith("_END_"))
                {
                    line = r.ReadLine();
                    while (line.StartsWith("//"))
                        line = r.ReadLine();
                    numIdxs++;
                }
            }

            screenIdxs = new int[numIdxs];
            anchorBody = new Body[numIdxs];
            idxAddedToWorld = new Boolean[numIdxs];

            using (StreamReader r = new StreamReader(fileName))
            {
                int idx = 0;
                string line = r.ReadLine() ;

                line = r.ReadLine();

                while (line.StartsWith("//"))
                    line = r.ReadLine();

                while (!line.StartsWith("_END_"))
                {
                    int i;
                    int lidx = -1;
                    for (i = 0; i < numNames; i++)
                    {
                        // A name must match a screen name exactly, with no trimming or case
                        // folding; an unmatched name leaves -1.
                        if (screenNames[i] == line)
                        {
                            lidx = i;
                            break;
                        }

                    }

                    screenIdxs[idx] = lidx;
                    idxAddedToWorld[idx] = false;

                    line = r.ReadLine();
                    while (line.StartsWith("//"))
                        line = r.ReadLine();
                    idx++;
                }

                //now, pickup the level collision type, for my purposes.
                line = r.ReadLine();
                // Each setting after _END_ is a label line followed by a value line, so the first
                // read discards the label.
                line = r.ReadLine();
                collisionType = Convert.ToInt32(line);

                //now, pickup the blend type.
                line = r.ReadLine(); line = r.ReadLine();
                blendType = Convert.ToInt32(line);


                //now, the R value
                line = r.ReadLine(); line = r.ReadLine();
                // R, G, B and A follow each other under a single label, and each must parse as a
                // value from 0 to 255.
                renderColour.R = Convert.ToByte(line);

                //now, the G value
                line = r.ReadLine();
                renderColour.G = Convert.ToByte(line);

                //now, the B value
                line = r.ReadLine();
                renderColour.B = Convert.ToByte(line);

                //now, the A value
                line = r.ReadLine();
                renderColour.A = Convert.ToByte(line);


                //now, pickup whether or not we support objects
                line = r.ReadLine(); line = r.ReadLine();
                // Convert.ToBoolean accepts 'True' or 'False' in any letter case.
                supportsObjects = Convert.ToBoolean(line);

                if (supportsObjects)
                {
                    line = r.ReadLine(); line = r.ReadLine();
                    numPlacementImages = Convert.ToInt32(line);
                    objectPlacements = new Texture2D[numPlacementImages];
                    placementIdxs = new int[numIdxs];
                    objectLists = new Placement[numIdxs];

                    // Skips one line between the count and the texture names.
                    line = r.ReadLine();
                    // read in the object textures
                    for (int i = 0; i < numPlacementImages; i++)
                    {
                        line = r.ReadLine();
                        while (line.StartsWith("//"))
                            line = r.ReadLine();
                        // Textures load from a Placement folder directly under dir, so dir must
                        // end with a separator.
                        string loadName = dir + "Placement/" + line;

                        objectPlacements[i] = G.TheGame.Content.Load<Texture2D>(loadName);
                    }

                    line = r.ReadLine();

                    for (int i = 0; i < numIdxs; i++)
                    {
                        line = r.ReadLine();
                        // If the file ends early, the remaining screens use placement image 0.
                        if (line == null)
                        {
                            placementIdxs[i] = 0;
                        }
                        else
                        {
                            while (line.StartsWith("//"))
                                line = r.ReadLine();

                            placementIdxs[i] = Convert.ToInt32(line);
                        }
                        objectLists[i] = null;
                    }


                }


            }

        }


        /// <summary>
        /// Objects in every list are updated, including objects kept for screens that are out of
        /// the world.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float time = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (supportsObjects)
            {
                //for every object list
                for (int i = 0; i < numIdxs; i++)
                {
                    // for every object in that list
                    Placement ptr = objectLists[i];
                    while (ptr != null)
                    {
                        ptr.Update(gameTime, false);
                        ptr = ptr.Next;
                    }
                }
            }

            if (runningParticles)
                RunParticles(time);
        }



        /// <summary>
        /// drawOffset is the horizontal scroll in graphics pixels. It is also stored so that new
        /// particles spawn in view.
        /// </summary>
        public void Draw(int drawOffset)
        {
            lastOffset = drawOffset;
            // Blend type 0 uses alpha blending of non-premultiplied colour; any other value draws
            // the layer additively.
            if (blendType == 0)
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            else
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

           
            // Integer division picks the screen at the left edge of the view. Negative offsets
            // clamp to the first screen.
            int idx = drawOffset / 1280;
           
            if (idx < 0)
                idx = 0;


            int colourIdx = 0;

            // With Deferred sorting, later draws cover earlier ones, so the screens drawn below
            // lie over these particles.
            for (int i = 0; i < numParticles; i++)
            {
                Vector2 origin = new Vector2(0, 0);
                Vector2 pos = new Vector2(particlePos[i].X - drawOffset, particlePos[i].Y);
                string st = particleString;
                // A few fixed slots show a fixed text instead of particleString.
                if (i == 5 || i == 20)
                    st = "Rosalind";
                if (i == 6 || i == 22)
                    st = "Oscar";
                if (i == 7 || i == 24)
                    st = "Felix";
                if (i == 8 || i == 26)
                    st = "Marguerite";
                if (i == 13)
                    st = "Odette";


                // The colour alternates yellow and red from one slot to the next.
                Color c = Color.Yellow;
                if (colourIdx == 1)
                    c = Color.Red;

                spriteBatch.DrawString(Images.FontMenuTitle, st, pos, c, 0.0f, origin, 1.0f, SpriteEffects.None, 0.5f);
                colourIdx++;
                if (colourIdx > 1)
                    colourIdx = 0;
            }


            if (idx < numIdxs)
            {

                // With drawOffset 1500, idx is 1 and localOffset is 220, so screen 1 is drawn from
                // x = -220 and screen 2 from x = 1060.
                int localOffset = drawOffset - 1280 * idx;
                Rectangle r = new Rectangle(-localOffset, 0, 1280, 720);
                spriteBatch.Draw(levelScreens[screenIdxs[idx]], r, renderColour);
                

                if (G.GameSettings.DRAW_COST_INFO)
                {
                    Vector2 origin = new Vector2(0, 0);
                    Vector2 pos = new Vector2(70.0f + 250.0f * layerIdx, 70.0f);
                    // The cost is the polygon count of the visible screen type. Each layer's text
                    // sits 250 pixels further right than the one before.
                    string costString = "COST: " + collisionList[screenIdxs[idx]].Count;
                    spriteBatch.DrawString(Images.FontMenu, costString, pos, renderColour, 0.0f, origin, 1.0f, SpriteEffects.None, 0.5f);
                }

                
                int idx2 = idx + 1;
                // Two adjacent screens fill the view for any offset inside screen idx. At the last
                // screen, only that screen is drawn.
                if (idx2 < numIdxs )
                {
                    Rectangle r2 = new Rectangle(1280 - localOffset, 0, 1280, 720);
                    spriteBatch.Draw(levelScreens[screenIdxs[idx2]], r2, renderColour);
                }
                
            }


            // Objects are drawn after the screens, so they appear on top within this layer.
            if (supportsObjects)
            {
                for (int i = 0; i < numIdxs; i++)
                {
                    // for every object in that list
                    Placement ptr = objectLists[i];
                    while (ptr != null)
                    {
                        ptr.Draw(spriteBatch, drawOffset);
                        ptr = ptr.Next;
                    }
                }
            }

            spriteBatch.End();
        }

    }
}
