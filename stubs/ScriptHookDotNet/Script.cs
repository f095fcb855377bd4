// Stand-in for GTA IV and ScriptHookDotNet, not the real game: the script side (Script, its settings, timers, keys and drawing),
// written from what AlcoholicMod calls. A script runs on a thread of its own that the game loop hands each frame to in turn,
// so that Wait lets game time go on while the script sleeps.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace GTA
{
    public abstract class Script
    {
        readonly List<KeyValuePair<Keys, Action>> boundKeys = new List<KeyValuePair<Keys, Action>>();
        readonly SemaphoreSlim resume = new SemaphoreSlim(0);
        readonly SemaphoreSlim paused = new SemaphoreSlim(0);
        Thread thread;
        Action work;
        Exception failure;
        int wakeAt = -1;                            // game time the script sleeps until, -1 while it is awake

        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;
        public event GraphicsEventHandler PerFrameDrawing;

        protected Script()
        {
            string folder = GameLoop.Current.ScriptsFolder ?? Path.GetDirectoryName(GetType().Assembly.Location);
            Settings = new ScriptSettings(Path.Combine(folder, GetType().Name + ".ini"));
        }

        public ScriptSettings Settings { get; }

        public Player Player => Game.LocalPlayer;

        public void BindKey(Keys key, Action handler) => BindKey(key, false, false, false, handler);

        public void BindKey(Keys key, bool shift, bool ctrl, bool alt, Action handler)
        {
            Keys modifiers = (shift ? Keys.Shift : 0) | (ctrl ? Keys.Control : 0) | (alt ? Keys.Alt : 0);
            boundKeys.Add(new KeyValuePair<Keys, Action>(key | modifiers, handler));
        }

        // Called on the script's thread: hands the frame back to the game loop and sleeps for ms of game time.
        public void Wait(int ms)
        {
            wakeAt = GameLoop.Current.Time + ms;
            paused.Release();
            resume.Wait();
        }

        // The script's part of a frame: the keys pressed since its last frame, Tick, then its due timers.
        // Runs until the script returns or waits; a sleeping script only goes on once its time is up.
        internal void RunFrame(List<Keys> pressed)
        {
            if (wakeAt >= 0)
            {
                if (GameLoop.Current.Time < wakeAt) { return; }
                wakeAt = -1;
            }
            else
            {
                Keys[] keys = pressed.ToArray();
                pressed.Clear();
                work = () => Step(keys);
            }
            if (thread == null)
            {
                thread = new Thread(RunWork) { IsBackground = true };
                thread.Start();
            }
            resume.Release();
            paused.Wait();
            if (failure != null)
            {
                Exception thrown = failure;
                failure = null;
                ExceptionDispatchInfo.Capture(thrown).Throw();
            }
        }

        internal void Draw(Graphics graphics) => PerFrameDrawing?.Invoke(this, new GraphicsEventArgs(graphics));

        void RunWork()
        {
            while (true)
            {
                resume.Wait();
                try { work(); }
                catch (Exception e) { failure = e; }
                paused.Release();
            }
        }

        void Step(Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                KeyDown?.Invoke(this, new KeyEventArgs(key & Keys.KeyCode));
                foreach (KeyValuePair<Keys, Action> bound in boundKeys.Where(b => b.Key == key).ToArray())
                { bound.Value(); }
            }
            Tick?.Invoke(this, EventArgs.Empty);
            foreach (Timer timer in GameLoop.Current.Timers.ToArray())
            { timer.Update(); }
        }
    }

    // The script's ini file: NAME=VALUE lines; a missing file or entry gives the default.
    public class ScriptSettings
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal ScriptSettings(string file)
        {
            if (!File.Exists(file)) { return; }
            foreach (string line in File.ReadAllLines(file))
            {
                int equals = line.IndexOf('=');
                if (equals > 0) { values[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim(); }
            }
        }

        public Keys GetValueKey(string name, Keys defaultValue) =>
            values.TryGetValue(name, out string value) && Enum.TryParse(value, true, out Keys key) ? key : defaultValue;

        public int GetValueInteger(string name, int defaultValue) =>
            values.TryGetValue(name, out string value) && int.TryParse(value, out int number) ? number : defaultValue;
    }

    // Ticks every Interval ms of game time while it runs; ElapsedTime is the game time since Start.
    public class Timer
    {
        int started;
        int lastTick;

        public event EventHandler Tick;

        public Timer() { GameLoop.Current.Timers.Add(this); }

        public Timer(int interval) : this() { Interval = interval; }

        public int Interval { get; set; }

        public bool isRunning { get; private set; }

        public int ElapsedTime => GameLoop.Current.Time - started;

        public void Start()
        {
            isRunning = true;
            started = lastTick = GameLoop.Current.Time;
        }

        public void Stop() { isRunning = false; }

        internal void Update()
        {
            if (!isRunning || GameLoop.Current.Time - lastTick < Interval) { return; }
            lastTick = GameLoop.Current.Time;
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class KeyEventArgs : EventArgs
    {
        public KeyEventArgs(Keys key) { Key = key; }

        public Keys Key { get; }
    }

    public delegate void GraphicsEventHandler(object sender, GraphicsEventArgs e);

    public class GraphicsEventArgs : EventArgs
    {
        public GraphicsEventArgs(Graphics graphics) { Graphics = graphics; }

        public Graphics Graphics { get; }
    }

    // Draws into the frame's list of what was drawn (GameLoop.Drawn).
    public class Graphics
    {
        /// <summary>
        /// The alignment argument is ignored in this stub, which records only the area;
        /// ScriptHookDotNet's DrawText places the text within the area by it.
        /// </summary>
        public void DrawText(string text, RectangleF area, TextAlignment alignment, Font font) =>
            GameLoop.Current.Drawn.Add(new DrawCall { Text = text, Area = area, Color = font.Color, Size = font.Size });

        public void DrawRectangle(RectangleF area, Color color) =>
            GameLoop.Current.Drawn.Add(new DrawCall { Area = area, Color = color });
    }

    // One thing drawn in a frame: a text when Text is set, else a filled rectangle.
    public class DrawCall
    {
        public string Text;
        public RectangleF Area;
        public Color Color;
        public float Size;
    }

    public class Font
    {
        /// <summary>
        /// The scaling argument is ignored in this stub; in ScriptHookDotNet it sets the unit in
        /// which Size is read.
        /// </summary>
        public Font(float size, FontScaling scaling) { Size = size; }

        public float Size { get; }

        public Color Color { get; set; } = Color.White;
    }

    public enum FontScaling { Pixel }

    public enum TextAlignment { Center }

    public enum GameKey { Sprint }
}
