// Plays AlcoholicMod in the stand-in game: this program does the host's part. It creates the mod in a new game, reads
// typed commands from standard input, one a line, drives the game loop with them, and prints what the last frame showed.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GTA;

namespace Play
{
    static class Program
    {
        static void Main()
        {
            GameLoop game = new GameLoop();
            game.Load<AlcoholicMod.AlcoholicMod>();
            Console.WriteLine("AlcoholicMod in the stand-in game. Commands: key <Keys name> [shift] [ctrl] [alt], hold <key>, release <key>,");
            Console.WriteLine("wait <ms>, goto <x> <y> <z> <heading>, money <n>, health <n>, drive <speed>, cop <x> <y> <z> <heading>, quit");
            string line;
            // The loop ends at end of input, when ReadLine gives null, or at a line that reads
            // quit once trimmed, so "  quit " also stops it.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                // RemoveEmptyEntries drops repeated spaces, so a blank or all-space line gives no
                // words and is skipped without running a frame or printing.
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) { continue; }
                // Bad input ends only the current command and the loop reads the next line. A
                // value that fails to parse gives FormatException. Too few words, such as goto 1
                // 2, read past the array and give IndexOutOfRangeException.
                try
                {
                    if (Play(game, words)) { Print(game); }
                    else { Console.WriteLine("unknown command: " + line); }
                }
                catch (FormatException e) { Console.WriteLine(e.Message); }
                catch (IndexOutOfRangeException) { Console.WriteLine("missing a value: " + line); }
            }
        }

        /// <summary>
        /// Returns false only for an unknown first word. Commands that call the game loop directly
        /// return at once. Those that only set a value break out to the single frame at the end, so
        /// the printout shows the mod's reaction to the change.
        /// </summary>
        static bool Play(GameLoop game, string[] words)
        {
            Ped character = game.Player.Character;
            switch (words[0])
            {
                case "key":
                    // Modifier words may stand anywhere after the key but match only in lower
                    // case: key F shift ctrl gives Keys.F | Keys.Shift | Keys.Control.
                    Keys modifiers = (words.Contains("shift") ? Keys.Shift : 0) | (words.Contains("ctrl") ? Keys.Control : 0) | (words.Contains("alt") ? Keys.Alt : 0);
                    game.Press(Key(words[1]) | modifiers);
                    return true;
                case "hold":
                    game.Hold(Key(words[1]));
                    return true;
                case "release":
                    game.Release(Key(words[1]));
                    return true;
                case "wait":
                    game.Run(int.Parse(words[1]));
                    return true;
                case "goto":
                    // A refused goto still breaks to the frame below and prints the state, just
                    // like one that moves the character.
                    if (!game.Player.CanControlCharacter) { Console.WriteLine("the player cannot move"); }
                    else
                    {
                        // If the heading word is missing, the position is already set when Number
                        // throws, and then no frame runs.
                        character.Position = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
                        character.Heading = Number(words[4]);
                    }
                    break;
                case "money":
                    game.Player.Money = int.Parse(words[1]);
                    break;
                case "health":
                    character.Health = int.Parse(words[1]);
                    break;
                case "drive":
                    game.Drive(Number(words[1]));
                    return true;
                case "cop":
                    game.AddPed(new Vector3(Number(words[1]), Number(words[2]), Number(words[3])), Number(words[4]), PedType.Cop);
                    break;
                default:
                    return false;
            }
            game.Run(GameLoop.FrameTime);           // the frame in which the mod sees the change
            return true;
        }

        static Keys Key(string name)
        {
            // Enum.TryParse also accepts plain numbers, so a name that does not start with a
            // letter is refused. Case is ignored, so f and F both give Keys.F.
            if (char.IsLetter(name[0]) && Enum.TryParse(name, true, out Keys key)) { return key; }
            throw new FormatException("unknown key: " + name);
        }

        /// <summary>
        /// The invariant culture keeps the dot as the decimal mark on any machine, so 1.5 always
        /// reads as one and a half.
        /// </summary>
        static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

        static void Print(GameLoop game)
        {
            if (game.DisplayedText != null) { Console.WriteLine("text: " + game.DisplayedText); }
            if (game.Subtitle != null) { Console.WriteLine("subtitle: " + game.Subtitle); }
            // A draw call that has text prints as text with its size. Any other prints as a
            // rectangle taken from its Area.
            foreach (DrawCall drawn in game.Drawn)
            {
                Console.WriteLine(drawn.Text != null
                    ? "  drawn text: " + drawn.Text + " (" + drawn.Color.Name + ", " + drawn.Size + " px)"
                    : "  drawn rectangle: " + drawn.Area.Width + " x " + drawn.Area.Height + " at " + drawn.Area.X + ", " + drawn.Area.Y + " (" + drawn.Color.Name + ")");
            }
            Ped character = game.Player.Character;
            // Time counts milliseconds, so 2500 prints as [2.500 s]. With no held object it reads
            // nothing, and the car part appears only while the character is in a vehicle.
            Console.WriteLine("[" + (game.Time / 1000f).ToString("0.000", CultureInfo.InvariantCulture) + " s] at " + character.Position
                + " heading " + character.Heading + " | $" + game.Player.Money + " | health " + character.Health
                + " | wanted " + game.Player.WantedLevel + " | drunk cam " + game.Camera.DrunkEffectIntensity
                + (character.isRagdoll ? " | RAGDOLL" : "") + " | holding " + (character.HeldObject?.Model.Name ?? "nothing")
                + " | objects: " + (game.Objects.Count == 0 ? "none" : string.Join(", ", game.Objects))
                + (character.isInVehicle() ? " | in a car at speed " + character.CurrentVehicle.Speed : "")
                + " | task: " + character.Task);
        }
    }
}
