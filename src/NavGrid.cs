/*
 * Keeps one shared static list of waypoints, where each waypoint's Links hold the list indices of
 * its neighbours. Enemies get a start point from FindNearestWaypoint and then step greedily with
 * MoveTowards, which uses each waypoint's Mutex flag to claim the next one. The grid is built with
 * AddWaypoint and LinkWaypoints, or read from content or from NavGrid.txt, with coordinates stored
 * as whole hundredths. SaveNavGrid writes the same text format that LoadNavGrid reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using NightOfDoom2.Gamespace;
using NightOfDoom2.Graphics;

namespace NightOfDoom2
{
    class Waypoint
    {
        public Vector3 Position;
        public List<int> Links = new List<int>();
        /// <summary>
        /// Set while a mover has claimed this waypoint as its next step; MoveTowards sets and
        /// clears it.
        /// </summary>
        public bool Mutex;

        public Waypoint(Vector3 iPosition)
        {
            Position = iPosition;
        }
    }

    class NavGrid
    {
        public static List<Waypoint> WaypointList = new List<Waypoint>();

        private static char[] Delimiter = new char[1];
        private static char[] EntityDelimiter = new char[1];

        /// <summary>
        /// Compares squared distances, so waypoints farther than about 3162 units (the square root
        /// of 10000000) are never chosen; returns -1 for an empty list or when no waypoint is that
        /// close.
        /// </summary>
        public static int FindNearestWaypoint(Vector3 Position)
        {
            int Closest = -1;
            float ClosestDist = 10000000.0f;

            for (int i = 0; i < WaypointList.Count; i++)
            {
                float len = (WaypointList[i].Position - Position).LengthSquared();
                if (len < ClosestDist)
                {
                    Closest = i;
                    ClosestDist = len;
                }
            }

            return Closest;
        }

        /// <summary>
        /// Greedy one-step move: releases the start waypoint, then picks the linked, unclaimed
        /// waypoint nearest to Target and claims it. Returns -1 when the start has no links or all
        /// of them are claimed.
        /// </summary>
        public static int MoveTowards(int StartWaypoint, Vector3 Target)
        {
            int NextWaypoint = -1;
            float ClosestDist = 10000000.0f;
            WaypointList[StartWaypoint].Mutex = false;

            for (int i = 0; i < WaypointList[StartWaypoint].Links.Count; i++)
            {
                if (WaypointList[StartWaypoint].Links[i] != StartWaypoint && !WaypointList[WaypointList[StartWaypoint].Links[i]].Mutex)
                {
                    float len = (WaypointList[WaypointList[StartWaypoint].Links[i]].Position - Target).LengthSquared();
                    if (len < ClosestDist)
                    {
                        NextWaypoint = WaypointList[StartWaypoint].Links[i];
                        ClosestDist = len;
                    }
                }
            }

            if (NextWaypoint != -1)
            WaypointList[NextWaypoint].Mutex = true;

            return NextWaypoint;
        }

        public static void AddWaypoint(Vector3 Position)
        {
            Waypoint NewWay = new Waypoint(Position);
            WaypointList.Add(NewWay);
        }

        /// <summary>
        /// Links store indices, so removal drops the links to the waypoint and shifts every link
        /// to a later waypoint down by one.
        /// </summary>
        public static void RemoveWaypoint(int Waypoint)
        {
           WaypointList.RemoveAt(Waypoint);
           foreach (Waypoint Way in WaypointList)
           {
               Way.Links.RemoveAll(Link => Link == Waypoint);
               for (int i = 0; i < Way.Links.Count; i++)
               {
                   if (Way.Links[i] > Waypoint)
                       Way.Links[i]--;
               }
           }
        }

        public static void LinkWaypoints(int WaypointA, int WaypointB)
        {
            // Adds the link in both directions. Negative or equal indices are ignored, and linking
            // the same pair twice stores the link twice.
            if (WaypointA >= 0 && WaypointB >= 0 && WaypointA != WaypointB)
            {
                WaypointList[WaypointA].Links.Add(WaypointB);
                WaypointList[WaypointB].Links.Add(WaypointA);
            }
        }

        public static void RenderNavGrid()
        {
            for (int i = 0; i < WaypointList.Count; i++)
            {
                // Only waypoints fully inside the first camera's frustum are drawn, and because
                // links are stored both ways, each link line is drawn from both ends.
                if (GameCore.Camera[0].Frustum.Contains(WaypointList[i].Position) == ContainmentType.Contains)
                {
                    // Draw Point
                    Quadmanger.RenderBillboard(1, WaypointList[i].Position, new Vector3(0.0f, 0.0f, -1.0f), 25.0f, 25.0f, 1.0f);

                    // Draw Link
                    for (int k = 0; k < WaypointList[i].Links.Count; k++)
                    {
                        ParticleManger.CheapLaser(WaypointList[i].Position, WaypointList[WaypointList[i].Links[k]].Position);
                    }
                }
            }
        }

        public static void XMLLoadNavGrid()
        {
            Delimiter[0] = '|';
            EntityDelimiter[0] = '@';
            // Entities are separated by '@' and fields by '|'; the Length - 1 bound skips whatever
            // follows the final '@'. Waypoints are appended to the list, not replacing it.
            string ConfigFile = Game1.staticContent.Load<string>("NavGrid");
            string[] Entities = ConfigFile.Split(EntityDelimiter);
            for (int e = 0; e < Entities.Length - 1; e++)
            {
                string[] ConfigSplit = Entities[e].Split(Delimiter);

                // Position
                float Xpos = int.Parse(ConfigSplit[0]);
                // Coordinates are integer hundredths, so 1250 becomes 12.5.
                Xpos /= 100;
                float Ypos = int.Parse(ConfigSplit[1]);
                Ypos /= 100;
                float Zpos = int.Parse(ConfigSplit[2]);
                Zpos /= 100;
                Vector3 Position = new Vector3(Xpos, Ypos, Zpos);

                Waypoint TempWay = new Waypoint(Position);
                // Fields from index 3 on are link indices; the last field is skipped because the
                // trailing '|' leaves it empty.
                for (int i = 3; i < ConfigSplit.Length - 1; i++)
                {
                    TempWay.Links.Add(int.Parse(ConfigSplit[i]));
                }

                WaypointList.Add(TempWay);
            }
        }

        public static void LoadNavGrid()
        {
            FileStream Stream = new FileStream("NavGrid.txt", FileMode.Open);
            StreamReader Reader;
            Reader = new StreamReader(Stream);
            // Each line reads "X|Y|Z|link|...|", and an empty file adds no waypoint. For example,
            // "1250|-300|4025|2|5|" splits into six fields, giving position (12.5, -3, 40.25) and
            // links 2 and 5.
            while (!Reader.EndOfStream)
            {
                string ConfigFile = Reader.ReadLine();

                string[] ConfigSplit = ConfigFile.Split('|');

                // Position
                float Xpos = int.Parse(ConfigSplit[0]);
                Xpos /= 100;
                float Ypos = int.Parse(ConfigSplit[1]);
                Ypos /= 100;
                float Zpos = int.Parse(ConfigSplit[2]);
                Zpos /= 100;
                Vector3 Position = new Vector3(Xpos, Ypos, Zpos);

                Waypoint TempWay = new Waypoint(Position);
                for (int i = 3; i < ConfigSplit.Length - 1; i++)
                {
                    TempWay.Links.Add(int.Parse(ConfigSplit[i]));
                }

                WaypointList.Add(TempWay);
            }
            Stream.Close();
        }

        public static void SaveNavGrid()
        {
            FileStream Stream = new FileStream("NavGrid.txt", FileMode.Create);
            StreamWriter Writer;
            Writer = new StreamWriter(Stream);
            foreach (Waypoint Waypoint in WaypointList)
            {
                // Casting truncates toward zero, so 12.345 saves as 1234 and loads back as 12.34.
                int XP = (int)(Waypoint.Position.X * 100);
                int YP = (int)(Waypoint.Position.Y * 100);
                int ZP = (int)(Waypoint.Position.Z * 100);

                string Line = "" + XP + "|" + YP + "|" + ZP + "|";

                for (int i = 0; i < Waypoint.Links.Count; i++)
                {
                    Line += (Waypoint.Links[i]) + "|";
                }

                Writer.WriteLine(Line);
                Writer.Flush();
            }

            Stream.Close();
        }
    }
}
