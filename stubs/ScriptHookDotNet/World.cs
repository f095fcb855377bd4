// Stand-in for GTA IV and ScriptHookDotNet, not the real game: a plain simulated world (player, peds, cars, objects, blips,
// camera and the natives AlcoholicMod names), written from what AlcoholicMod calls. Nothing is rendered and no physics runs.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GTA
{
    public struct Vector3
    {
        public static readonly Vector3 Zero = new Vector3();

        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public float DistanceTo(Vector3 other) =>
            (float)Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y) + (Z - other.Z) * (Z - other.Z));

        public override string ToString() => $"({X:0.##}, {Y:0.##}, {Z:0.##})";
    }

    public static class Game
    {
        public static Player LocalPlayer => GameLoop.Current.Player;

        public static Camera CurrentCamera => GameLoop.Current.Camera;

        public static bool Exists(Object thing) => thing != null && GameLoop.Current.Objects.Contains(thing);

        public static void DisplayText(string text) => DisplayText(text, 1000);

        public static void DisplayText(string text, int duration) => GameLoop.Current.Show(text, duration, false);

        // Sprint, the only game key asked for, is held with Space.
        public static bool isGameKeyPressed(GameKey key) => GameLoop.Current.Held.Contains(Keys.Space);
    }

    public static class World
    {
        public static Object CreateObject(Model model, Vector3 position)
        {
            Object created = new Object(model) { Position = position };
            GameLoop.Current.Objects.Add(created);
            return created;
        }

        public static Ped[] GetAllPeds() => GameLoop.Current.Peds.ToArray();

        public static Vehicle[] GetAllVehicles() => GameLoop.Current.Vehicles.ToArray();
    }

    public class Player
    {
        public Ped Character { get; } = new Ped();

        public int Money { get; set; }

        public int WantedLevel { get; set; }

        public bool CanControlCharacter { get; set; } = true;

        public bool CanControlRagdoll { get; set; }

        public void TeleportTo(Vector3 position) { Character.Position = position; }
    }

    public class Ped
    {
        internal int ragdollUntil;

        public Ped()
        {
            Animation = new PedAnimation(this);
            Task = new PedTasks(this);
            Weapons = new PedWeapons(this);
            Euphoria = new global::GTA.Euphoria.Behaviours(this);
        }

        public Vector3 Position { get; set; }

        public float Heading { get; set; }

        public int Health { get; set; } = 200;

        public PedType PedType { get; set; }

        public int CurrentRoom { get; set; }

        public Vehicle CurrentVehicle { get; set; }

        public Object HeldObject { get; internal set; }

        public PedAnimation Animation { get; }

        public PedTasks Task { get; }

        public PedWeapons Weapons { get; }

        public global::GTA.Euphoria.Behaviours Euphoria { get; }

        public bool isDead => Health <= 0;

        public bool isAliveAndWell => !isDead;

        public bool isRagdoll => GameLoop.Current.Time < ragdollUntil;

        public bool isInVehicle() => CurrentVehicle != null;

        // offset: X to the ped's right, Y ahead, Z up; heading 0 faces north (+Y) and turns to the left.
        public Vector3 GetOffsetPosition(Vector3 offset)
        {
            double heading = Heading * Math.PI / 180;
            float sin = (float)Math.Sin(heading), cos = (float)Math.Cos(heading);
            return Position + new Vector3(offset.X * cos - offset.Y * sin, offset.X * sin + offset.Y * cos, offset.Z);
        }

        /// <summary>
        /// The bone argument is ignored here: every bone gives one fixed offset from the ped,
        /// unlike the game, which gives the position of the named bone.
        /// </summary>
        public Vector3 GetBonePosition(Bone bone) => GetOffsetPosition(new Vector3(0.25f, 0.15f, 0.1f));
    }

    public class PedAnimation
    {
        readonly Ped ped;

        internal PedAnimation(Ped ped) { this.ped = ped; }

        public bool isPlaying(string animationSet, string animationName) =>
            ped.Task.Playing && ped.Task.animation == animationSet + "/" + animationName;
    }

    public class PedTasks
    {
        const int AnimationLength = 1000;           // how long an animation that does not loop plays
        readonly Ped ped;
        internal string animation;
        internal int animationEnd;

        internal PedTasks(Ped ped) { this.ped = ped; }

        internal bool Playing => animation != null && GameLoop.Current.Time < animationEnd;

        public Vector3? DriveTarget { get; private set; }

        public float DriveSpeed { get; private set; }

        public void PlayAnimation(string animationSet, string animationName, float speed, AnimationFlags flags)
        {
            animation = animationSet + "/" + animationName;
            // Only the Loop flag counts here. Speed and the other flags are ignored, and a
            // non-looping animation lasts a fixed 1000 ms, where the game plays the clip for its
            // own length.
            animationEnd = (flags & AnimationFlags.Loop) != 0 ? int.MaxValue : GameLoop.Current.Time + AnimationLength;
        }

        public void DriveTo(Vector3 target, float speed, bool obeyTrafficLaws)
        {
            // Only the target and speed are stored; obeyTrafficLaws is ignored, unlike the game's
            // driving task, which uses it.
            DriveTarget = target;
            DriveSpeed = speed;
        }

        public void ClearAll()
        {
            animation = null;
            DriveTarget = null;
        }

        public override string ToString() =>
            (Playing ? "animation " + animation + " " : "")
            + (DriveTarget != null ? "drive to " + DriveTarget + " at " + DriveSpeed : "");
    }

    public class PedWeapons
    {
        readonly Ped ped;

        internal PedWeapons(Ped ped) { this.ped = ped; }

        public Weapon CurrentType => ped.HeldObject != null ? Weapon.Misc_Object : Weapon.Unarmed;
    }

    public class Vehicle
    {
        public float Speed { get; set; }

        public bool isOnAllWheels { get; set; } = true;

        /// <summary>
        /// Only the forward part of the force is added to Speed, with no physics, where the game
        /// pushes the car with the whole force.
        /// </summary>
        public void ApplyForceRelative(Vector3 force) { Speed += force.Y; }

        public void Delete() { GameLoop.Current.Vehicles.Remove(this); }
    }

    public class Object
    {
        internal bool stealable;

        public Object(Model model) { Model = model; }

        public Model Model { get; }

        public Vector3 Position { get; set; }

        public Vector3 Rotation { get; set; }

        public int CurrentRoom { get; set; }

        public void Delete()
        {
            GameLoop.Current.Objects.Remove(this);
            if (Game.LocalPlayer.Character.HeldObject == this) { Game.LocalPlayer.Character.HeldObject = null; }
        }

        public override string ToString() => Model.Name + " at " + Position;
    }

    public class Model
    {
        public Model(string name) { Name = name; }

        public string Name { get; }
    }

    public class Blip
    {
        public Vector3 Position { get; private set; }

        public float Scale { get; set; }

        public BlipIcon Icon { get; set; }

        public string Name { get; set; }

        public bool ShowOnlyWhenNear { get; set; }

        public static Blip AddBlip(Vector3 position)
        {
            Blip added = new Blip { Position = position };
            GameLoop.Current.Blips.Add(added);
            return added;
        }
    }

    // A marker that the real game draws in the world; nothing here reads it.
    public class Checkpoint
    {
        public Checkpoint(Vector3 position, Color color, float radius) { }
    }

    public class Camera
    {
        public float DrunkEffectIntensity { get; set; }
    }

    public enum PedType { Player1, Cop }

    public enum Weapon { Unarmed, Misc_Object }

    public enum Bone { RightHand }

    public enum BlipIcon { Building_Bar }

    [Flags]
    public enum AnimationFlags { Loop = 1, UpperBodyOnly = 2, SecondaryTask = 4 }
}

namespace GTA.Euphoria
{
    public class Behaviours
    {
        internal Behaviours(Ped ped) { BeingShot = new BeingShot(ped); }

        public BeingShot BeingShot { get; }
    }

    // Being shot knocks the ped into a ragdoll for the given time.
    public class BeingShot
    {
        readonly Ped ped;

        internal BeingShot(Ped ped) { this.ped = ped; }

        public void Start() => Start(1000);

        public void Start(int duration) { ped.ragdollUntil = GameLoop.Current.Time + duration; }
    }
}

namespace GTA.Native
{
    public static class Function
    {
        const float SightRange = 30f;               // how far a ped sees ahead of him

        public static void Call(string name, params object[] args) => Call<object>(name, args);

        public static T Call<T>(string name, params object[] args)
        {
            object result = null;
            switch (name)
            {
                case "IS_PED_HOLDING_AN_OBJECT":
                    result = ((Ped)args[0]).HeldObject != null;
                    break;
                case "HAS_CHAR_SPOTTED_CHAR_IN_FRONT":
                    result = HasSpottedInFront((Ped)args[0], (Ped)args[1]);
                    break;
                case "SET_OBJECT_AS_STEALABLE":
                    ((Object)args[0]).stealable = Convert.ToInt32(args[1]) != 0;
                    break;
                case "SET_OBJECT_DYNAMIC":
                    break;                          // no physics runs here
                case "PRINT_STRING_WITH_LITERAL_STRING_NOW":
                    GameLoop.Current.Show((string)args[1], Convert.ToInt32(args[2]), true);
                    break;
                case "SET_DRUNK_CAM":
                    ((Camera)args[0]).DrunkEffectIntensity = Convert.ToSingle(args[1]);
                    break;
                default:
                    // Only the natives named above are handled and any other throws here, unlike
                    // the game, which calls any native by its name.
                    throw new NotSupportedException("The stand-in game has no native " + name);
            }
            return (T)result;
        }

        static bool HasSpottedInFront(Ped watcher, Ped target)
        {
            Vector3 ahead = watcher.GetOffsetPosition(new Vector3(0, 1, 0));
            float x = target.Position.X - watcher.Position.X, y = target.Position.Y - watcher.Position.Y;
            return watcher.Position.DistanceTo(target.Position) <= SightRange
                && (ahead.X - watcher.Position.X) * x + (ahead.Y - watcher.Position.Y) * y > 0;
        }
    }
}
