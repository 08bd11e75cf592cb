/*
 * Holds a level's static props in ModelList and the level mesh in an octree, and answers
 * collision, ray and selection queries against them. Props come from a content string separated by
 * '@' and '|', from a line-per-prop Level.txt, or from AddModel. SaveLevel writes Level.txt in the
 * same field order, storing positions, rotations and scale as hundredths. Each prop first gets a
 * collision box that is only translated; DrawModelList later replaces it once with a box that
 * includes rotation and scale. SphereColliding stops movement per axis against solid prop boxes,
 * then lets the octree move the sphere against the mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Ziggyware;
using NightOfDoom2.Graphics;

namespace NightOfDoom2.Gamespace
{
    class Level
    {
        /// <summary>
        /// Built by LoadLevel(Model) and queried by GetIntersectingPoly, GetIntersectingPolyUnits
        /// and SphereColliding, so that call must come first.
        /// </summary>
        static OCTree LevelOct = new OCTree();
        public static bool LevelLoaded = false;
        /// <summary>
        /// Every load and every AddModel call appends to this list and nothing here clears it, so
        /// loading twice doubles the props.
        /// </summary>
        public static List<StaticModel> ModelList = new List<StaticModel>();
        public static bool DrawBoundingBoxes = true;
        /// <summary>
        /// When false, SphereColliding skips the prop boxes and model 98 is not drawn.
        /// </summary>
        public static bool Collisions = true;
        /// <summary>
        /// False means the prop loop in DrawModelList still has to run; each load resets it.
        /// </summary>
        public static bool AddedLevelDraw = false;
        /// <summary>
        /// Filled with '|' and '@' by XMLLoadLevel.
        /// </summary>
        static char[] Delimiter = new char[1];
        static char[] EntityDelimiter = new char[1];


        public static void XMLLoadLevel()
        {
            Delimiter[0] = '|';
            EntityDelimiter[0] = '@';
            ContentManager level = Game1.staticContent;
            string leveldata = level.Load<string>("Level");
            string[] EntityStringList = leveldata.Split(EntityDelimiter);
            // Each entity ends with '@', so the text after the last delimiter is skipped by
            // stopping one short. An entity has nine integer fields (id, x, y, z, xrot, yrot,
            // zrot, scale, solid), the middle seven in hundredths. For example,
            // 12|150|-20|300|0|157|0|100|1 gives model 12 at (1.5, -0.2, 3), yaw 1.57, scale 1,
            // solid.
            for (int i = 0; i < EntityStringList.Length-1; i++)
            {
                string[] StringList = EntityStringList[i].Split(Delimiter);
                StaticModel TempModel = new StaticModel();
                TempModel.ModelID = int.Parse(StringList[0]);
                float x = int.Parse(StringList[1]);
                x = x / 100f;
                float y = int.Parse(StringList[2]);
                y = y / 100f;
                float z = int.Parse(StringList[3]);
                z = z / 100f;
                Vector3 pos = new Vector3(x, y, z);
                TempModel.Position = pos;
                // This box is the model's own box shifted by the position only; rotation and scale
                // are ignored until DrawModelList recomputes it.
                TempModel.Collision = RenderEntity3d_Manager.ModelList[TempModel.ModelID].BoundingBox;
                TempModel.TranslatedCollision.Max = TempModel.Collision.Max + pos;
                TempModel.TranslatedCollision.Min = TempModel.Collision.Min + pos;
                float xrot = int.Parse(StringList[4]);
                xrot = xrot / 100f;
                float yrot = int.Parse(StringList[5]);
                yrot = yrot / 100f;
                float zrot = int.Parse(StringList[6]);
                zrot = zrot / 100f;
                TempModel.XRot = xrot;
                TempModel.YRot = yrot;
                TempModel.ZRot = zrot;
                float scale = int.Parse(StringList[7]);
                scale = scale / 100f;
                TempModel.Scale = scale;
                int sol = int.Parse(StringList[8]);
                bool solid = false;
                // Only the value 1 marks a prop solid; any other number gives false.
                if (sol == 1)
                {
                    solid = true;
                }
                TempModel.Solid = solid;
                
                
                ModelList.Add(TempModel);
            }
            AddedLevelDraw = false;
            // The nav grid also loads from content, after the props.
            NavGrid.XMLLoadNavGrid();
        }

        public static void LoadLevel()
        {
            // Uses the same nine-field format as XMLLoadLevel but one prop per line with no '@'.
            // Every line is parsed, so a blank line throws in int.Parse.
            System.IO.FileStream loadfs = new System.IO.FileStream("Level.txt", System.IO.FileMode.Open);
            System.IO.StreamReader readfs = new System.IO.StreamReader(loadfs);
            string[] StringList;
            while (!readfs.EndOfStream)
            {
                string leveldata = readfs.ReadLine();
                StringList = leveldata.Split('|');
                StaticModel TempModel = new StaticModel();
                TempModel.ModelID = int.Parse(StringList[0]);
                float x = int.Parse(StringList[1]);
                x = x / 100f;
                float y = int.Parse(StringList[2]);
                y = y / 100f;
                float z = int.Parse(StringList[3]);
                z = z / 100f;
                Vector3 pos = new Vector3(x, y, z);
                TempModel.Position = pos;
                TempModel.Collision = RenderEntity3d_Manager.ModelList[TempModel.ModelID].BoundingBox;
                TempModel.TranslatedCollision.Max = TempModel.Collision.Max + pos;
                TempModel.TranslatedCollision.Min = TempModel.Collision.Min + pos;
                float xrot = int.Parse(StringList[4]);
                xrot = xrot / 100f;
                float yrot = int.Parse(StringList[5]);
                yrot = yrot / 100f;
                float zrot = int.Parse(StringList[6]);
                zrot = zrot / 100f;
                TempModel.XRot = xrot;
                TempModel.YRot = yrot;
                TempModel.ZRot = zrot;
                float scale = int.Parse(StringList[7]);
                scale = scale / 100f;
                TempModel.Scale = scale;
                int sol = int.Parse(StringList[8]);
                bool solid = false;
                if (sol == 1)
                {
                    solid = true;
                }
                TempModel.Solid = solid;
                
                
                ModelList.Add(TempModel);
            }
            loadfs.Close();
            AddedLevelDraw = false;
            // Loads the nav grid from its own source after the props.
            NavGrid.LoadNavGrid();
        }

        public static void SaveLevel()
        {
            System.IO.FileStream fs = new System.IO.FileStream("Level.txt", System.IO.FileMode.Create);
            System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
            int mod;
            int x;
            int y;
            int z;
            int xrot;
            int yrot;
            int zrot;
            int scale;
            int solid;
            string written;
            foreach (StaticModel Temp in ModelList)
            {
                mod = Temp.ModelID;
                // Casting truncates toward zero, so 1.239 is saved as 123 and reloads as 1.23, and
                // -0.505 becomes -50.
                x = (int)(Temp.Position.X * 100f);
                y = (int)(Temp.Position.Y * 100f);
                z = (int)(Temp.Position.Z * 100f);
                xrot = (int)(Temp.XRot * 100f);
                yrot = (int)(Temp.YRot * 100f);
                zrot = (int)(Temp.ZRot * 100f);
                scale = (int)(Temp.Scale * 100f);
                // Solid props write 1 and others 0, which both loaders read back.
                solid = 1;
                if (!Temp.Solid)
                {
                    solid = 0;
                }
                written = mod + "|" + x + "|" + y + "|" + z + "|" + xrot + "|" + yrot + "|" + zrot + "|" + scale + "|" + solid;
                sw.WriteLine(written);
                sw.Flush();
            }
            fs.Close();
        }

        public static void AddModel(int ModelId, Vector3 Position)
        {
            StaticModel TempModel = new StaticModel();
            TempModel.ModelID = ModelId;
            TempModel.Position = Position;
            TempModel.Collision = RenderEntity3d_Manager.ModelList[ModelId].BoundingBox;
            TempModel.TranslatedCollision.Max = TempModel.Collision.Max + Position;
            TempModel.TranslatedCollision.Min = TempModel.Collision.Min + Position;
            // A new prop has no rotation and scale 1, and by StaticModel's defaults it is solid;
            // its box is again translation only.
            TempModel.Scale =1f;
            ModelList.Add(TempModel);
        }

        public static void DrawBoundingBox(BoundingBox Box)
        {
            // XNA's GetCorners lists one Z face at 0–3 and the other at 4–7 in matching order; the
            // twelve lines trace both faces' rims and the four edges between them.
            Vector3[] corners = Box.GetCorners();
            ParticleManger.DebugLaser(corners[0], corners[1]);
            ParticleManger.DebugLaser(corners[1], corners[2]);
            ParticleManger.DebugLaser(corners[2], corners[3]);
            ParticleManger.DebugLaser(corners[0], corners[3]);
            ParticleManger.DebugLaser(corners[0], corners[4]);
            ParticleManger.DebugLaser(corners[4], corners[5]);
            ParticleManger.DebugLaser(corners[4], corners[7]);
            ParticleManger.DebugLaser(corners[3], corners[7]);
            ParticleManger.DebugLaser(corners[6], corners[7]);
            ParticleManger.DebugLaser(corners[1], corners[5]);
            ParticleManger.DebugLaser(corners[2], corners[6]);
            ParticleManger.DebugLaser(corners[5], corners[6]);
        }

        public static void DrawModelList()
        {
            Matrix tempmatrix;
            
           
            // These fixed model ids are drawn at the origin on every call, separately from
            // ModelList; model 3 uses the fogless path.
            RenderEntity3d_Manager.RenderCullresistModel(1, Vector3.Zero, Matrix.Identity);
            RenderEntity3d_Manager.RenderCullresistModel(2, Vector3.Zero, Matrix.Identity);
            RenderEntity3d_Manager.RenderFoglessModel(3, Vector3.Zero, Matrix.Identity);
            RenderEntity3d_Manager.RenderCullresistModel(4, Vector3.Zero, Matrix.Identity);
            RenderEntity3d_Manager.RenderCullresistModel(5, Vector3.Zero, Matrix.Identity);
            RenderEntity3d_Manager.RenderCullresistModel(6, Vector3.Zero, Matrix.Identity);
            RenderEntity3d_Manager.RenderCullresistModel(14, Vector3.Zero, Matrix.Identity);
            RenderEntity3d_Manager.RenderCullresistModel(190, Vector3.Zero, Matrix.Identity);
            RenderEntity3d_Manager.RenderCullresistModel(191, Vector3.Zero, Matrix.Identity);
            RenderEntity3d_Manager.RenderCullresistModel(192, Vector3.Zero, Matrix.Identity);
            RenderEntity3d_Manager.RenderCullresistModel(193, Vector3.Zero, Matrix.Identity);
            RenderEntity3d_Manager.RenderCullresistModel(194, Vector3.Zero, Matrix.Identity);
            RenderEntity3d_Manager.RenderCullresistModel(195, Vector3.Zero, Matrix.Identity);
            RenderEntity3d_Manager.RenderCullresistModel(196, Vector3.Zero, Matrix.Identity);
            
            // The prop loop runs only while AddedLevelDraw is false and sets it true at the end,
            // so props are handed to the renderer once per load.
            if (!AddedLevelDraw)
            {
                for (int i = 0; i < ModelList.Count; i++)
                {
                    tempmatrix = Matrix.CreateFromYawPitchRoll(ModelList[i].YRot, ModelList[i].XRot, ModelList[i].ZRot);
                    // Rotation is applied before scale, and the same matrix feeds both rendering
                    // and the bounding box.
                    tempmatrix = Matrix.Multiply(tempmatrix, Matrix.CreateScale(ModelList[i].Scale));
                    // Model 98 is drawn only when NoZombies and Collisions are both true; every
                    // other id passes. NoZombies also picks RenderModel over RenderLevelModel.
                    if (ModelList[i].ModelID != 98 || (GameCore.NoZombies && Level.Collisions))
                    {
                        if (DrawOnDetailLevel(ModelList[i].ModelID))
                        {
                            if (GameCore.NoZombies)
                            {
                                RenderEntity3d_Manager.RenderModel(ModelList[i].ModelID, ModelList[i].Position, tempmatrix);
                            }
                            else
                            {
                                RenderEntity3d_Manager.RenderLevelModel(ModelList[i].ModelID, ModelList[i].Position, tempmatrix);
                            }
                        }
                    }
                    if (!ModelList[i].boundingbox)
                    {
                        // Replaces the translation-only box with one from the rotated, scaled
                        // model, then shifts it to the prop's position; the boundingbox flag makes
                        // this happen once per prop.
                        ModelList[i].TranslatedCollision = RenderEntity3d_Manager.ModelList[ModelList[i].ModelID].CalculateBoundingBox(tempmatrix);
                        ModelList[i].TranslatedCollision.Min += ModelList[i].Position;
                        ModelList[i].TranslatedCollision.Max += ModelList[i].Position;
                        ModelList[i].boundingbox = true;
                    }
                }
                AddedLevelDraw = true;
            }
        }

        public static void LoadLevel(Microsoft.Xna.Framework.Graphics.Model Level)
        {
            // Rebuilds LevelOct from the model's geometry, replacing any earlier tree.
            LevelOct = (new OCTreeBuilder(150, 15, true, 0.00015f, 0.05f)).Build(Level);
        }

        public static Vector3 GetIntersectingPoly(Ray Target, float length)
        {
            OCTreeIntersection temp;
            LevelOct.GetIntersectingPolygon(ref Target, out temp);
            // length is compared directly with the squared distance, so callers pass a squared
            // range; the Units version below squares it for them. Vector3.Zero means no hit.
            if (temp.DistanceSquared < length && temp.IntersectType != OCTreeIntersectionType.None)
            {
                return temp.IntersectionPoint;
            }
            else
            {
                return Vector3.Zero;
            }
        }

        //Handles selection of items
        public static int SelectItem(Ray Target, float length)
        {
            // Starts at 1000, so only props hit nearer than 1000 can be chosen; the nearest hit
            // wins and -1 means none.
            float dist = 1000f;
            int selected = -1;

            for (int i = 0; i < ModelList.Count; i++)
            {
                if ((Target.Intersects(ModelList[i].TranslatedCollision)) != null)
                {
                    // Intersects returns a nullable distance; the first call rules out misses
                    // before the distance is compared and stored.
                    if ((Target.Intersects(ModelList[i].TranslatedCollision)) < dist)
                    {
                        selected = i;
                        dist = (float)Target.Intersects(ModelList[i].TranslatedCollision);
                    }
                }
            }
            return selected;

        }

        public static bool DrawOnDetailLevel(int Model)
        {
            // A single player draws everything. With more players, only the ids listed as false
            // are hidden, and the ids listed as true behave like the default. Zero or fewer
            // players also draw everything.
            if (Game1.ActivePlayers == 1)
            {
                //a level of 1 will draw 
                return true;
            }
            else if (Game1.ActivePlayers > 1)
            {
                switch (Model)
                {
                    case 18:
                        return true;
                    case 19:
                        return true;
                    case 21:
                        return true;
                    case 57:
                        return true;
                    case 58:
                        return true;
                    case 59:
                        return true;
                    case 60:
                        return true;
                    case 61:
                        return true;
                    case 62:
                        return true;
                    case 63:
                        return true;
                    case 64:
                        return true;
                    case 66:
                        return true;
                    case 17:
                        return false;
                    case 20:
                        return false;
                    case 22:
                        return false;
                    case 23:
                        return false;
                    case 24:
                        return false;
                    case 25:
                        return false;
                    case 26:
                        return false;
                    case 50:
                        return false;
                    case 51:
                        return false;
                    case 52:
                        return false;
                    case 53:
                        return false;
                    case 54:
                        return false;
                    case 55:
                        return false;
                    case 56:
                        return false;
                    case 65:
                        return false;
                    case 67:
                        return false;
                    case 68:
                        return false;
                    case 69:
                        return false;
                    case 70:
                        return false;
                    case 71:
                        return false;
                    case 72:
                        return false;
                    case 73:
                        return false;
                    default:
                        return true;
                }
            }
            else
            {
                return true;
            }
        }

        public static Vector3 GetIntersectingPolyUnits(Ray Target, float length)
        {
            OCTreeIntersection temp;
            LevelOct.GetIntersectingPolygon(ref Target, out temp);
            // Here length is a plain distance: 50 accepts hits with a squared distance under 2500.
            if (temp.DistanceSquared < (length * length) && temp.IntersectType != OCTreeIntersectionType.None)
            {
                return temp.IntersectionPoint;
            }
            else
            {
                return Vector3.Zero;
            }
        }

        public static List<OCTreeIntersection> sphereColliders = new List<OCTreeIntersection>();
        public static int StuckCounter = 0;

        public static void SphereColliding(ref BoundingSphere Sphere, ref Vector3 Velocity, out bool OnGround, bool Noclip)
        {
            if (Collisions && !Noclip)
            {
                // Each axis is tested with the sphere moved along that axis alone, so blocking one
                // axis leaves the others free to slide.
                BoundingSphere XSphere = Sphere;
                XSphere.Center.X += Velocity.X;
                // A radius-25 sphere is swapped for a small one 19 units lower, radius 4 on X and
                // radius 6 on Z; a sphere at (0, 30, 0) is tested at (vx, 11, 0). The Y test keeps
                // the full sphere.
                if (XSphere.Radius == 25)
                {
                    XSphere.Radius = 4;
                    XSphere.Center += new Vector3(0, -19, 0);
                }
                BoundingSphere ZSphere = Sphere;
                ZSphere.Center.Z += Velocity.Z;
                if (ZSphere.Radius == 25)
                {
                    ZSphere.Radius = 6;
                    ZSphere.Center += new Vector3(0, -19, 0);
                }
                BoundingSphere YSphere = Sphere;
                YSphere.Center.Y += Velocity.Y;


                for (int i = 0; i < ModelList.Count; i++)
                {
                    // Only props within 100 units of the sphere (10000 squared) are tested.
                    if ((ModelList[i].Position - Sphere.Center).LengthSquared() < 10000)
                    {
                        // Bounds caches the box diagonal, with 0 meaning not yet computed; props
                        // with a diagonal of 5 or less never block.
                        if (ModelList[i].Bounds == 0)
                        {
                            ModelList[i].Bounds = (ModelList[i].TranslatedCollision.Min - ModelList[i].TranslatedCollision.Max).Length();
                        }
                        if (ModelList[i].Solid && ModelList[i].Bounds > 5)
                        {
                            // Only Intersects counts: a sphere wholly inside a box reports
                            // Contains and is not stopped.
                            if (ModelList[i].TranslatedCollision.Contains(XSphere) == ContainmentType.Intersects)
                            {
                                Velocity.X = 0;
                            }
                            if (ModelList[i].TranslatedCollision.Contains(ZSphere) == ContainmentType.Intersects)
                            {
                                Velocity.Z = 0;
                            }
                            if (ModelList[i].TranslatedCollision.Contains(YSphere) == ContainmentType.Intersects)
                            {
                                Velocity.Y = 0;
                            }

                        }
                    }
                }
            }
            // This runs even when Collisions is off or Noclip is set, moving the sphere through
            // the octree with whatever velocity is left. OnGround is assigned false on every call.
            LevelOct.MoveSphere(ref Sphere, ref Velocity, 2f);
            OnGround = false;
        }

    }

    /// <summary>
    /// One placed prop whose public fields Level edits directly; the defaults ModelID 15, Scale 1
    /// and Solid true are what AddModel relies on.
    /// </summary>
    class StaticModel
    {
        public Vector3 Position;
        public int ModelID = 15;
        public float XRot;
        public float YRot;
        public float ZRot;
        public float Scale = 1f;
        public bool Solid = true;
        public BoundingBox Collision;
        /// <summary>
        /// World-space box: translation only at load, then replaced by a rotated and scaled box
        /// when boundingbox is set.
        /// </summary>
        public BoundingBox TranslatedCollision;
        /// <summary>
        /// Cached diagonal length of TranslatedCollision, 0 until SphereColliding first computes
        /// it.
        /// </summary>
        public float Bounds = 0;
        public bool boundingbox = false;

    }
}
