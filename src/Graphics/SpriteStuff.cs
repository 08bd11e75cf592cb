/*
 * Loads a texture through the content pipeline and draws it scaled. RenderSprite records a sprite
 * ID, position and active flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace NightOfDoom2.Graphics
{
    public class Sprite
    {
        public Texture2D mSpriteTexture;
        public void LoadContent(ContentManager theContentManager, string theAssetName)
        { mSpriteTexture = theContentManager.Load<Texture2D>(theAssetName); }

        public void Draw(SpriteBatch theSpriteBatch, Vector2 Position, float scale)
        {
            // An origin of (0,0) makes scaling grow right and down from Position, and the white
            // tint leaves colours unchanged.
            theSpriteBatch.Draw(mSpriteTexture, Position,null, Color.White, 0f, new Vector2(0,0), scale, SpriteEffects.None, 0);
        }
    }
    public class RenderSprite
    {
       public bool Active;
       public Vector2 Position = new Vector2(0,0);
       public int SpriteID;
    }
}
