// Stand-in for GTA IV and ScriptHookDotNet, not the real game: the game loop that the host runs. Each new GameLoop is a
// fresh world; it runs the loaded script frame by frame on a game clock (no real sleeping), passes on pressed and held keys,
// lets the player pick up stealable objects, and keeps what the last frame showed.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GTA
{
    public class GameLoop
    {
        public const int FrameTime = 25;            // ms of game time a frame
        const float Reach = 2f;                     // how far the player reaches to pick an object up
        internal static GameLoop Current;

        internal readonly List<Timer> Timers = new List<Timer>();
        internal readonly HashSet<Keys> Held = new HashSet<Keys>();
        readonly List<Keys> pressed = new List<Keys>();
        Script script;
        string text, subtitle;
        int textUntil, subtitleUntil;

        // scriptsFolder: where the script's ini is read from; by default beside the script's assembly.
        public GameLoop(string scriptsFolder = null)
        {
            Current = this;
            ScriptsFolder = scriptsFolder;
            Peds.Add(Player.Character);
        }

        public string ScriptsFolder { get; }

        public int Time { get; private set; }

        public Player Player { get; } = new Player();

        public Camera Camera { get; } = new Camera();

        public List<Ped> Peds { get; } = new List<Ped>();

        public List<Vehicle> Vehicles { get; } = new List<Vehicle>();

        public List<Object> Objects { get; } = new List<Object>();

        public List<Blip> Blips { get; } = new List<Blip>();

        public List<DrawCall> Drawn { get; } = new List<DrawCall>();

        public string DisplayedText => Time < textUntil ? text : null;

        public string Subtitle => Time < subtitleUntil ? subtitle : null;

        public T Load<T>() where T : Script, new()
        {
            T loaded = new T();
            script = loaded;
            return loaded;
        }

        public void Run(int ms)
        {
            for (int end = Time + ms; Time < end;) { Frame(); }
        }

        // key may carry Keys.Shift, Keys.Control and Keys.Alt. The script gets it in its next frame, which runs now.
        public void Press(Keys key)
        {
            Ped character = Player.Character;
            if ((key & Keys.KeyCode) == Keys.E && character.HeldObject == null)
            { character.HeldObject = Objects.FirstOrDefault(o => o.stealable && o.Position.DistanceTo(character.Position) <= Reach); }
            pressed.Add(key);
            Frame();
        }

        public void Hold(Keys key)
        {
            Held.Add(key);
            Press(key);
        }

        public void Release(Keys key) { Held.Remove(key); }

        public Ped AddPed(Vector3 position, float heading, PedType type)
        {
            Ped added = new Ped { Position = position, Heading = heading, PedType = type };
            Peds.Add(added);
            return added;
        }

        // Puts the player at the wheel of a car moving at speed; speed 0 stops it and gets him out.
        public void Drive(float speed)
        {
            Ped character = Player.Character;
            if (character.CurrentVehicle == null && speed != 0)
            {
                character.CurrentVehicle = new Vehicle();
                Vehicles.Add(character.CurrentVehicle);
            }
            if (character.CurrentVehicle != null) { character.CurrentVehicle.Speed = speed; }
            if (speed == 0) { character.CurrentVehicle = null; }
            Frame();
        }

        internal void Show(string value, int duration, bool asSubtitle)
        {
            if (asSubtitle)
            {
                subtitle = value;
                subtitleUntil = Time + duration;
            }
            else
            {
                text = value;
                textUntil = Time + duration;
            }
        }

        void Frame()
        {
            Time += FrameTime;
            Ped character = Player.Character;
            if (character.HeldObject != null)
            { character.HeldObject.Position = character.GetBonePosition(Bone.RightHand) + new Vector3(0, 0, 0.25f); }
            script?.RunFrame(pressed);
            Drawn.Clear();
            script?.Draw(new Graphics());
        }
    }
}
