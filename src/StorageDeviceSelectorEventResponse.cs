/*
 * Declares a three-value enum naming a storage device selector response: None, Prompt or Force.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace NightOfDoom2
{
    public enum StorageDeviceSelectorEventResponse
    {
        None, Prompt, Force
    }
}
