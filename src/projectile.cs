/*
 * Runs a physics projectile that keeps a fixed velocity and explodes and disappears on its first
 * contact or after three seconds. SetupProjectile must run first: it creates the Farseer body,
 * hooks MyOnCollision and builds the collision mask from the FLAG bits. Each Update forces the
 * stored velocity back onto the body, copies its position and turns the sprite to face along the
 * velocity. Destroy removes both the body and the object from the screen.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Controllers;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;

namespace Cars
{
  public class Projectile : AnimatableObject
  {
    /// <summary>
    /// Bits combined in SetupProjectile's flags argument; each flag left unset removes categories
    /// from the collision mask.
    /// </summary>
    public const int FLAG_HITPLAYER = (1<<0);
    public const int FLAG_HITENEMY = (1<<1);
    public const int FLAG_HITBULLETS = (1<<2);

    protected Body controlBody;
    protected Vector2 velocity;
    protected float healthPerHit;
    protected float timeremaining;
    protected int projectileFlags;

    public Vector2 Velocity
    {
      get
      {
        return velocity;
      }
      set
      {
        velocity = value;
      }
    }

    public float HealthPerHit
    {
      get
      {
        return healthPerHit;
      }
      set
      {
        healthPerHit = value;
      }
    }

    public Projectile() : base()
    {
      healthPerHit = 1.0f;
      timeremaining = 3.0f;
    }

    /// <summary>
    /// Runs for each contact of the projectile's fixture. The null check stops a second contact
    /// after Destroy from exploding again. The struck Placement is read from whichever fixture's
    /// UserData is set and is not a BodyType, f1 first, and is told of the hit after the projectile
    /// is gone.
    /// </summary>
    public bool MyOnCollision(Fixture f1, Fixture f2, Contact contact)
    {
      if (controlBody == null)
      {
        return true;
      }
      AddExplosion();
      Destroy();
      Placement p = null;
      if (f1.UserData!=null && f1.UserData.GetType()!=typeof(BodyType))
      {
        p = (Placement)f1.UserData;
      }
      else
      if (f2.UserData != null && f2.UserData.GetType() != typeof(BodyType))
      {
        p = (Placement)f2.UserData;
      }
      if (p!=null)
      {
        p.HitByProjectile(this);
      }
      return true;
    }


    public void SetupProjectile(Vector2 Pos, Vector2 vel, float radius, float density, int flags)
    {
      float pr = radius * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS;
      controlBody = BodyFactory.CreateBody(G.MainScreen.World);
      Fixture F1 = FixtureFactory.AttachCircle(pr, density, controlBody);
      F1.OnCollision += MyOnCollision;
      controlBody.BodyType = BodyType.Dynamic;
      controlBody.Position = Pos;
      controlBody.IgnoreGravity = true;
      controlBody.CollisionCategories = Category.Cat5;
      
      // Example: flags = FLAG_HITENEMY clears Cat2, Cat3 and Cat5, so the body collides with Cat4
      // and the other categories only.
      Category colwith = Category.All;
      if ((flags & FLAG_HITPLAYER) == 0)
      {
        colwith &= ~(Category.Cat2 | Category.Cat3);
      }
      if ((flags & FLAG_HITENEMY) == 0)
      {
        colwith &=  ~(Category.Cat4);
      }
      if ((flags & FLAG_HITBULLETS) == 0)
      {
        colwith &=  ~(Category.Cat5);
      }
      controlBody.CollidesWith = colwith;

      controlBody.LinearVelocity = vel;
      // Kept so that Update can reapply it every frame, which holds speed and direction constant.
      velocity = vel;
      projectileFlags = flags;
    }

    public void AddExplosion()
    {
      AnimatableObject ani = new AnimatableObject();
      G.SoundManager.PlaySFX(SoundManager.SFX_HITEXP, 0.05f);
      ani.Position = position;
      ani.SetupAnimatable(G.MainScreen.ExplosionTypes[0]);
      ani.LifeSpan = 2.0f;
      G.MainScreen.AddDynamicObject(ani);
    }

    public void Destroy()
    {
      if (controlBody != null)
      {
        G.MainScreen.World.RemoveBody(controlBody);
      }
      controlBody = null;
      G.MainScreen.RemoveDynamicObject(this);
    }

    public override void Update(GameTime gameTime)
    {
      float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
      Vector2 n;
      if (controlBody != null)
      {
        controlBody.LinearVelocity = velocity;
        position = controlBody.Position;
        // Normalise velocity and work out angle from it
        n = velocity;
        // Acos gives 0 to pi from X alone, so the sign of Y picks the half. For velocity (0, -5),
        // acos(0) = pi/2 and Y is negative, so the rotation is 2pi - pi/2 = 3pi/2.
        n.Normalize();
        if (n.Y > 0) // 0 to 180
        {
          controlBody.Rotation = (float)Math.Acos(n.X);
        }
        else // 180 to 360
        {
          controlBody.Rotation = (float)(Math.PI*2 - Math.Acos(n.X));
        }
        rotation = controlBody.Rotation;
      }

      timeremaining -= dt;
      if (timeremaining<0.0)
      {
        // An expiring projectile shows an explosion only when position.Y is above zero; otherwise
        // it is removed without one.
        if (position.Y > 0.0f)
        {
          AddExplosion();
        }
        Destroy();
      }

      base.Update(gameTime);


    }
  }
}
