/*
 * Loads the fonts, screen and HUD textures, and projectile animations that the rest of the game
 * draws, and keeps them in static fields so any screen or popup can read them without a reference
 * to the game. The class sits in the game's inheritance chain, so the framework calls LoadContent
 * once the graphics device is ready; until then every field is null. TextPopup reads the fonts and
 * button icons, and the start screen reads the title images, so those must not be drawn before
 * LoadContent has run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Cars
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class Images : Microsoft.Xna.Framework.Game
	{
        static public SpriteFont FontMenu;
        /// <summary>
        /// TextPopup draws rows flagged as titles in FontMenuTitle and every other row in FontHint,
        /// and each font's LineSpacing sets how far a row moves down.
        /// </summary>
        static public SpriteFont FontMenuTitle;
        static public SpriteFont FontHint;

        /// <summary>
        /// NoTitleBackground and TitleBackground are loaded from the same asset path.
        /// </summary>
        static public Texture2D NoTitleBackground;
        static public Texture2D TitleBackground;
        static public Texture2D PressStartScreen;
        static public Texture2D HiscoresLocalScreen;
        static public Texture2D HiscoresOnlineScreen;
        static public Texture2D HiscoresTopOnlineScreen;
        static public Texture2D NoHiscoresGold;
        static public Texture2D NoHiscoresBuy;
        static public Texture2D HiscoresWarning;
        
        static public Texture2D RetryBackground;
        static public Texture2D HintBackground;
        static public Texture2D MedalPos;
        static public Texture2D LoadingScreen;
        static public Texture2D LoadingScreen2;
        static public Texture2D HUDOverlay;
        static public Texture2D ConnectedOverlay;
        
        static public Texture2D ExitUnSel;
        static public Texture2D ExitSel;
        static public Texture2D BuyUnSel;
        static public Texture2D BuySel;
        static public Texture2D RestartUnSel;
        static public Texture2D RestartSel;
        static public Texture2D ContinueUnSel;
        static public Texture2D ContinueSel;
        static public Texture2D BlankBlack;
        static public Texture2D BlankWhite;
        static public Texture2D SpeedBar;
        
        static public Texture2D MedalGold;
        static public Texture2D MedalSilver;
        static public Texture2D MedalBronze;

        static public Texture2D Locked;
        static public Texture2D LockedBuy;

        static public Texture2D SelectedImage;

        /// <summary>
        /// One animation per projectile type, indexed from 0 to NUM_BULLET_TYPES minus 1, and
        /// filled at the end of LoadContent.
        /// </summary>
        static public Animation[] BulletAnims;

        /// <summary>
        /// TextPopup places ButtonA, ButtonB and ButtonX inline where a text file contains (A), (B)
        /// or (X).
        /// </summary>
        static public Texture2D ButtonA;
        static public Texture2D ButtonB;
        static public Texture2D ButtonX;
        static public Texture2D LeftStick;
        static public Texture2D RightStick;
        static public Texture2D Triggers;

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // The three fonts go through this instance's Content, while the textures below go
            // through G.TheGame.Content.
            FontMenu = Content.Load<SpriteFont>("Fonts/mainFont");
            FontMenuTitle = Content.Load<SpriteFont>("Fonts/titleFont");
            FontHint = Content.Load<SpriteFont>("Fonts/hintFont");
            NoTitleBackground = G.TheGame.Content.Load<Texture2D>("Frontmenu/CarsBackground");
            // The start screen draws this as a full-screen layer behind the press-start image once
            // a player presses Start.
            TitleBackground = G.TheGame.Content.Load<Texture2D>("Frontmenu/CarsBackground");
            PressStartScreen = G.TheGame.Content.Load<Texture2D>("Frontmenu/CarsPressStart");
            ExitUnSel = G.TheGame.Content.Load<Texture2D>("Frontmenu/ExitUnSel");
            ExitSel = G.TheGame.Content.Load<Texture2D>("Frontmenu/ExitSel");
            RestartUnSel = G.TheGame.Content.Load<Texture2D>("Frontmenu/RestartUnSel");
            RestartSel = G.TheGame.Content.Load<Texture2D>("Frontmenu/RestartSel");
            ContinueUnSel = G.TheGame.Content.Load<Texture2D>("Frontmenu/ContinueUnSel");
            ContinueSel = G.TheGame.Content.Load<Texture2D>("Frontmenu/ContinueSel");
            BuyUnSel = G.TheGame.Content.Load<Texture2D>("Frontmenu/BuyUnSel");
            BuySel = G.TheGame.Content.Load<Texture2D>("Frontmenu/BuySel");
            HiscoresLocalScreen = G.TheGame.Content.Load<Texture2D>("Frontmenu/HiscoresLocalScreen");
            HiscoresOnlineScreen = G.TheGame.Content.Load<Texture2D>("Frontmenu/HiscoresOnlineScreen");
            HiscoresTopOnlineScreen = G.TheGame.Content.Load<Texture2D>("Frontmenu/HiscoresTopOnlineScreen");
            NoHiscoresGold = G.TheGame.Content.Load<Texture2D>("Frontmenu/NoHiscoresGold");
            NoHiscoresBuy = G.TheGame.Content.Load<Texture2D>("Frontmenu/NoHiscoresBuy");
            LoadingScreen = G.TheGame.Content.Load<Texture2D>("Frontmenu/LoadingScreen");
            LoadingScreen2 = G.TheGame.Content.Load<Texture2D>("Frontmenu/LoadingScreen2");
            HiscoresWarning = G.TheGame.Content.Load<Texture2D>("Frontmenu/HiscoresWarning");
            BlankBlack = G.TheGame.Content.Load<Texture2D>("Frontmenu/BlankBlack");
            BlankWhite = G.TheGame.Content.Load<Texture2D>("Frontmenu/BlankWhite");

            MedalPos = G.TheGame.Content.Load<Texture2D>("Hud/MedalPos");
            RetryBackground = G.TheGame.Content.Load<Texture2D>("Hud/RetryBackground");
            HintBackground = G.TheGame.Content.Load<Texture2D>("Hud/HintBackground");
            SpeedBar = G.TheGame.Content.Load<Texture2D>("Hud/SpeedBar");

            MedalGold = G.TheGame.Content.Load<Texture2D>("Frontmenu/MedalGold");
            MedalSilver = G.TheGame.Content.Load<Texture2D>("Frontmenu/MedalSilver");
            MedalBronze = G.TheGame.Content.Load<Texture2D>("Frontmenu/MedalBronze");
            HUDOverlay = G.TheGame.Content.Load<Texture2D>("Hud/HUDOverlay");
            ConnectedOverlay = G.TheGame.Content.Load<Texture2D>("Frontmenu/ConnectedOverlay");

            Locked = G.TheGame.Content.Load < Texture2D>("Frontmenu/Locked");
            LockedBuy = G.TheGame.Content.Load<Texture2D>("Frontmenu/LockedBuy");

            ButtonA = G.TheGame.Content.Load<Texture2D>("HUD/ButtonA");
            ButtonB = G.TheGame.Content.Load<Texture2D>("HUD/ButtonB");
            ButtonX = G.TheGame.Content.Load<Texture2D>("HUD/ButtonX");
            LeftStick = G.TheGame.Content.Load<Texture2D>("HUD/LeftStick");
            RightStick = G.TheGame.Content.Load<Texture2D>("HUD/RightStick");
            Triggers = G.TheGame.Content.Load<Texture2D>("HUD/Triggers");

            // The array length and the loop bound both come from NUM_BULLET_TYPES, so every slot
            // is filled.
            BulletAnims = new Animation[G.GameSettings.NUM_BULLET_TYPES];
            for(int i=0;i<G.GameSettings.NUM_BULLET_TYPES;i++)
            {
                // The folder number is the index plus one, so index 0 reads Projectiles/Rocket01/
                // and index 1 reads Projectiles/Rocket02/; each Animation reads its settings from
                // its own folder.
                string animFolder = "Projectiles/Rocket0" + (i + 1) + "/";
                BulletAnims[i] = new Animation();
                BulletAnims[i].LoadAnimationSettings(animFolder);
            }
            // The framework's own LoadContent runs after every field above is set.
            base.LoadContent();
        }
    }
}
