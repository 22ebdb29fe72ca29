// Stand-in for the game host and for ScriptHookVDotNet v3's Script, Game and Player: not the game.
// Host runs the frames that the game would run, over the small world kept in World.cs.
using System;
using System.Collections.Generic;
using GTA.Math;

namespace GTA
{
    /// <summary>
    /// The host's side: starts the world, presses controls and runs frames.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// The game time that one frame takes, in milliseconds.
        /// </summary>
        public const int FrameTime = 33;

        internal static readonly HashSet<Control> Pressed = new HashSet<Control>();

        /// <summary>
        /// The help text shown in the last frame, or null.
        /// </summary>
        public static string HelpText { get; internal set; }

        /// <summary>
        /// Every notification shown, oldest first.
        /// </summary>
        public static List<string> Notifications { get; } = new List<string>();

        /// <summary>
        /// Stops every script and starts an empty world at game time 0, the player at the origin with
        /// no money.
        /// </summary>
        public static void Reset()
        {
            Script.Running.Clear();
            World.Clear();
            Pressed.Clear();
            Notifications.Clear();
            HelpText = null;
            LemonUI.ObjectPool.Pools.Clear();
            iFruitAddon2.CustomiFruit.Dialled = null;
            Game.GameTime = 0;
            Game.Player = new Player(World.CreatePed(new Model("player_zero"), Vector3.Zero));
        }

        /// <summary>
        /// The control counts as just pressed in the next frame.
        /// </summary>
        public static void Press(Control control)
        {
            Pressed.Add(control);
        }

        /// <summary>
        /// One frame: game time advances, tasks move their peds and vehicles, every script's Tick runs,
        /// and the pressed controls are released.
        /// </summary>
        public static void RunFrame()
        {
            Game.GameTime += FrameTime;
            World.MoveTasks(FrameTime / 1000f);
            HelpText = null;
            foreach (Script script in Script.Running.ToArray())
            {
                script.RaiseTick();
            }
            Pressed.Clear();
        }
    }

    public abstract class Script
    {
        internal static readonly List<Script> Running = new List<Script>();

        public event EventHandler Tick;
        public event EventHandler Aborted;

        protected Script()
        {
            Running.Add(this);
        }

        /// <summary>
        /// Models and texture dictionaries load at once here, so there is nothing to wait for.
        /// </summary>
        public static void Wait(int ms)
        {
        }

        public static void Yield()
        {
        }

        public void Abort()
        {
            if (Running.Remove(this))
            {
                Aborted?.Invoke(this, EventArgs.Empty);
            }
        }

        internal void RaiseTick()
        {
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class Game
    {
        public static Player Player { get; internal set; }

        public static int GameTime { get; internal set; }

        /// <summary>
        /// Jenkins one-at-a-time hash of the lower-cased name.
        /// </summary>
        public static int GenerateHash(string input)
        {
            uint hash = 0;
            foreach (char c in input.ToLowerInvariant())
            {
                hash += c;
                hash += hash << 10;
                hash ^= hash >> 6;
            }
            hash += hash << 3;
            hash ^= hash >> 11;
            hash += hash << 15;
            return unchecked((int)hash);
        }

        public static bool IsControlJustPressed(Control control)
        {
            return Host.Pressed.Contains(control);
        }
    }

    public sealed class Player
    {
        internal Player(Ped character)
        {
            Character = character;
        }

        public Ped Character { get; }

        public int Money { get; set; }
    }
}
