/*
 * Keeps one shared set of loaded sound effects and a list of every playing instance, and uses that
 * list to run a background music loop. LoadSounds must run first to fill SoundBank. PlaySound and
 * PlayZombieNoise then start instances and add them to Dump. Update is meant to be called
 * regularly: it disposes finished instances, stops everything once when the media player takes
 * over, and starts a new background track whenever Dump is empty and the game holds the media
 * player. Because effects also go into Dump, a new track only begins after every sound, whether
 * effect or music, has stopped.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace NightOfDoom2
{
    public static class AudioCore
    {
        /// <summary>
        /// Indexed by the numbers passed to PlaySound; slots 0–10 and 15–27 are loaded, and the
        /// other slots stay null, so only loaded indices can be played.
        /// </summary>
        public static SoundEffect[] SoundBank;
        /// <summary>
        /// Holds every instance started by PlaySound so it can be disposed once stopped; its count
        /// also tells Update whether anything is still playing.
        /// </summary>
        public static List<SoundEffectInstance> Dump = new List<SoundEffectInstance>();
        /// <summary>
        /// Set once Dump has been stopped and cleared while the media player lacks control, so that
        /// clearing happens a single time; reset when the game regains control and starts a track.
        /// </summary>
        public static bool DumpClear = false;

        /// <summary>
        /// True until the first background track is chosen, which forces index 25 before random
        /// selection begins.
        /// </summary>
        public static bool FirstPlay = true;

        public static void Update()
        {
            //delete expired instances
            for (int i = 0; i < Dump.Count; i++)
            {
                // Stopped instances are disposed and removed, and i is stepped back so the element
                // shifted into slot i is not skipped.
                if (Dump[i].State == SoundState.Stopped)
                {
                    Dump[i].Dispose();
                    Dump.RemoveAt(i);
                    i--;
                }
            }

            // GameHasControl is false while the user's own music plays; game sounds are then
            // halted so they don't mix with it.
            if (!MediaPlayer.GameHasControl)
            {
                if (!DumpClear && Dump.Count > 0)
                {
                    //stop and clear our dumplist to allow media player to work...
                    foreach (SoundEffectInstance Inst in Dump)
                    {
                        Inst.Stop();
                        Inst.Dispose();
                    }
                    Dump.Clear();
                    DumpClear = true;
                }
            }

            //If there are no sounds playing randomly generate one.
            if (Dump.Count == 0 && MediaPlayer.GameHasControl)
            {
                //Reset the dump clear flag
                DumpClear = false;
                //Random Background Noise
                Random rand = new Random();
                if (FirstPlay)
                {
                    PlaySound(25);
                    FirstPlay = false;
                }
                else
                {
                    // Next(8) yields 0–7, one case per track, so each of the eight entries 6 and
                    // 20–26 is equally likely; 25 can repeat the first-play choice.
                    switch (rand.Next(8))
                    {
                        case 0:
                            PlaySound(6);
                            break;
                        case 1:
                            PlaySound(20);
                            break;
                        case 2:
                            PlaySound(21);
                            break;
                        case 3:
                            PlaySound(22);
                            break;
                        case 4:
                            PlaySound(23);
                            break;
                        case 5:
                            PlaySound(24);
                            break;
                        case 6:
                            PlaySound(25);
                            break;
                        case 7:
                            PlaySound(26);
                            break;
                    }
                }
            }
        }

        public static void LoadSounds(ContentManager Content)
        {
            // Thirty slots; indices 11–14, 28 and 29 are not loaded.
            SoundBank = new SoundEffect[30];
            SoundBank[0] = Content.Load<SoundEffect>("Audio/brains01");
            SoundBank[1] = Content.Load<SoundEffect>("Audio/gun_mono");
            SoundBank[2] = Content.Load<SoundEffect>("Audio/reload");
            SoundBank[3] = Content.Load<SoundEffect>("Audio/fletcher_06");
            SoundBank[4] = Content.Load<SoundEffect>("Audio/Whoosh4");
            SoundBank[5] = Content.Load<SoundEffect>("Audio/Explo4");
            SoundBank[6] = Content.Load<SoundEffect>("Audio/Big Rock");
            SoundBank[7] = Content.Load<SoundEffect>("Audio/brains02");
            SoundBank[8] = Content.Load<SoundEffect>("Audio/brains03");
            SoundBank[9] = Content.Load<SoundEffect>("Audio/brains04");
            SoundBank[10] = Content.Load<SoundEffect>("Audio/brains05");
            SoundBank[15] = Content.Load<SoundEffect>("Audio/laugh1");
            SoundBank[16] = Content.Load<SoundEffect>("Audio/laugh2");
            SoundBank[17] = Content.Load<SoundEffect>("Audio/laugh3");
            SoundBank[18] = Content.Load<SoundEffect>("Audio/laugh4");
            SoundBank[19] = Content.Load<SoundEffect>("Audio/laugh5");
            SoundBank[20] = Content.Load<SoundEffect>("Audio/Chee Zee Cave");
            SoundBank[21] = Content.Load<SoundEffect>("Audio/Gearhead");
            SoundBank[22] = Content.Load<SoundEffect>("Audio/Mistake the Getaway");
            SoundBank[23] = Content.Load<SoundEffect>("Audio/Take the Lead");
            SoundBank[24] = Content.Load<SoundEffect>("Audio/The House of Leaves");
            SoundBank[25] = Content.Load<SoundEffect>("Audio/What You Want ver 2");
            SoundBank[26] = Content.Load<SoundEffect>("Audio/Zap Beat");
            SoundBank[27] = Content.Load<SoundEffect>("Audio/cackle");
        }

        public static void PlayZombieNoise()
        {
            Random rand = new Random();
            // Next(5) gives 0–4, so the five voices 0, 7, 8, 9 and 10 are equally likely and the
            // default case never runs.
            switch (rand.Next(5))
            {
                case 0:
                    PlaySound(0);
                    break;
                case 1:
                    PlaySound(7);
                    break;
                case 2:
                    PlaySound(8);
                    break;
                case 3:
                    PlaySound(9);
                    break;
                case 4:
                    PlaySound(10);
                    break;
                default:
                    break;
            }
        }

        public static void PlaySound(int Sound)
        {
            //fire new playback event
            SoundEffectInstance Inst = SoundBank[Sound].CreateInstance();
            Inst.Play();
            // Indices 0, 6 and 20 and up play at 0.7 and the rest at 0.4; for example, 5 (the
            // grenade blast) plays at 0.4 and 25 at 0.7. Volume is set just after Play on the same
            // instance.
            if (Sound == 6 || Sound == 0 || Sound > 19)
            {
                Inst.Volume = 0.7f;
            }
            else
            {
                Inst.Volume = 0.4f;
            }
            
            // Adding to Dump lets Update dispose the instance later and holds off the next
            // background track until it stops.
            Dump.Add(Inst);
        }
    }
}
