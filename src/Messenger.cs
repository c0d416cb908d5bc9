/*
 * Base for callback receivers; ButtonClicked and SureResult both do nothing unless a subclass
 * overrides them.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Cars
{
    public class Messenger
    {
        public const int Flag_MoveCamera = 1;
        public const int Flag_Close  = 1;
        public virtual void ButtonClicked(int button, Messenger clicker)
        {
        }

        public virtual void SureResult(bool bResult, int passParam)
        {
        }
    }
}
