/*
 * A short-lived debris piece. Spawn places it, launches it forward and gives it a spin about a
 * single axis. Each update call then advances the spin and position, applies gravity and submits
 * the model for drawing. Once it falls below the level it goes inactive, and update does nothing
 * until Spawn reuses it.
 */
using System;
using Microsoft.Xna.Framework;

namespace NightOfDoom2.Gamespace
{
    class Gib
    {
        private int Raycheck;
        private int ModelId;
       
       private float XRot;
        private float YRot;
        private float ZRot;
        
        
        private float XDelta;
        private float YDelta;
        private float ZDelta;

        Vector3 Velocity = new Vector3();
        
        
        BoundingSphere Sphere = new BoundingSphere();
        public bool Active = true;
        public static Random TempRand = new Random();

        public void Spawn(Vector3 Position, Vector3 Forward, int ModelID)
        {
            Active = true;
            Sphere.Center = Position;
            Sphere.Radius = 1f;
            
            // Forward is scaled by 2.5 and given a small upward kick of 0.3, so the piece arcs
            // before it falls.
            Velocity = (Forward * 2.5f) + new Vector3(0,0.3f,0);

            // Each delta lies in (-1, 1]. The checks below keep only the largest and zero the
            // rest, so the piece spins about one axis.
            XDelta = 1f-(float)(TempRand.NextDouble()*2);
            YDelta = 1f-(float)(TempRand.NextDouble()*2);
            ZDelta = 1f-(float)(TempRand.NextDouble()*2);

            if (XDelta >= YDelta && XDelta >=ZDelta) {YDelta = 0; ZDelta = 0;}
            else if (YDelta >= XDelta && YDelta >=ZDelta) {XDelta = 0; ZDelta = 0;}
            else if (ZDelta >= XDelta && ZDelta >=YDelta) {XDelta = 0; YDelta = 0;}
            
            ModelId = ModelID;
        }

        public void update()
        {
            if (Active)
            {
                XRot += XDelta/10;
                YRot += YDelta/10;
                ZRot += ZDelta/10;

                Sphere.Center+= Velocity;
                // Gravity takes 0.04 per update, so an upward 0.3 turns to falling after eight
                // updates.
                Velocity.Y -= 0.04f;

                if (Sphere.Center.Y < -100)
                {
                    Active = false;
                }


                // Drawing happens inside update, so it still runs on the update that deactivates
                // the piece.
                NightOfDoom2.Graphics.RenderEntity3d_Manager.RenderModel(ModelId, Sphere.Center, Matrix.CreateFromYawPitchRoll(YRot, XRot, ZRot));
            }
        }
    }
}
