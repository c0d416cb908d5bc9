/*
 * Shows a full-screen hint that waits for one chosen input, then reports completion through
 * G.MainScreen.HintDone. HintPopup draws a background picture over the whole screen and lets the
 * TextPopup base draw the text on top. It then draws icons for the expected button or stick. A
 * press timer, counted down in Update, blocks all input and hides the icons at first, so presses
 * in the popup's first tenth of a second are ignored. Hintinfo is a plain record of hint settings
 * whose defaults match the popup's button type and delay.
 */
using System;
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
  /// <summary>
  /// Settings for one hint; Type uses the same Button constants that HintPopup compares against,
  /// and PressTimer defaults to the same 0.1 seconds as the popup's own delay.
  /// </summary>
  public class Hintinfo
  {
    public string Text;
    public float Dist;
    public int Level;
    public int Type;
    public float PressTimer;

    public Hintinfo()
    {
      Text = "";
      Dist = 0;
      Level = 1;
      Type = Button.ButtonType_A; // 0 - A, 3 - B, 8 - X
      PressTimer = 0.1f;
    }
  }

  /// <summary>
  /// The type passed to the constructor fixes which input completes the hint; both input handlers
  /// and Render read it.
  /// </summary>
  public class HintPopup : TextPopup
  {
    int topheight;
    Texture2D backPic;
    /// <summary>
    /// Seconds left before input is accepted and icons are drawn; any value above zero blocks, and
    /// it counts down to zero or slightly below.
    /// </summary>
    float pressTimer;
    int type;

    /// <summary>
    /// Lets the owner change the delay after construction; setting it to 0 makes the popup respond
    /// at once.
    /// </summary>
    public float PressTimer
    {
      get
      {
        return pressTimer;
      }
      set
      {
        pressTimer = value;
      }
    }

    public HintPopup(Texture2D pic, int tp)
    {
      topheight = 230;
      backPic = pic;
      SetCentreAndMargin(400, 220);
      pressTimer = 0.1f;
      type = tp;
      SetNumberOfLines(20);
    }

    /// <summary>
    /// Completes the hint when the matching stick's X goes past 0.8 either way, e.g. X = -0.9 on
    /// the left stick; Y is ignored. Unlike a completing button press, the call still falls through
    /// to the base handler afterwards.
    /// </summary>
    public override bool PassThumbStick(float X, float Y, bool bRight, GameTime gameTime)
    {
      if (pressTimer > 0)
      {
        return false;
      }
      // for type 1, left stick pushed sideways
      if (type==Button.ButtonType_LeftStick && !bRight)
      {
        if (X > 0.8f || X < -0.8f)
        {
          G.MainScreen.HintDone();
        }
      }

      // for type 2, right stick pushed sideways
      if (type==Button.ButtonType_RightStick)
      {
        if (bRight)
        {
          if (X > 0.8f || X < -0.8f)
          {
            G.MainScreen.HintDone();
          }
        }
      }

      return base.PassThumbStick(X, Y, bRight, gameTime);
    }

    // type 9 means a or x or b
    // type 10 means a or b
    // type 11 means b or x
    // type 12 means a or x
    public override bool PassButtonPress(int button, GameTime gameTime)
    {
      if (pressTimer > 0)
      {
        return false;
      }
      if (nextPopup!=null)
      {
        return base.PassButtonPress(button, gameTime);
      }

      if (type == Button.ButtonType_RGB)
      {
        if (button == Button.ButtonType_A || button == Button.ButtonType_B || button == Button.ButtonType_X)
        {
          G.MainScreen.HintDone();
          return false;
        }
      }

      if (type == Button.ButtonType_RG)
      {
        if (button == Button.ButtonType_A || button == Button.ButtonType_B)
        {
          G.MainScreen.HintDone();
          return false;
        }
      }
 
     
      if (type == Button.ButtonType_RB)
      {
        if (button == Button.ButtonType_B || button == Button.ButtonType_X)
        {
          G.MainScreen.HintDone();
          return false;
        }
      }
      if (type == Button.ButtonType_GB)
      {
        if (button == Button.ButtonType_A || button == Button.ButtonType_X)
        {
          G.MainScreen.HintDone();
          return false;
        }
      }

      // This exact match covers the single-button types such as A, B or X, because the combined
      // types are handled above.
      if (type == button)
      {
        G.MainScreen.HintDone();
        return false;
      }

      return base.PassButtonPress(button, gameTime);
    }

    public override void Update(GameTime gameTime)
    {
      // Counts down by frame time, so 0.1 seconds passes in about six frames at 60 frames per
      // second.
      float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
      if (pressTimer>0)
      {
        pressTimer -= dt;
      }      
      base.Update(gameTime);
    }

    public override void Render(SpriteBatch spriteBatch, GameTime gameTime)
    {
      // The background is stretched over the full 1280x720 screen and drawn before the base text,
      // so the text appears on top.
      Rectangle r = new Rectangle(0, 0, 1280, 720);
      spriteBatch.Draw(backPic, r, new Color(255, 255, 255, 255));
      base.Render(spriteBatch, gameTime);

      // Icons are 80 pixels square at y 510 and centred on x 640. One icon at 600 spans 600 to
      // 680; two at 540 and 660 span 540 to 740; three at 480, 600 and 720 span 480 to 800.
      if (pressTimer<=0)
      {
        if (type==Button.ButtonType_A)
        {
          Rectangle r2 = new Rectangle(600, 510, 80, 80);
          spriteBatch.Draw(Images.ButtonA, r2, new Color(255, 255, 255, 255));
        }

        if (type==Button.ButtonType_B)
        {
          Rectangle r2 = new Rectangle(600, 510, 80, 80);
          spriteBatch.Draw(Images.ButtonB, r2, new Color(255, 255, 255, 255));
        }

        if (type == Button.ButtonType_X)
        {
          Rectangle r2 = new Rectangle(600, 510, 80, 80);
          spriteBatch.Draw(Images.ButtonX, r2, new Color(255, 255, 255, 255));
        }

        if (type == Button.ButtonType_RGB)
        {
          Rectangle r2 = new Rectangle(480, 510, 80, 80);
          spriteBatch.Draw(Images.ButtonB, r2, new Color(255, 255, 255, 255));
          r2 = new Rectangle(600, 510, 80, 80);
          spriteBatch.Draw(Images.ButtonA, r2, new Color(255, 255, 255, 255));
          r2 = new Rectangle(720, 510, 80, 80);
          spriteBatch.Draw(Images.ButtonX, r2, new Color(255, 255, 255, 255));
        }
        if (type == Button.ButtonType_RG)
        {
          Rectangle r2 = new Rectangle(540, 510, 80, 80);
          spriteBatch.Draw(Images.ButtonB, r2, new Color(255, 255, 255, 255));
          r2 = new Rectangle(660, 510, 80, 80);
          spriteBatch.Draw(Images.ButtonA, r2, new Color(255, 255, 255, 255));
        }
        if (type == Button.ButtonType_RB)
        {
          Rectangle r2 = new Rectangle(540, 510, 80, 80);
          spriteBatch.Draw(Images.ButtonB, r2, new Color(255, 255, 255, 255));
          r2 = new Rectangle(660, 510, 80, 80);
          spriteBatch.Draw(Images.ButtonX, r2, new Color(255, 255, 255, 255));
        }
        if (type == Button.ButtonType_GB)
        {
          Rectangle r2 = new Rectangle(540, 510, 80, 80);
          spriteBatch.Draw(Images.ButtonA, r2, new Color(255, 255, 255, 255));
          r2 = new Rectangle(660, 510, 80, 80);
          spriteBatch.Draw(Images.ButtonX, r2, new Color(255, 255, 255, 255));
        }
        if (type == Button.ButtonType_LeftStick)
        {
          Rectangle r2 = new Rectangle(600, 510, 80, 80);
          spriteBatch.Draw(Images.LeftStick, r2, new Color(255, 255, 255, 255));
        }
        if (type == Button.ButtonType_RightStick)
        {
          Rectangle r2 = new Rectangle(600, 510, 80, 80);
          spriteBatch.Draw(Images.RightStick, r2, new Color(255, 255, 255, 255));
        }
        if (type == Button.ButtonType_Triggers)
        {
          Rectangle r2 = new Rectangle(600, 510, 80, 80);
          spriteBatch.Draw(Images.Triggers, r2, new Color(255, 255, 255, 255));
        }


      }
    }

  }
}
