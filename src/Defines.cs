using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cars
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
    public class Defines : Images
	{
        // this is if we want to turn off lots of things, enemies and weapons, to get the thing going
        public const bool DEV_SETUP = false;
        /// <summary>
        /// These switches are const, so turning one on removes or adds the guarded code at compile
        /// time, with no runtime toggle.
        /// </summary>
        public const bool NO_DEATH  = false;
        public const bool SAVE_COLLISION = false; // Don't let this one be on for release!!! Literally
        // Are we loading a car (and setting all its attributes)?
        public const bool DEV_LOAD = false;
        // Do we do sound?
        public const bool SOUND_OFF = false;
        // Do we do voices?
        public const bool VOICE_OFF = false;
        // make this true for special KID version, only shows the first 4 levels, makes cars invincible and always allows restart
        public const bool KID_VERSION = false;
        // Make this true to demo the trial version
        public const bool FORCE_TRIAL = false;
        // To test if the highscore table is working
        public const bool TEST_HIGHSCORETABLE = false;
        public const bool EXCEPTION_HANDLER_OFF = false;
        // Do we use a special button (DPad UP) to get rid of the circles
        public const bool CHEAT = false;
        // Can we edit everything?
        public const bool NO_LOCK = false;
        // set these to get noticable levels
        public static float MUSIC_VOL = 0.42f;
        /// <summary>
        /// Music volume is kept while ducked; the press-start logo path sets 0.2 directly, outside
        /// these two levels.
        /// </summary>
        public static float LOW_MUSIC_VOL = 0.05f;

        /// <summary>
        /// Upper bound on entries kept per high-score list.
        /// </summary>
        public static int MAX_SCORES_PER_LIST = 2000;
        // This is limited to 16 Names
        public static string HIGHSCORES_FILE = "CarsHighScores19.sav";
        // This one needs to change whenever the format of the bestTimes data changes (add or remove targets)
        public static string BEST_TIMES_FILE_NAME = "bestTimes19.sav";

        /// <summary>
        /// Storage container name; renaming it hides every save already written under the old
        /// container.
        /// </summary>
        public static string CONTAINER_NAME = "CarsShootingAtAliens - SavedData";

        /// <summary>
        /// Menu palette entries are fully opaque; alpha is always 255.
        /// </summary>
        public static Color MENU_COL_1 = new Color( 20,  20, 20,255);
        public static Color MENU_COL_2 = new Color(  0, 86,  0,255);
        public static Color MENU_COL_3 = new Color(130,  0,  0,255);
        public static Color MENU_COL_4 = new Color(130, 90,  0,255);
        public static Color MENU_COL_5 = new Color(  0,  0,140,255);
        public static Color MENU_COL_6 = new Color(120,  0,120,255);

        public static Color BACK_FADE_COL = new Color(0,186,255,255);

        /// <summary>
        /// Level count used by the front end; the kid-version note above limits play to the first 4
        /// of these.
        /// </summary>
        public static int NUM_LEVELS = 8;

    }
}
