/*
 * Base for game objects that update and draw each frame and may expire. Update counts LifeSpan
 * down in seconds and asks G.MainScreen to remove the object when it runs out. Draw is empty for
 * subclasses to fill. Next and Previous are links that this class only stores.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision;
using FarseerPhysics.Factories;
using FarseerPhysics.DebugViews;

namespace Cars
{
    public class DynamicObject
    {
        DynamicObject next;
        DynamicObject previous;

        float lifeSpan;

        public DynamicObject Next
        {
            get { return next; }
            set { next = value; }
        }

        public DynamicObject Previous
        {
            get { return previous; }
            set { previous = value; }
        }

        public float LifeSpan
        {
            get { return lifeSpan; }
            set { lifeSpan = value; }
        }

        public DynamicObject()
        {
            next = null;
            previous = null;
            // A negative value means the object never expires; only values above zero count down.
            lifeSpan = -1.0f;
        }

        public virtual void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (lifeSpan > 0.0f)
            {
                lifeSpan -= elapsed;
                // Removal runs once. For example, 0.02 left with 1/60 s frames drops below zero on
                // the second frame, and the outer check then stops any further counting.
                if (lifeSpan <= 0.0f)
                {
                    G.MainScreen.RemoveDynamicObject(this);
                }
            }
        }

        public virtual void Draw(SpriteBatch batch, int drawoffset)
        {
        }
    }
}
