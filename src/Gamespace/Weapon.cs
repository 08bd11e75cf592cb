/*
 * Lists the weapon types as an enum numbered from zero, so Handgun is 0, Shotgun 1 and Machinegun
 * 2.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using NightOfDoom2.Graphics;

using XNAnimation;

namespace NightOfDoom2.Gamespace
{
    public enum Weapon
    {
        Handgun = 0,
        Shotgun,
        Machinegun,
    }
}
