using System;
using System.Collections.Generic;

using System.IO;
using System.Globalization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FarseerPhysics;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Contacts;

namespace Cars
{
    /// <summary>
    /// For each pixel colour in the level textures (Background and Field) this is used to plan what
    /// action should be taken.
    /// </summary>
    public class PlacementInfo
    {
        /// <summary>
        /// These values are stored in TYPE so a placement's kind can be checked without a type
        /// test.
        /// </summary>
        public const int TYPE_PHYSICS = 0;
        public const int TYPE_ENEMY = 1;

        public int TYPE;        // Which type of pixel colour is this.
        public Color COLOUR;    // Pixel colour value

        public Texture2D TEXTURE;    // Texture to draw
        public Texture2D COLLISIONTEXTURE;      // Texture of collision data
        public List<Vertices> COLLISION;        // Collision data
    }

    public class PhysicsInfo : PlacementInfo
    {
        public string IMAGE_NAME;   // Image file of texture
        public float DENSITY;       // How much does this object weight

        public PhysicsInfo()
        {
            TYPE = TYPE_PHYSICS;
        }
    }

    public class EnemyInfo : PlacementInfo
    {
        public string DIRECTORY_NAME;   // Directory of files
        public Vector2 VECTOR_PARAMETER; // Movement of base

        public EnemyInfo()
        {
            TYPE = TYPE_ENEMY;
        }
    }

    /// <summary>
    /// Values are read in a fixed line order, so the settings file layout must match
    /// LoadGameSettings exactly.
    /// </summary>
    public class GameSettings
    {
        // Physics scale factors
        public float SCALE_PHYSICS_TO_GRAPHICS;
        public float SCALE_GRAPHICS_TO_PHYSICS;

        // Screen size. The physics version is worked out by scaling the graphics ones.
        public float PHYSICS_SCREEN_WIDTH;
        public float GRAPHICS_SCREEN_WIDTH;

        public float PHYSICS_SCREEN_HEIGHT;
        public float GRAPHICS_SCREEN_HEIGHT;

        // Physics
        public float PHYSICS_GRAVITY;

        // Level load/unload scheduling
        public float DISTANCE_AHEAD_TO_ADD_SCREENS;     // Load ahead to remove hitching
        public float DISTANCE_AHEAD_TO_REMOVE_SCREENS;  // hystersis
        public float DISTANCE_BEHIND_TO_ADD_SCREENS;    // Figures for when the car is going backwards.
        public float DISTANCE_BEHIND_TO_REMOVE_SCREENS;

        public float CONVEX_HULL_TOLERANCE;             // Sensitivity of the Convec hull generator. Higher = less vertexes.

        public bool ENABLE_COLOUR_SWITCHING;            // Do nearby screens have a different colour to the world. Look of the screens of off distance.

        // Cost info
        public bool DRAW_COST_INFO;

        // Explosions
        public int NUM_EXPLOSION_TYPES;

        // Projectiles
        public int NUM_BULLET_TYPES;

        // Background colours
        public Color BACKGROUND_CLEAR_COLOUR;

        // Colour pixel list
        public PlacementInfo[] Placements;
        public int NumPlacements;

        /// <summary>
        /// Each value is preceded by one label line that is read and discarded; adding or removing
        /// a line in the file shifts every later value.
        /// </summary>
        public void LoadGameSettings(string fileName)
        {
            // The graphics size is fixed here and is not read from the file; the physics screen
            // size is derived from it.
            GRAPHICS_SCREEN_WIDTH = 1280;
            GRAPHICS_SCREEN_HEIGHT = 720;

            using StreamReader sr = new StreamReader(fileName);

            String line;

            line = sr.ReadLine();

            // Scale calculations.
            line = sr.ReadLine();
            // Parsed with the invariant culture so a decimal point works whatever the machine
            // locale is. A zero scale would make the inverse infinite.
            SCALE_PHYSICS_TO_GRAPHICS = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
            SCALE_GRAPHICS_TO_PHYSICS = 1.0f / SCALE_PHYSICS_TO_GRAPHICS;
            // For example, a scale of 64 gives a physics width of 1280 / 64 = 20 and a height of
            // 720 / 64 = 11.25.
            PHYSICS_SCREEN_WIDTH = GRAPHICS_SCREEN_WIDTH * SCALE_GRAPHICS_TO_PHYSICS;
            PHYSICS_SCREEN_HEIGHT = GRAPHICS_SCREEN_HEIGHT * SCALE_GRAPHICS_TO_PHYSICS;

            // Gravity
            line = sr.ReadLine();
            line = sr.ReadLine();
            // Gravity is given in graphics units in the file and converted to physics units here.
            PHYSICS_GRAVITY = SCALE_GRAPHICS_TO_PHYSICS * (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);

            // Convec hull tolerance
            line = sr.ReadLine();
            line = sr.ReadLine();
            CONVEX_HULL_TOLERANCE = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);

            // Schedule Add & Removel distnaces
            line = sr.ReadLine();
            line = sr.ReadLine();
            // The four distances are given in screen widths, e.g. 1.5 with a physics width of 20
            // gives 30.
            DISTANCE_AHEAD_TO_ADD_SCREENS = PHYSICS_SCREEN_WIDTH * (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
            line = sr.ReadLine();
            line = sr.ReadLine();
            DISTANCE_AHEAD_TO_REMOVE_SCREENS = PHYSICS_SCREEN_WIDTH * (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
            line = sr.ReadLine();
            line = sr.ReadLine();
            DISTANCE_BEHIND_TO_ADD_SCREENS = PHYSICS_SCREEN_WIDTH * (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
            line = sr.ReadLine();
            line = sr.ReadLine();
            DISTANCE_BEHIND_TO_REMOVE_SCREENS = PHYSICS_SCREEN_WIDTH * (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);

            // Background colour
            line = sr.ReadLine();
            line = sr.ReadLine();
            // Colour channels and the flags below use the current culture and throw if the text is
            // not a valid byte or boolean.
            BACKGROUND_CLEAR_COLOUR.R = Convert.ToByte(line);
            line = sr.ReadLine();
            BACKGROUND_CLEAR_COLOUR.G = Convert.ToByte(line);
            line = sr.ReadLine();
            BACKGROUND_CLEAR_COLOUR.B = Convert.ToByte(line);
            line = sr.ReadLine();
            BACKGROUND_CLEAR_COLOUR.A = Convert.ToByte(line);

            // Enable colour switching
            line = sr.ReadLine();
            line = sr.ReadLine();
            ENABLE_COLOUR_SWITCHING = Convert.ToBoolean(line);

            // Debug - show cost info
            line = sr.ReadLine();
            line = sr.ReadLine();
            DRAW_COST_INFO = Convert.ToBoolean(line);

            // Explosion types
            line = sr.ReadLine();
            line = sr.ReadLine();
            NUM_EXPLOSION_TYPES = Convert.ToInt32(line);

            // Bullet types
            line = sr.ReadLine();
            line = sr.ReadLine();
            NUM_BULLET_TYPES = Convert.ToInt32(line);


            sr.Close();

        }
        /// <summary>
        /// Returns the first matching colour, so with duplicate colours only the earlier entry is
        /// ever used. Returns null when there is no match.
        /// </summary>
        public PlacementInfo FindPlacement(Color col)
        {
            // Find the matching colour in the info list.
            for (int i = 0; i < NumPlacements; i++)
            {
                if (Placements[i] != null && Placements[i].COLOUR == col)
                    return Placements[i];
            }

            return null;
        }
        public void LoadPlacementInfo(string fileName)
        {
            using StreamReader sr = new StreamReader(fileName);

            String line, key;

            line = sr.ReadLine();

            // Get number of placements to load.
            line = sr.ReadLine();
            // The count sizes the array; every entry then takes a label line, a colour, and a type
            // key read by the lines that follow.
            NumPlacements = Convert.ToInt32(line);

            Placements = new PlacementInfo[NumPlacements];

            for (int i = 0; i < NumPlacements; i++)
            {
                line = sr.ReadLine();

                // Colour to expect in files
                Color col = G.ReadColor(sr);

                line = sr.ReadLine();
                line = sr.ReadLine();
                key = line;

                // Physics type
                if (key == "PHYSICS")
                {
                    PhysicsInfo newPhyInfo = new PhysicsInfo();
                    
                    newPhyInfo.COLOUR = col;


                    line = sr.ReadLine();
                    line = sr.ReadLine();
                    newPhyInfo.IMAGE_NAME = line;

                    line = sr.ReadLine();
                    line = sr.ReadLine();
                    newPhyInfo.DENSITY = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);

                    // Load graphics and physics textures
                    String fullName = "Physics/" + newPhyInfo.IMAGE_NAME;
                    newPhyInfo.TEXTURE = G.TheGame.Content.Load<Texture2D>(fullName);

                    String colFullName = fullName + "_Collision";
                    newPhyInfo.COLLISIONTEXTURE = G.TheGame.Content.Load<Texture2D>(colFullName);

                    Placements[i] = newPhyInfo;
                }

                // Enemy type
                else if (key == "ENEMY")
                {
                    EnemyInfo newEnemyInfo = new EnemyInfo();
                    newEnemyInfo.COLOUR = col;

                    line = sr.ReadLine();
                    line = sr.ReadLine();
                    newEnemyInfo.DIRECTORY_NAME = line;

                    line = sr.ReadLine();
                    newEnemyInfo.VECTOR_PARAMETER = G.ReadVector2(sr);

                    // Load graphics and physics textures
                    String fullName = "Enemies/" + newEnemyInfo.DIRECTORY_NAME + "/";
                    String newfullName = fullName + "EnemyTexture";
                    newEnemyInfo.TEXTURE = G.TheGame.Content.Load<Texture2D>(newfullName);

                    String colFullName = fullName + "EnemyTexture_Collision";
                    newEnemyInfo.COLLISIONTEXTURE = G.TheGame.Content.Load<Texture2D>(colFullName);
                    
                    Placements[i] = newEnemyInfo;
                }

                // Unknown type
                else
                {
                    // An unknown key leaves a null entry. That entry's extra lines are not
                    // consumed, so the records after it will be read out of step.
                    Placements[i] = null;
                }

                // Calculate collision data if asset was setup
                if (Placements[i] != null)
                {
                    // Get texture collision data
                    uint[] data = new uint[Placements[i].COLLISIONTEXTURE.Width * Placements[i].COLLISIONTEXTURE.Height];
                    // Collision shapes come from the separate "_Collision" texture, not from the
                    // drawn texture.
                    Placements[i].COLLISIONTEXTURE.GetData(data);

                    Vertices verts = PolygonTools.CreatePolygon(data, Placements[i].COLLISIONTEXTURE.Width);
                    // Splits the outline into convex pieces because physics polygons must be
                    // convex.
                    Placements[i].COLLISION = FarseerPhysics.Common.Decomposition.BayazitDecomposer.ConvexPartition(verts);

                    // Convert collision data to physics size
                    Vector2 scale = new Vector2(G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS, G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS);
                    // The pieces are built in pixel units and are scaled here into physics units.
                    foreach (Vertices vert in Placements[i].COLLISION)
                        vert.Scale(ref scale);
                }
            }

            sr.Close();
        }
    }
}
