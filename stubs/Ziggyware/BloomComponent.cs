// Stand-in for Ziggyware's bloom post-process component, written from the game's calls:
// new BloomComponent(game), added to Game.Components, and Visible toggled. It draws nothing;
// the scene is shown without bloom.
using Microsoft.Xna.Framework;

namespace Ziggyware.Utility
{
    public class BloomComponent : DrawableGameComponent
    {
        public BloomComponent(Game game)
            : base(game)
        {
        }
    }
}
