/*
 * Holds one line of screen text with its position, colour, player number and active flag, and
 * draws it with a black shadow.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NightOfDoom2.Graphics
{
    class ScreenText
    {
        public string TextContent;
        public bool Active;
        public Vector2 Position;
        public Color TextColour;
        public int player;
        public ScreenText(string text)
        {
            TextContent = text;
            Position = new Vector2(0, 0);
            Active = false;
        }
        /// <summary>
        /// Scales Position per axis, so (200, 100) at 0.5 draws at (100, 50). A black copy offset
        /// by (1, 1) is drawn first so the coloured text covers it.
        /// </summary>
        public void Draw(SpriteBatch batch, SpriteFont Font, float xscale, float yscale)
        {
            Vector2 tempPosition = Position;
            tempPosition.X = tempPosition.X * xscale;
            tempPosition.Y = tempPosition.Y * yscale;
            batch.Begin();
            batch.DrawString(Font, TextContent, tempPosition + new Vector2(1, 1), Color.Black, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0);
            batch.DrawString(Font, TextContent, tempPosition, TextColour, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0);
            batch.End();
        }
    }
}
