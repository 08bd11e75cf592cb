/*
 * Describes a world pickup, either a med kit or one of three ammo types. It appears as a model
 * through AnimatedModelManager and is removed when collected. Spawn must run before Pickup, since
 * Pickup destroys the model handle that Spawn stored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using NightOfDoom2.Graphics;

namespace NightOfDoom2.Gamespace
{
    public enum ItemId
    {
        MedKit = 0,
        NadeAmmo,
        ShotgunAmmo,
        MachineGunAmmo,
    }

    class Item
    {
        public Vector3 Position = new Vector3(0.0f, 0.0f, 0.0f);
        public bool Active = false;
        public ItemId Id;
        public int ModelId;
        public BoundingSphere Collision = new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 10.0f);
        public int Life;

        public void Spawn(Vector3 Position)
        {
            Life = 500;
            // Each item kind picks a model index, and the index does not follow the enum order:
            // ShotgunAmmo uses model 3 and MachineGunAmmo uses model 2.
            switch (Id)
            {
                case ItemId.MedKit:
                    ModelId = AnimatedModelManager.CreateModel(0, Position, Vector3.Forward);
                    break;

                case ItemId.NadeAmmo:
                    ModelId = AnimatedModelManager.CreateModel(1, Position, Vector3.Forward);
                    break;

                case ItemId.ShotgunAmmo:
                    ModelId = AnimatedModelManager.CreateModel(3, Position, Vector3.Forward);
                    break;

                case ItemId.MachineGunAmmo:
                    ModelId = AnimatedModelManager.CreateModel(2, Position, Vector3.Forward);
                    break;

            }
        }

        /// <summary>
        /// Only destroys the model; Active and Life keep their values.
        /// </summary>
        public void Pickup()
        {
            AnimatedModelManager.DestroyModel(ModelId);
        }
    }
}
