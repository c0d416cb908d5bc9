using System;

namespace Cars
{
#if WINDOWS || XBOX
    static class Program
    {
        static void Main(string[] args)
        {
            try
            {
                using (G game = new G())
                {
                  G.TheGame = game;
                    game.Run();
                }
            }
            catch (Exception ex)
            {
              using (CrashDebugGame game = new CrashDebugGame(ex))
              {
                game.Run();
              }
            }
        }
    }
#endif
}
