/*
 * Holds the loaded sprites and, for each of the four player views, the sprites queued this frame.
 * RenderSprite queues a sprite for one view, ClearRenderSpriteList empties every queue, and Draw
 * draws one view's queue with the positions scaled per axis and the sprites by scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace NightOfDoom2.Graphics
{
    class SpriteManager
    {
        private static int MAXRENDERSPRITES = 1000;
        public static Sprite[] SpriteList = new Sprite[50];
        /// <summary>
        /// One queue per player view, indexed by player number minus one.
        /// </summary>
        public static RenderSprite[,] RenderList = new RenderSprite[4, MAXRENDERSPRITES];

        public static void Init()
        {
            for (int p = 0; p < 4; p++)
                for (int e = 0; e < MAXRENDERSPRITES; e++)
                    RenderList[p, e] = new RenderSprite();
        }

        public static void LoadSprite(int SpriteID, ContentManager Content, string Filename)
        {
            SpriteList[SpriteID] = new Sprite();
            SpriteList[SpriteID].LoadContent(Content, Filename);
        }

        public static void RenderSprite(int player, int SpriteID, Vector2 Position)
        {
            for (int e = 0; e < MAXRENDERSPRITES; e++)
            {
                if (RenderList[player - 1, e].Active == false)
                {
                    RenderList[player - 1, e].SpriteID = SpriteID;
                    RenderList[player - 1, e].Position = Position;
                    RenderList[player - 1, e].Active = true;
                    return;
                }
            }
        }

        public static void ClearRenderSpriteList()
        {
            for (int p = 0; p < 4; p++)
                for (int e = 0; e < MAXRENDERSPRITES; e++)
                    RenderList[p, e].Active = false;
        }

        public static void Draw(int player, SpriteBatch Batch, float xscale, float yscale, float scale)
        {
            Batch.Begin();
            for (int e = 0; e < MAXRENDERSPRITES; e++)
            {
                RenderSprite request = RenderList[player - 1, e];
                if (request.Active)
                    SpriteList[request.SpriteID].Draw(Batch, new Vector2(request.Position.X * xscale, request.Position.Y * yscale), scale);
            }
            Batch.End();
        }
    }
}
