/*
 * Plain render record for one placed 3D model: model index, position, rotation, scale, alpha and
 * several flags. It has no behaviour, so every rule about these values lives in the code that
 * reads them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

namespace NightOfDoom2.Graphics
{
    class RenderEntity3d
    {
        public int ModelID;
        public bool Active;
        public bool Cullresistant;
        public bool IgnoreToggle;

        public Vector3 Position = new Vector3(0f, 0f, 0f);
        public Matrix Rotation = default(Matrix);
        public float Scale = -1f;
        public float Alpha = 1f;

        public bool Pernament;

        public bool fog = true;

        public int IgnorePlayer = -1;
    };
}
