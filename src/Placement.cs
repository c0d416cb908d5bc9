/*
 * Base class for objects placed in a level. Every virtual hook is a no-op, and subclasses override
 * only the ones they need. It also carries links for a singly linked list: the Next pointer, the
 * owning LevelLayer, and an InList value. The constructor sets InList to -1 and both references to
 * null.
 */
using System.IO;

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
    public class Placement
    {
        // Linked list
        Placement next;
        LevelLayer ownerLayer;
        /// <summary>
        /// Set to -1 in the constructor; the code elsewhere in the document never reads or changes
        /// it.
        /// </summary>
        int inList;

        public Placement Next
        {
            get { return next; }
            set { next = value; }
        }
        public LevelLayer OwnerLayer
        {
            get { return ownerLayer; }
            set { ownerLayer = value; }
        }
        public int InList
        {
            get { return inList; }
            set { inList = value; }
        }

        // Constructor
        public Placement()
        {
            next = null;
            inList = -1;
            ownerLayer = null;
        }

        // Virtual methods
        public virtual void LoadInfo(StreamReader sr)
        {
        }
        public virtual void Update(GameTime gameTime, bool bFinished)
        {
        }
        public virtual void HitByProjectile(Projectile proj)
        {
        }
        public virtual void HitByPhysics(Physics phy)
        {
        }
        public virtual void Draw(SpriteBatch batch, int drawoffset)
        {
        }
        public virtual void Destroy()
        {
        }
    }
}
