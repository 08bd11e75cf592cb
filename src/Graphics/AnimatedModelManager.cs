using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using XNAnimation;
using XNAnimation.Effects;

namespace NightOfDoom2.Graphics
{
    ///////////////////////////////////////////////
    //  ModelManager contains all models loaded, and methods to draw 
    //  them.   
    //  Also contains a list of all rendering requests.    Each 
    //  ModelRep will have a RenderID, linking it to the RenderRequest
    //  for that model.

    class AnimatedModelManager
    {
        private static int MAXRENDERMODELS = 200;
        public static AnimatedModel[] ModelList = new AnimatedModel[50];
        public static RenderAnimatedRep[] RenderList = new RenderAnimatedRep[MAXRENDERMODELS];

        public static void Init()
        {
            for (int e = 0; e < MAXRENDERMODELS; e++)
                RenderList[e] = new RenderAnimatedRep();
        }

        public static void Clear()
        {
            for (int e = 0; e < MAXRENDERMODELS; e++)
                RenderList[e].Active = false;
        }

        public static int CreateModel(int ModelID, Vector3 Position, Vector3 Forward)
        {
            for (int e = 0; e < MAXRENDERMODELS; e++)
            {
                if (RenderList[e].Active == false)
                {
                    RenderList[e].Init(ModelID);
                    RenderList[e].Position = Position;
                    RenderList[e].Forward = Forward;
                    RenderList[e].Active = true;
                    return e; // return key/ Id of model 
                }
            }
            return 0;// if list full, return 0 !
        }

        public static void DestroyModel(int RenderID)
        {
            RenderList[RenderID].Active = false;
        }

        public static void UpdateModel(int RenderID, Vector3 Position, Vector3 Forward)
        {
            RenderList[RenderID].Position = Position;
            RenderList[RenderID].Forward = Forward;
        }

        public static void SetAnimation(int RenderID, int Animation)
        {
            if (RenderList[RenderID].CurrentAnimation != Animation + RenderList[RenderID].Offset)
                RenderList[RenderID].StartAnimation(Animation); 
        }

        public static void StartAnimation(int RenderID, int Animation)
        {
            RenderList[RenderID].StartAnimation(Animation); 
        }

        public static void Update(GameTime Time)
        {
            for (int e = 0; e < MAXRENDERMODELS; e++)
            {
                if (RenderList[e].Active)
                {
                    RenderList[e].Update(Time);
                }
            }
        }

        public static void LoadModel(int index, ContentManager Content, string Filename)
        {
            ModelList[index] = new AnimatedModel();
            ModelList[index].skinnedModel = Content.Load<SkinnedModel>(Filename);

            // copy the model's bone transforms:
            ModelList[index].absoluteBoneTransforms = new Matrix[ModelList[index].skinnedModel.Model.Bones.Count];
            ModelList[index].skinnedModel.Model.CopyAbsoluteBoneTransformsTo(ModelList[index].absoluteBoneTransforms);

            NightOfDoom2.Menu.MenuCore.Loadingticker += 6;
        }

        public static void Draw(GraphicsDevice Device, GameTime Time, Camera Cam, int player)
        {
            // turn the depth buffer on becasue we are now drawing 3D models:
            Device.DepthStencilState = DepthStencilState.Default;

            // for every model that's in the Render List
            for (int e = 0; e < MAXRENDERMODELS; e++)
            {
                if (RenderList[e].Active)// IF its ACTIVE
                {
                    if ((RenderList[e].PlayerNumber == -1) || (RenderList[e].PlayerNumber != player)) // if its not THIS players buggy
                        ModelList[RenderList[e].ModelID].Draw(RenderList[e].Position, RenderList[e].Forward, Cam, RenderList[e].animationController); // draw it
                }
            }

        }
    }
}
