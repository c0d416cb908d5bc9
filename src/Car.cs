/*
 * Builds a physics car from a per-car setup file and then drives it from gamepad input each frame.
 * Setup reads the file as label/value line pairs, turns the collision texture's pixels into convex
 * chassis fixtures, and joins wheel bodies to the chassis with motorised line joints. Update turns
 * the left stick into throttle, jumps and pushes, fires projectiles with the right stick, and
 * applies self-righting torque. CheckBroken, HitByProjectile and falling off the screen can all
 * trigger AddDeadExplosion, which starts a two-frame countdown; Draw shows a loading screen during
 * it and then reloads the level. Setup must run before Update, Draw or any method that touches the
 * bodies.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Collision;
using FarseerPhysics.Controllers;
using System.IO;

namespace Cars
{
    /// <summary>
    /// A player-controlled vehicle: one compound chassis body plus circular wheel bodies attached
    /// by spring joints whose motors drive the car.
    /// </summary>
    public class Car : Placement
    {
        private Body chasis;
        /// <summary>
        /// Fixed at two bodies, so the wheel count read in Setup must be at most two. CheckBroken
        /// and Update also address wheel and spring indices 0 and 1 directly.
        /// </summary>
        private Body[] wheels = new Body[2];
        /// <summary>
        /// Tuning values read from the setup file. Self-righting, throttle limits, jump, push,
        /// wheel-break and health code all read them from here.
        /// </summary>
        private CarProperties props = new CarProperties();

        public CarProperties Props
        {
            get { return props; }
        }
        /// <summary>
        /// The tint applied to the chassis texture in Draw. The constructor and DoRespawn set it to
        /// a random colour, and SetCurrentColourSwitch sets it to a fixed one.
        /// </summary>
        Color carColor;
        /// <summary>
        /// Used once in Setup to build the chassis shape from its pixels. Its width and height
        /// later give the chassis centre offset in GetCentrePosition.
        /// </summary>
        Texture2D CollisionTexture;
        Texture2D[] GraphicsTextures;
        /// <summary>
        /// Every wheel texture the car can use. DoRespawn cycles through them and copies the chosen
        /// one into WheelTextures for all wheels.
        /// </summary>
        Texture2D[] OverrideWheelTextures;
        int numGraphicsTextures;
        int numWheelTextures;
        /// <summary>
        /// Index into GraphicsTextures for the chassis sprite that Draw uses.
        /// </summary>
        int currentGraphics;
        int numWheels;

        Texture2D[] WheelTextures;
        /// <summary>
        /// One joint per wheel. Its motor speed is the drive: Update sets it from the mapped
        /// throttle on every frame.
        /// </summary>
        LineJoint[] springs;
        /// <summary>
        /// Wheel radii in texture pixels, not physics units. Setup scales them when creating the
        /// circle bodies, and Draw uses them unscaled as the sprite's rotation origin.
        /// </summary>
        float[] wheelRadius;

        Vector2 spawnPos;
        /// <summary>
        /// Each wheel's rest offset from the chassis origin in physics units, unrotated. It is used
        /// to place the wheels at spawn and to measure how far a wheel has pulled away from its
        /// mount.
        /// </summary>
        Vector2[] wheelPositions;
        public Body Chasis
        {
            get { return chasis; }
            set { chasis = value; }
        }
        float throttle;
        /// <summary>
        /// Points of a piecewise-linear curve, with X as the raw throttle and Y as the drive
        /// factor. MapThrottleToDrive expects X in ascending order.
        /// </summary>
        Vector2[] throttleMapping;
        int numThrottleMaps;

        public float Throttle
        {
            get { return throttle; }
            set { throttle = value; }
        }

        /// <summary>
        /// Seconds the car has spent tilted past the self-right cutoff. It ramps in the auto
        /// self-right torque and decays while the car is upright.
        /// </summary>
        float selfRightTimer;
        float health;
        float timeBetweenBullets;
        float bulletTimer;
        /// <summary>
        /// Seconds a wheel has been too far from its mount. Past WheelBrokenResetTime the car
        /// explodes.
        /// </summary>
        float wheelBrokenTimer;
        /// <summary>
        /// The collision mask from the setup file, kept so that ResetWheelCollidesWith can restore
        /// it after CheckBroken or SetCurrentColourSwitch has changed the masks.
        /// </summary>
        int collidesWith;

        /// <summary>
        /// A frame countdown for death. 0 means alive, AddDeadExplosion sets it to 2, and Draw
        /// reloads the level when it reaches 1.
        /// </summary>
        int respawn;

        public Color CarColor
        {
            get { return carColor; }
            set { carColor = value; }
        }
        public int CurrentGraphics
        {
            get { return currentGraphics; }
            set { currentGraphics = value; }
        }
        /// <summary>
        /// The cooldown left before another jump is allowed, counted down in Update.
        /// </summary>
        float jumpTimer;
        public Vector2 Position
        {
            get
            {
                return chasis.Position;
            }
        }

        /// <summary>
        /// Gives placeholder values only. The bodies, textures, joints and tuning stay unset until
        /// Setup, and health here is 5 rather than props.MaxHealth until RestoreHealth or DoRespawn
        /// runs.
        /// </summary>
        public Car() : base()
        {
            wheelRadius = null;
            // Each channel is drawn from 0 to 255, since Random.Next excludes its upper bound of
            // 256.
            carColor = new Color(G.TheGame.GeneralRandom.Next(0, 256), G.TheGame.GeneralRandom.Next(0, 256), G.TheGame.GeneralRandom.Next(0, 256));

            WheelTextures = null;

            springs = null;
            throttle = 0.0f;
            numThrottleMaps = 0;
            currentGraphics = 0;

            timeBetweenBullets = 0.3f;
            bulletTimer = 0.0f;
            wheelBrokenTimer = 0.0f;
            health = 5.0f;
            selfRightTimer = 0.0f;

            respawn = 0;
            jumpTimer = 0.0f;
        }

        /// <summary>
        /// Throws away the whole physics world and restarts the current level, rather than moving
        /// this car. Draw calls it on the last frame of the death countdown.
        /// </summary>
        public void Respawn()
        {

            G.MainScreen.World.Clear();
            G.TheGame.StartGame(G.MainScreen.ThisLevel);
        }

        /// <summary>
        /// Resets the car in place instead of rebuilding the world. It moves every body back to the
        /// spawn point with zero rotation and velocity, stops the wheel motors and refills health.
        /// It also moves on to the next wheel and chassis skins and saves those choices through
        /// G.BestTimes.
        /// </summary>
        public void DoRespawn()
        {
            carColor = new Color(G.TheGame.GeneralRandom.Next(0, 256), G.TheGame.GeneralRandom.Next(0, 256), G.TheGame.GeneralRandom.Next(0, 256));
            Chasis.Position = spawnPos;
            Chasis.Rotation = 0.0f;
            Chasis.AngularVelocity = 0.0f;
            Chasis.LinearVelocity = new Vector2(0.0f, 0.0f);

            // Cycles through the wheel skins. For example, with 3 wheel textures the index runs 0,
            // 1, 2, 0, and so on.
            G.BestTimes.NextWheel++;
            if (G.BestTimes.NextWheel >= numWheelTextures)
            {
                G.BestTimes.NextWheel = 0;
            }

            for (int i = 0; i < numWheels; i++)
            {
                // Every wheel gets the same skin, taken from the shared override set.
                WheelTextures[i] = OverrideWheelTextures[G.BestTimes.NextWheel];
                wheels[i].Position = spawnPos + wheelPositions[i];
                wheels[i].Rotation = 0.0f;
                wheels[i].AngularVelocity = 0.0f;
                wheels[i].LinearVelocity = new Vector2(0.0f, 0.0f);
                springs[i].MotorSpeed = 0.0f;
            }
            throttle = 0.0f;
            wheelBrokenTimer = 0.0f;
            // Uses the configured maximum, unlike the constructor's fixed starting value of 5.
            health = props.MaxHealth;
            G.BestTimes.NextCar++;
            if (G.BestTimes.NextCar >= numGraphicsTextures)
            {
                G.BestTimes.NextCar = 0;
            }
            // The chassis skin index wraps the same way as the wheel index, over
            // numGraphicsTextures.
            currentGraphics = G.BestTimes.NextCar;
            // Saved here so that the skin choice carries over to the next run.
            G.BestTimes.Save();
            G.MainScreen.Restarted();
        }
        /// <summary>
        /// Puts the chassis and every wheel back on the mask read from the setup file. This undoes
        /// the Category.None set by CheckBroken or a colour-switch mask.
        /// </summary>
        public void ResetWheelCollidesWith()
        {
            for (int i = 0; i < numWheels; i++)
            {
                wheels[i].CollidesWith = (Category)collidesWith;
            }
            chasis.CollidesWith = (Category)collidesWith;
        }

        /// <summary>
        /// The chassis body's origin is the top-left corner of the collision texture, because its
        /// polygons were built from pixel coordinates. This method therefore rotates half the
        /// texture size by the chassis angle and adds it to the body position. For example, a 100
        /// by 40 pixel texture gives an offset of 50 by 20 pixels, scaled to physics units, before
        /// rotation.
        /// </summary>
        public Vector2 GetCentrePosition()
        {
            Vector2 off = new Vector2(CollisionTexture.Width * 0.5f * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS, CollisionTexture.Height * 0.5f * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS);
            Matrix m;

            Matrix.CreateRotationZ(chasis.Rotation, out m);
            off = Vector2.Transform(off, m);

            return chasis.Position + off;
        }

        /// <summary>
        /// Gives the car one of three fixed colours and makes the chassis and all wheels collide
        /// only with a single category bit: red with bit 3, green with bit 4, blue with bit 5. Any
        /// other index returns early and changes nothing.
        /// </summary>
        public void SetCurrentColourSwitch(int idx)
        {
            int collideMask = 0;
            switch (idx)
            {
                case 0:
                    carColor = Color.Red;
                    collideMask = 1 << 3;// Category.Cat4;
                    break;

                case 1:
                    carColor = new Color(0, 255, 0);
                    collideMask = 1 << 4;//Category.Cat5;
                    break;

                case 2:
                    carColor = Color.Blue;
                    collideMask = 1 << 5;//Category.Cat6;
                    break;

                default:
                    return;
            }
            // This replaces the file's collidesWith mask on the bodies until
            // ResetWheelCollidesWith is called.
            chasis.CollidesWith = (Category)collideMask;

            for (int i = 0; i < numWheels; i++)
            {
                wheels[i].CollidesWith = (Category)collideMask;
            }
        }

        /// <summary>
        /// Plays the explosion sound and adds a three-second explosion animation at the chassis
        /// centre. It then starts the respawn countdown, so Draw shows the loading screen and
        /// reloads the level two frames later.
        /// </summary>
        public void AddDeadExplosion()
        {
            AnimatableObject newExplosion = new AnimatableObject();

            G.SoundManager.PlaySFX(SoundManager.SFX_SHIPEXP, 0.2f);

            newExplosion.SetupAnimatable(G.MainScreen.ExplosionTypes[1]);
            newExplosion.LifeSpan = 3.0f;
            newExplosion.Position = GetCentrePosition();
            G.MainScreen.AddDynamicObject(newExplosion);

            // The check keeps repeated calls during the countdown from restarting it. Each call
            // still adds another explosion and sound.
            if (respawn == 0)
            {
                respawn = 2;
            }
        }

        /// <summary>
        /// Subtracts the projectile's damage from health. Once health has gone below zero, every
        /// further hit calls AddDeadExplosion again.
        /// </summary>
        public override
        void HitByProjectile(Projectile proj)
        {
            health -= proj.HealthPerHit;
            // Strictly below zero, so the car survives a hit that leaves it at exactly 0 health.
            if (health < 0.0f)
            {
                if (chasis != null)
                {
                    AddDeadExplosion();
                }
            }
        }

        /// <summary>
        /// Reads the car's setup file from directory, which needs a trailing separator because file
        /// and asset names are appended straight onto it. Every value in the file sits on the line
        /// after a label line, so each read pair throws the first line away. The number and order
        /// of reads must match the file exactly, or later values are parsed from the wrong lines.
        /// </summary>
        public void Setup(Vector2 startPos, String directory)
        {
            spawnPos = startPos;
            // The text file is opened from a disk path under the content root. Textures are loaded
            // through the content manager using names relative to that root.
            String filename = G.ContentManager.RootDirectory + "/" + directory;
            String filetoload;
            int i;
            String str;
            String assetName;

            filetoload = filename + "CarSetup.txt";

            using (StreamReader sr = new StreamReader(filetoload))
            {
                str = sr.ReadLine();
                str = sr.ReadLine();

                assetName = directory + str;
                CollisionTexture = G.TheGame.Content.Load<Texture2D>(assetName);
                // The next value is the base asset name for the numbered chassis skins, not a
                // texture that is loaded directly.
                str = sr.ReadLine();
                str = sr.ReadLine();
                assetName = directory + str;

                str = sr.ReadLine();
                str = sr.ReadLine();
                // These two counts are parsed with the current culture. The float values below are
                // parsed with the invariant culture, so they expect a '.' decimal point.
                numGraphicsTextures = System.Convert.ToInt32(str);
                str = sr.ReadLine();
                str = sr.ReadLine();
                numWheelTextures = System.Convert.ToInt32(str);
                GraphicsTextures = new Texture2D[numGraphicsTextures];

                for (i = 0; i < numGraphicsTextures; i++)
                {
                    // Skin names are the base name plus a two-digit, 1-based number. For example,
                    // i = 0 gives base + "01" and i = 9 gives base + "10", because the zero pad
                    // stops at i = 9.
                    String texturename = assetName;
                    if (i < 9)
                        texturename = texturename + "0";

                    texturename = texturename + (i + 1);

                    GraphicsTextures[i] = G.TheGame.Content.Load<Texture2D>(texturename);
                }

                OverrideWheelTextures = new Texture2D[numWheelTextures];



                for (i=0; i < numWheelTextures; i++)
                {
                    
                    // Wheel skins follow the same two-digit pattern under the car's directory:
                    // Wheel01, Wheel02, and so on.
                    String wname = directory + "Wheel";
                    if (i < 9)
                        wname = wname + "0";
                    wname = wname + (i + 1);
                    OverrideWheelTextures[i] = G.TheGame.Content.Load<Texture2D>(wname);
                }

                // Copies the collision texture's pixels so that PolygonTools can trace an outline
                // from them. The outline is in texture pixels, with the origin at the top-left.
                uint[] data = new uint[CollisionTexture.Width * CollisionTexture.Height];
                CollisionTexture.GetData(data);

                Vertices texVerts = PolygonTools.CreatePolygon(data, CollisionTexture.Width);

                // Splits the traced outline into convex pieces, because each physics polygon
                // fixture has to be convex.
                List<Vertices> vertList = FarseerPhysics.Common.Decomposition.BayazitDecomposer.ConvexPartition(texVerts);

                // the decomposed parts are in texture pixels, convert them to physics units
                Vector2 vectemp = new Vector2(G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS, G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS);
                foreach (Vertices v in vertList)
                {
                    v.Scale(ref vectemp);
                }

                str = sr.ReadLine();
                str = sr.ReadLine();

                // One density value is shared by every convex piece of the chassis.
                float chassisDensity = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);

                // The car itself is passed as user data to the chassis and, below, to the boundary
                // circles and wheels.
                chasis = BodyFactory.CreateCompoundPolygon(G.MainScreen.World, vertList, chassisDensity, this);
                chasis.BodyType = BodyType.Dynamic; //Dynamic means the chasis will be effected by physics.
                chasis.Position = startPos;

                str = sr.ReadLine();
                str = sr.ReadLine();
                chasis.Friction = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                str = sr.ReadLine();
                str = sr.ReadLine();
                chasis.Restitution = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);

                str = sr.ReadLine();
                str = sr.ReadLine();
                // The next three values are integer mode codes. Update and SelfRight switch on
                // them.
                props.DriveControlType = System.Convert.ToInt32(str);
                str = sr.ReadLine();
                str = sr.ReadLine();
                props.RotationControlType = System.Convert.ToInt32(str);
                str = sr.ReadLine();
                str = sr.ReadLine();
                props.WeaponType = System.Convert.ToInt32(str);
                str = sr.ReadLine();
                str = sr.ReadLine();
                props.MaxMotorSpeed = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                str = sr.ReadLine();
                str = sr.ReadLine();
                props.SelfRightStrength = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                str = sr.ReadLine();
                str = sr.ReadLine();
                props.SelfRightTimeStart = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                str = sr.ReadLine();
                str = sr.ReadLine();
                props.SelfRightTimeFull = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                str = sr.ReadLine();
                str = sr.ReadLine();
                props.RotationControlStrength = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);

                str = sr.ReadLine();
                str = sr.ReadLine();
                props.SelfRightCutoff = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                str = sr.ReadLine();
                str = sr.ReadLine();
                // Stored in physics units, so that CheckBroken can compare it directly with body
                // distances.
                props.WheelBrokenDistance = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture) * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS;
                str = sr.ReadLine();
                str = sr.ReadLine();
                props.WheelBrokenResetTime = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                str = sr.ReadLine();
                str = sr.ReadLine();
                props.MinThrottle = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                str = sr.ReadLine();
                str = sr.ReadLine();
                props.MaxThrottle = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                str = sr.ReadLine();
                str = sr.ReadLine();
                props.ThrottleChangeRate = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);

                str = sr.ReadLine();
                str = sr.ReadLine();
                props.JumpForce = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                str = sr.ReadLine();
                str = sr.ReadLine();
                props.JumpTimer = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                str = sr.ReadLine();
                str = sr.ReadLine();
                props.PushForce = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                str = sr.ReadLine();
                str = sr.ReadLine();
                props.Gravity = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);

                str = sr.ReadLine();
                str = sr.ReadLine();
                // Each throttle map point takes three lines: a label, then X, then Y on the
                // following line with no label between them.
                numThrottleMaps = System.Convert.ToInt32(str);
                throttleMapping = new Vector2[numThrottleMaps];
                for (i = 0; i < numThrottleMaps; i++)
                {
                    str = sr.ReadLine();
                    str = sr.ReadLine();
                    throttleMapping[i].X = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                    str = sr.ReadLine();
                    throttleMapping[i].Y = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);

                }

                Vector2 myb;
                myb = new Vector2();
                str = sr.ReadLine();
                str = sr.ReadLine();
                // Each boundary circle takes seven lines: a label, X, Y, a label, the radius, a
                // label and the density. The positions and radius are in texture pixels.
                int nboundaries = System.Convert.ToInt32(str);
                for (i = 0; i < nboundaries; i++)
                {
                    str = sr.ReadLine();
                    str = sr.ReadLine();
                    myb.X = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                    str = sr.ReadLine();
                    myb.Y = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                    str = sr.ReadLine();
                    str = sr.ReadLine();
                    float brad = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                    str = sr.ReadLine();
                    str = sr.ReadLine();
                    float boundaryDensity = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                    // Adds an extra circular fixture to the chassis at the given pixel offset,
                    // converted to physics units. Its density adds to the chassis mass.
                    FarseerPhysics.Factories.FixtureFactory.AttachCircle(brad * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS, boundaryDensity, chasis, myb* G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS, this);
                }

                // Set after the boundary circles are attached, so that the body-level setting
                // covers those fixtures as well.
                chasis.CollisionCategories = Category.Cat2;

                str = sr.ReadLine();
                str = sr.ReadLine();
                // Read as an integer bit mask and cast to Category. It is shared by the chassis
                // and every wheel.
                collidesWith = System.Convert.ToInt32(str);
                chasis.CollidesWith = (Category)collidesWith;
                str = sr.ReadLine();
                str = sr.ReadLine();
                // At most two, because the wheels array holds two bodies.
                numWheels = System.Convert.ToInt32(str);

                WheelTextures = new Texture2D[numWheels];
                springs = new LineJoint[numWheels];
                wheelRadius = new float[numWheels];
                wheelPositions = new Vector2[numWheels];

                // Each wheel reads, in order, its texture, radius, density, an X/Y mount offset,
                // friction, an X/Y spring axis, maximum motor torque, motor on/off, spring
                // frequency and damping ratio.
                for (i = 0; i < numWheels; i++)
                {
                    str = sr.ReadLine();
                    str = sr.ReadLine();
                    String wheeltexture = directory  + str;
                    WheelTextures[i] = G.TheGame.Content.Load<Texture2D>(wheeltexture);
                    str = sr.ReadLine();
                    str = sr.ReadLine();
                    wheelRadius[i] = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                    str = sr.ReadLine();
                    str = sr.ReadLine();
                    float wheelDensity = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);

                    wheels[i] = BodyFactory.CreateCircle(G.MainScreen.World, wheelRadius[i] * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS, wheelDensity, this);
                    str = sr.ReadLine();
                    str = sr.ReadLine();
                    float xval = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                    str = sr.ReadLine();
                    float yval = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);

                    wheels[i].BodyType = BodyType.Dynamic;

                    // The offset is in pixels relative to the chassis origin. It is stored in
                    // physics units so that DoRespawn and CheckBroken can reuse it.
                    wheelPositions[i] = new Vector2(xval, yval) * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS;
                    wheels[i].Position = startPos + wheelPositions[i];

                    // Wheels use their own category, distinct from the chassis's Cat2, while
                    // sharing the chassis's collidesWith mask.
                    wheels[i].CollisionCategories = Category.Cat3;

                    wheels[i].CollidesWith = (Category)collidesWith;


                    str = sr.ReadLine();
                    str = sr.ReadLine();
                    wheels[i].Friction = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);

                    Vector2 springAxis;

                    str = sr.ReadLine();
                    str = sr.ReadLine();
                    springAxis.X = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                    str = sr.ReadLine();
                    springAxis.Y = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);

                    // The joint anchor is the wheel's world position and springAxis is the
                    // suspension axis, scaled to physics units; the wheel must be positioned
                    // before this line.
                    springs[i] = new LineJoint(chasis, wheels[i], wheels[i].Position, springAxis * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS);


                    // Starts with the motor stopped. Update sets the speed from the throttle on
                    // every frame.
                    springs[i].MotorSpeed = 0.0f;

                    str = sr.ReadLine();
                    str = sr.ReadLine();
                    springs[i].MaxMotorTorque = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);


                    str = sr.ReadLine();
                    str = sr.ReadLine();
                    // Convert.ToBoolean accepts only "True" or "False", in any letter case, and
                    // throws on anything else.
                    springs[i].MotorEnabled = Convert.ToBoolean(str);
                    str = sr.ReadLine();
                    str = sr.ReadLine();
                    springs[i].Frequency = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
                    str = sr.ReadLine();
                    str = sr.ReadLine();
                    springs[i].DampingRatio = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);

                    // The joint only takes effect once it has been added to the world.
                    G.MainScreen.World.AddJoint(springs[i]);
                }
            }

        }

        /// <summary>
        /// Keeps the car from staying flipped, using the mode in props.RotationControlType. Auto
        /// mode applies a restoring torque that is phased in over time, direction mode does
        /// nothing, and manual mode applies torque from the left stick's vertical axis.
        /// </summary>
        public void SelfRight(float time)
        {
            // Wraps the stored angle into the range -pi to pi, so the cutoff tests below see the
            // tilt in one direction rather than accumulated turns.
            while (chasis.Rotation > MathHelper.Pi)
                chasis.Rotation -= MathHelper.TwoPi;
            while (chasis.Rotation < -MathHelper.Pi)
                chasis.Rotation += MathHelper.TwoPi;

            switch (props.RotationControlType)
            {
                case CarProperties.ROTATION_CONTROL_TYPE_AUTO:
                    {
                        float comp = 0.0f;
                        // The timer always gains time here. The upright branch below then takes
                        // away twice as much, so a net decay of one second per second.
                        selfRightTimer += time;
                        if (chasis.Rotation > props.SelfRightCutoff)
                        {
                            // Torque grows with the tilt past the cutoff and turns the car back.
                            comp = (props.SelfRightCutoff - chasis.Rotation) * props.SelfRightStrength;
                        }
                        else if (chasis.Rotation < -props.SelfRightCutoff)
                        {
                            // Mirrors the case above for a tilt the other way, giving a positive
                            // torque that turns the car back.
                            comp = (-props.SelfRightCutoff - chasis.Rotation) * props.SelfRightStrength;
                        }
                        else
                        {
                            // Within the cutoff, comp stays 0, so any torque applied below is
                            // zero. For example, with a cutoff of 0.5 a rotation of 0.3 falls in
                            // this branch.
                            selfRightTimer -= 2.0f * time;
                            if (selfRightTimer < 0.0f)
                            {
                                selfRightTimer = 0.0f;
                            }
                        }
                        // A full time of almost zero turns the ramp off, so the restoring torque
                        // applies at once with no delay.
                        if (props.SelfRightTimeFull < 0.01f)
                        {
                            chasis.ApplyTorque(comp);
                        }
                        else
                        {
                            // No torque is applied until the car has been tilted for longer than
                            // SelfRightTimeStart.
                            if (selfRightTimer > props.SelfRightTimeStart)
                            {
                                if (selfRightTimer < props.SelfRightTimeFull)
                                {
                                    // A linear ramp from 0 at the start time to 1 at the full
                                    // time. For example, with start 1 s, full 3 s and a timer of 2
                                    // s, fract is 0.5, so half the torque is applied.
                                    float fract = (selfRightTimer - props.SelfRightTimeStart) / (props.SelfRightTimeFull - props.SelfRightTimeStart);
                                    comp *= fract;
                                }
                                else
                                {
                                    // Capping the timer at the full time keeps it from building
                                    // up. Once the car is upright, it then takes only about
                                    // SelfRightTimeFull seconds to decay.
                                    selfRightTimer = props.SelfRightTimeFull;

                                }
                                chasis.ApplyTorque(comp);
                            }
                        }
                    }
                    break;

                case CarProperties.ROTATION_CONTROL_TYPE_DIRECTION:
                    break;
                case CarProperties.ROTATION_CONTROL_TYPE_MANUAL:
                    {

                        // Stick input is read only while the controller is connected. Otherwise no
                        // manual torque is applied.
                        if (XInputHelper.GamePads[G.ControllerIdx].IsConnected() == true)
                        {
                            chasis.ApplyTorque(XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftY * props.RotationControlStrength);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Converts the raw throttle into a drive factor by linear interpolation between the
        /// throttleMapping points. With fewer than two points the throttle is returned unchanged,
        /// and inputs outside the first and last X return the end Y values.
        /// </summary>
        public float MapThrottleToDrive(float thr)
        {
            if (numThrottleMaps < 2)
            {
                return thr;
            }
            if (thr <= throttleMapping[0].X)
            {
                return throttleMapping[0].Y;
            }
            if (thr >= throttleMapping[numThrottleMaps - 1].X)
            {
                return throttleMapping[numThrottleMaps - 1].Y;
            }

            int closest = 0;

            // The scan stops at the first segment whose upper X is at least thr. The end checks
            // above guarantee such a segment exists, and that thr is above that segment's lower X.
            for (; thr > throttleMapping[closest + 1].X; closest++);

            int upper = closest + 1;

            // With ascending X values, the checks above make this strictly positive. For example,
            // with points (0, 0), (0.5, 0.2) and (1, 1), thr = 0.75 stops on the segment from 0.5
            // to 1, so range = 0.5.
            float range = throttleMapping[upper].X - throttleMapping[closest].X;

            float part = (thr - throttleMapping[closest].X) / range;

            float rem = (1.0f - part);

            // Continuing the example: part = 0.5, so the result is 0.5 * 0.2 + 0.5 * 1 = 0.6.
            float res = rem * throttleMapping[closest].Y + part * throttleMapping[upper].Y;

            return res;
        }

        /// <summary>
        /// Treats a wheel as broken off when it is farther than WheelBrokenDistance from where its
        /// mount should be, given the chassis position and rotation. While a wheel is broken, both
        /// wheels stop colliding and a timer builds toward an explosion. Once the wheels are back
        /// in range, the timer winds down.
        /// </summary>
        public void CheckBroken(float elapsed)
        {
            // Sized for two wheels. The test below checks wheels 0 and 1 only.
            float[] lengthsOut = new float[2];
            Matrix m;

            Matrix.CreateRotationZ(Chasis.Rotation, out m);

            for (int i = 0; i < numWheels; i++)
            {
                // Rotating the rest offset by the chassis angle and adding the chassis position
                // gives the point where the wheel belongs in the world.
                Vector2 wp = Vector2.Transform(wheelPositions[i], m);
                wp += Chasis.Position;
                lengthsOut[i] = (wp - wheels[i].Position).Length();
            }

            if (lengthsOut[0] > props.WheelBrokenDistance || lengthsOut[1] > props.WheelBrokenDistance)
            {
                wheelBrokenTimer += elapsed;
                // The wheels are left with no collisions until something calls
                // ResetWheelCollidesWith.
                wheels[0].CollidesWith = Category.None;
                wheels[1].CollidesWith = Category.None;

                // The timer has to exceed the reset time for this call. AddDeadExplosion then runs
                // on every later frame while it stays that high.
                if (wheelBrokenTimer > props.WheelBrokenResetTime)
                {
                    AddDeadExplosion();
                }
            }
            else
            {
                // The timer counts back down at the same rate it rose, so a short separation is
                // forgotten after about as long as it lasted.
                if (wheelBrokenTimer > 0.0f)
                {
                    wheelBrokenTimer -= elapsed;
                }
            }
        }

        /// <summary>
        /// Runs one frame of control. In order it counts down the cooldowns, reads the gamepad to
        /// jump, push, set the throttle and fire, then clamps and shapes the throttle and sets the
        /// wheel motor speeds. After that it self-rights, checks for broken wheels, handles falling
        /// off the screen and regenerates health. bFinished stops a fall from killing the car once
        /// the level is over.
        /// </summary>
        public override
        void Update(GameTime gameTime, bool bFinished)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Both cooldowns can end a little below zero, and the <= 0 tests later treat that as
            // ready.
            if (jumpTimer > 0.0f)
            {
                jumpTimer -= elapsed;
            }
            if (bulletTimer > 0.0f)
            {
                bulletTimer -= elapsed;
            }

            bool bBraking = false;
            bool bAccelerating = false;

            if (XInputHelper.GamePads[G.ControllerIdx].IsConnected() == true)
            {
                float tx=0.0f;

                switch (props.DriveControlType)
                {
                    case CarProperties.DRIVE_CONTROL_TYPE_NORMAL:
                        tx = XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftX;
                        break;
                    default:
                        tx = XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftX;
                        break;

                }


                // Any of three buttons triggers a jump, but only once the previous jump's cooldown
                // has run out.
                if (( XInputHelper.GamePads[G.ControllerIdx].LeftTriggerPressed || 
                    XInputHelper.GamePads[G.ControllerIdx].RightTriggerPressed ||
                    XInputHelper.GamePads[G.ControllerIdx].APressed)
                    && jumpTimer <= 0.0f)
                {
                    // Negative Y is up in this world, the opposite of the screen-height test
                    // further down.
                    chasis.ApplyLinearImpulse(new Vector2(0.0f, -props.JumpForce));
                    jumpTimer = props.JumpTimer;
                }

                // Pushes the chassis directly from the left stick on every frame, separately from
                // the wheel motors. The Y axis is negated so that pushing the stick up pushes the
                // car up.
                Vector2 impulse = new Vector2(XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftX, -XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftY);
                impulse *= props.PushForce;
                chasis.ApplyLinearImpulse(impulse);



                // A stick pushed beyond half way counts as accelerating or braking. These flags
                // feed the speed-based throttle adjustment below.
                if (tx > 0.5f)
                {
                    bAccelerating = true;
                }
                else if (tx < -0.5f)
                {
                    bBraking = true;
                }

                switch (props.DriveControlType)
                {
                    case CarProperties.DRIVE_CONTROL_TYPE_NORMAL:
                        throttle = tx;
                        break;
                    default:
                        // In any mode other than normal, the stick sets how fast the throttle
                        // changes rather than its value. For example, with a rate of 2 and the
                        // stick fully right, the throttle rises by 2 per second.
                        throttle += elapsed * props.ThrottleChangeRate * tx;
                        break;

                }
                switch (props.WeaponType)
                {
                    case CarProperties.WEAPON_TYPE_NONE:
                        break;
                    default:
                        {
                            float rx = XInputHelper.GamePads[G.ControllerIdx].ThumbStickRightX;
                            float ry = -XInputHelper.GamePads[G.ControllerIdx].ThumbStickRightY;
                            // The fire threshold uses the sum of the absolute axis values, so a
                            // diagonal push fires sooner than a push straight along one axis.
                            float rightStickAmount = Math.Abs(rx)+Math.Abs(ry);

                            if (rightStickAmount > 0.5f && bulletTimer <= 0.0f)
                            {
                                Projectile p = new Projectile();
                                p.SetupAnimatable(Images.BulletAnims[0]);

                                Vector2 bullimp = new Vector2(rx, ry);
                                // Normalized so that the bullet's speed does not depend on how far
                                // the stick is pushed.
                                bullimp.Normalize();

                                float imp = 70.0f;

                                Vector2 finalimp1 = imp * bullimp;

                                // Adds the car's velocity only when the car is moving toward the
                                // firing direction, so bullets fired forward are not outrun by the
                                // car.
                                if (Vector2.Dot(bullimp, chasis.LinearVelocity) > 0.0f)
                                {
                                    finalimp1 = finalimp1 + chasis.LinearVelocity;
                                }

                                p.SetupProjectile(GetCentrePosition(), finalimp1, 25.0f, 1.0f, Projectile.FLAG_HITENEMY);
                                p.LifeSpan = 60.0f;

                                G.MainScreen.AddDynamicObject(p);
                                // The 0.3 second cooldown limits firing to about three shots per
                                // second.
                                bulletTimer = timeBetweenBullets;
                            }
                        }

                        break;
                }
            }

            // This clamp also covers the case with no controller, when the throttle keeps its last
            // value.
            if (throttle < props.MinThrottle)
            {
                throttle = props.MinThrottle;
            }
            if (throttle > props.MaxThrottle)
            {
                throttle = props.MaxThrottle;
            }

            // Horizontal speeds from -30 to 100 map linearly onto the throttle range. When
            // braking, the throttle cannot exceed the value for the current speed, and when
            // accelerating it cannot fall below it.
            float maxvel = 100.0f;
            float minvel = -30.0f;
            float vel = chasis.LinearVelocity.X;

            if (bBraking && vel < maxvel)
            {
                if (vel < minvel)
                {
                    vel = minvel;
                }
                float vr = maxvel - minvel;
                float vf = (vel - minvel) / vr;
                // For example, at a speed of 35 with a throttle range of -1 to 1, vf = (35 + 30) /
                // 130 = 0.5, which maps to 0.5 * 2 - 1 = 0. Braking then caps the throttle at 0.
                vf = vf * (props.MaxThrottle - props.MinThrottle) + props.MinThrottle;
                if (vf < throttle)
                {
                    throttle = vf;
                }
            }
            else if (bAccelerating && vel > minvel)
            {
                // Speeds above 100 count as 100, which gives the maximum throttle.
                if (vel > maxvel)
                {
                    vel = maxvel;
                }
                float vr = maxvel - minvel;
                float vf = (vel - minvel) / vr;
                vf = vf * (props.MaxThrottle - props.MinThrottle) + props.MinThrottle;
                if (vf > throttle)
                {
                    throttle = vf;
                }
            }
                      

            float vt = MapThrottleToDrive(throttle);

            // Both wheels are driven at the same speed. With a drive factor of 0.6 and a
            // MaxMotorSpeed of 50, each motor turns at 30.
            springs[0].MotorSpeed = props.MaxMotorSpeed * vt;
            springs[1].MotorSpeed = props.MaxMotorSpeed * vt;

            SelfRight(elapsed);

            CheckBroken(elapsed);

            // Falling below the bottom of the physics screen kills the car, or in the final
            // challenge restarts it from level 1 with its time reset.
            if (Chasis.Position.Y > G.GameSettings.PHYSICS_SCREEN_HEIGHT)
            {
                if (bFinished == false)
                {
                                       
                    if (G.TheGame.FinalChallengeLevel > 0)
                    {
                        G.MainScreen.World.Clear();
                        G.TheGame.FinalChallengeTime = 0.0f;
                        G.TheGame.FinalChallengeLevel = 1;
                        G.TheGame.StartGame(G.TheGame.FinalChallengeLevel);
                    }
                    else
                    {
                        AddDeadExplosion();
                    }
                    
                }
            }

            // Health regenerates at HealthRegen per second up to the maximum. A car at or below
            // zero also regenerates while its death countdown runs.
            if (health < props.MaxHealth)
            {
                health += elapsed * props.HealthRegen;
                if (health > props.MaxHealth)
                {
                    health = props.MaxHealth;
                }
            }
        }

        /// <summary>
        /// Refills health to the configured maximum, replacing the constructor's starting value.
        /// </summary>
        public void RestoreHealth()
        {
            health = props.MaxHealth;
        }

        public void DrawEnergy(SpriteBatch batch)
        {
            // The bar is 200 pixels wide at full health and shrinks in proportion. For example,
            // half health gives a 100 pixel bar.
            float xs = 200.0f*health / props.MaxHealth;
            Rectangle panel = new Rectangle(950, 560, (int)xs, 20);

            batch.Draw(Images.BlankWhite, panel, Color.OrangeRed);
        }

        /// <summary>
        /// Draws the chassis and wheels in graphics units, shifted left by the horizontal scroll
        /// offset. During the death countdown it also covers the screen with the loading image and
        /// restarts the level on the countdown's last frame.
        /// </summary>
        public override
        void Draw(SpriteBatch batch, int drawoffset)
        {
            Vector2 drawOffset = new Vector2(drawoffset, 0.0f);

            // The chassis rotates about the texture's top-left corner, matching the body origin
            // set up from the collision texture's pixels.
            batch.Draw(GraphicsTextures[currentGraphics], chasis.Position * G.GameSettings.SCALE_PHYSICS_TO_GRAPHICS - drawOffset, null, carColor, chasis.Rotation, new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 0.0f);

            for (int i = 0; i < numWheels; i++)
            {
                // Each wheel rotates about the point (radius, radius) in texture pixels, which is
                // the centre of a wheel texture that is twice the radius across.
                batch.Draw(WheelTextures[i], wheels[i].Position * G.GameSettings.SCALE_PHYSICS_TO_GRAPHICS - drawOffset, null, Color.White, wheels[i].Rotation, new Vector2(wheelRadius[i], wheelRadius[i]), 1.0f, SpriteEffects.None, 0.0f);
            }
            // The loading image is drawn on the frame before the level reload as well as on the
            // frame of the reload, so it is on screen while the restart runs.
            if (respawn > 0)
            {
                Rectangle backrec = new Rectangle(0, 0, 1280, 720);
                batch.Draw(Images.LoadingScreen2, backrec, new Color(255, 255, 255, 255));
                if (respawn == 1)
                {
                    Respawn();
                }
                respawn--;
            }
        }
    }
}
