using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA;
using Xunit;

// The stand-in game is one world at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlcoholicMod.Tests
{
    // The mod as the host runs it: created in a new stand-in game, driven frame by frame through the game loop.
    public class AlcoholicModTests
    {
        /// <summary>
        /// Where the first blip stands; the helpers put the player here to use the bar.
        /// </summary>
        static readonly Vector3 FirstBar = new Vector3(-435.82f, 453.17f, 10.4f);
        /// <summary>
        /// Replaced by each Start; the GameLoop constructor sets GameLoop.Current, which the
        /// script, its timers and its settings all read, so only the newest world is live.
        /// </summary>
        GameLoop game;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts in a new world with no
        /// ini.
        /// </summary>
        public AlcoholicModTests() { Start(null); }

        Ped Character => game.Player.Character;

        bool Sipping => Character.Animation.isPlaying("amb@bottle_idle", "drink_walk");

        /// <summary>
        /// The highlighted menu line is the only text drawn in gold; Single throws when there is
        /// none or more than one, so reading it also checks that the menu is open.
        /// </summary>
        string Selected => game.Drawn.Single(d => d.Color == Color.Gold).Text;

        /// <summary>
        /// Matches text draws only, since a rectangle's DrawCall keeps Text null.
        /// </summary>
        bool Drawn(string text) => game.Drawn.Any(d => d.Text == text);

        /// <summary>
        /// With ini null, ScriptsFolder stays null and the script looks for its ini beside its own
        /// assembly.
        /// </summary>
        void Start(string ini)
        {
            string folder = null;
            if (ini != null)
            {
                // A Guid-named folder keeps each ini apart from any left by another run.
                folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(folder);
                // The name must be AlcoholicMod.ini because the Script constructor builds the path
                // from the script type's name plus ".ini".
                File.WriteAllText(Path.Combine(folder, "AlcoholicMod.ini"), ini);
            }
            game = new GameLoop(folder);
            game.Load<AlcoholicMod>();
            // Deleting the folder is only possible after Load, because ScriptSettings reads the
            // whole file in its constructor and never touches it again.
            if (folder != null) { Directory.Delete(folder, true); }
        }

        /// <summary>
        /// Heading 181 faces the counter; 100 ms gives the script four frames to notice where the
        /// player is.
        /// </summary>
        void AtFirstBar(float heading = 181f)
        {
            Character.Position = FirstBar;
            Character.Heading = heading;
            game.Run(100);
        }

        /// <summary>
        /// Enter opens the menu, each NumPad6 turns a page forward, each NumPad2 moves down a line
        /// and NumPad9 buys; every Press runs one frame. Pages wrap after five: Order(4, 0) is the
        /// page NumPad4 reaches from the pints, and three pages on from page 2 is page 0. The 300
        /// ms lets the purchase finish.
        /// </summary>
        void Order(int page, int selection)
        {
            AtFirstBar();
            game.Press(Keys.Enter);
            for (int i = 0; i < page; i++) { game.Press(Keys.NumPad6); }
            for (int i = 0; i < selection; i++) { game.Press(Keys.NumPad2); }
            game.Press(Keys.NumPad9);
            game.Run(300);
        }

        // Picks the drink up, steps back from the bar and sips until it is gone; returns the sips taken.
        int DrinkUp()
        {
            // Press picks up the nearest stealable object within 2 units and starts the first sip;
            // three units away the player is out of the bar's reach.
            game.Press(Keys.E);
            Character.Position = FirstBar + new Vector3(0, 3, 0);
            int sips = 1;
            // Each sip is given 1100 ms (44 frames) before O asks for the next, and the loop ends
            // once the emptied drink is no longer held; a pint comes to 4 sips.
            for (game.Run(1100); Character.HeldObject != null; game.Run(1100))
            {
                game.Press(Keys.O);
                sips++;
            }
            return sips;
        }

        // Runs frame by frame until the given time, noting when each stagger (ragdoll) starts.
        List<int> Staggers(int until)
        {
            List<int> starts = new List<int>();
            // was is updated only after each check, so a ragdoll lasting several frames is counted
            // once, at the time of the frame it first shows.
            for (bool was = false; game.Time < until; was = Character.isRagdoll)
            {
                game.Run(GameLoop.FrameTime);
                if (Character.isRagdoll && !was) { starts.Add(game.Time); }
            }
            return starts;
        }

        [Fact]
        public void MarksTheEightBarsOnTheMap()
        {
            Assert.Equal(8, game.Blips.Count);
            Assert.All(game.Blips, b => Assert.True(b.Icon == BlipIcon.Building_Bar && b.Name == "Bar" && b.ShowOnlyWhenNear));
            Assert.Equal(FirstBar, game.Blips[0].Position);
            Assert.Equal(8, game.Blips.Select(b => b.Position).Distinct().Count());
        }

        [Fact]
        public void ShiftEndSpawnsAtEachBarInTurnThenTheFirstAgain()
        {
            foreach (Vector3 bar in game.Blips.Select(b => b.Position).Concat(new[] { FirstBar }))
            {
                // The expected list ends with FirstBar again, so after the eighth bar Shift+End
                // wraps back to the first.
                game.Press(Keys.End | Keys.Shift);
                Assert.Equal(bar, Character.Position);
            }
            // Bindings match the key together with its modifiers exactly, so End without Shift
            // must leave the player where he is.
            game.Press(Keys.End);
            Assert.Equal(FirstBar, Character.Position);
        }

        [Fact]
        public void BarPromptShowsOnlyWhileFacingTheCounter()
        {
            AtFirstBar();
            Assert.Equal("Press Enter To Buy Drinks", game.DisplayedText);
            AtFirstBar(heading: 0);
            // 1100 ms with nobody facing the counter gives the prompt time to run out rather than
            // be renewed.
            game.Run(1100);
            Assert.Null(game.DisplayedText);
            AtFirstBar();
            // Two units back from the bar is already too far for the prompt.
            Character.Position = FirstBar + new Vector3(0, 2, 0);
            game.Run(1100);
            Assert.Null(game.DisplayedText);
        }

        [Fact]
        public void DrinkMenuOpensTurnsPagesWrapsAndCloses()
        {
            AtFirstBar();
            game.Press(Keys.Enter);
            Assert.Equal("What'll it be stranger?", game.Subtitle);
            Assert.False(game.Player.CanControlCharacter);
            Assert.True(Drawn("Drink Menu - Pints"));
            Assert.Equal("Pint of Beer, $5", Selected);
            game.Press(Keys.NumPad8);
            Assert.Equal("Pint of Stout Beer, $6", Selected);
            game.Press(Keys.NumPad2);
            Assert.Equal("Pint of Beer, $5", Selected);
            game.Press(Keys.NumPad4);
            Assert.True(Drawn("Drink Menu - Non Alcoholic"));
            game.Press(Keys.NumPad6);
            game.Press(Keys.NumPad6);
            Assert.True(Drawn("Drink Menu - Beer Bottles ($3 each bottle)"));
            game.Press(Keys.Enter);
            Assert.Empty(game.Drawn);
            Assert.True(game.Player.CanControlCharacter);
        }

        [Fact]
        public void OrderingChargesThePriceAndServesTheDrinkWaterIsFreeAndABumGetsNothing()
        {
            game.Player.Money = 20;
            // Page 2, seventh line: $5 out of 20 leaves 15, and the glass is set on the counter a
            // little south of and above the bar's point.
            Order(2, 6);
            Assert.Equal(15, game.Player.Money);
            Assert.Equal("bm_brandyglass", game.Objects.Single().Model.Name);
            Assert.Equal(new Vector3(-435.82f, 452.37f, 10.49f), game.Objects.Single().Position);
            Assert.Empty(game.Drawn);
            Assert.True(game.Player.CanControlCharacter);

            Start(null);
            Order(4, 6);
            Assert.Equal("bm_pintglass4", game.Objects.Single().Model.Name);

            Start(null);
            // $2 is less than the shot on page 2 costs, so nothing is charged and nothing is
            // served.
            game.Player.Money = 2;
            Order(2, 0);
            Assert.Equal("GET LOST BUM!! D:<", game.Subtitle);
            Assert.Equal(2, game.Player.Money);
            Assert.Empty(game.Objects);
            Assert.Empty(game.Drawn);
        }

        [Fact]
        public void MenuKeysComeFromTheIni()
        {
            // The ini maps MENU_DOWN to Down; ScriptSettings parses key names ignoring case, and
            // the NumPad2 press after it shows the default key no longer moves the selection.
            Start("MENU_DOWN=Down");
            AtFirstBar();
            game.Press(Keys.Enter);
            game.Press(Keys.Down);
            Assert.Equal("Pint of Stout Beer, $6", Selected);
            game.Press(Keys.NumPad2);
            Assert.Equal("Pint of Stout Beer, $6", Selected);
        }

        [Fact]
        public void AtOrBelowTheIniThresholdTheMeterClearsAfter25SecondsWithoutStaggering()
        {
            Start("TIME_REQUIRED_TO_BE_DRUNK=30");
            game.Player.Money = 10;
            Order(0, 0);
            // Press runs one frame, so the first sip begins 25 ms after the time read here.
            int firstSip = game.Time + GameLoop.FrameTime;
            Assert.Equal(4, DrinkUp());
            // A pint counts for 20 seconds, under the 30 set in the ini; nobody staggers, and 200
            // ms later, past 25 seconds from the first sip, nothing is drawn.
            Assert.Empty(Staggers(firstSip + 24900));
            Assert.Equal("Drunk Meter: 20 Seconds", game.DisplayedText);
            game.Run(200);
            Assert.Empty(game.Drawn);

            // The next pint gets its own 25 seconds.
            game.Run(10000);
            Order(0, 0);
            firstSip = game.Time + GameLoop.FrameTime;
            DrinkUp();
            game.Run(firstSip + 24000 - game.Time);
            Assert.Equal("Drunk Meter: 20 Seconds", game.DisplayedText);
        }

        [Fact]
        public void APintIsSippedOneSipAtATimeWithTheDrinkKey()
        {
            game.Player.Money = 5;
            Order(0, 0);
            game.Press(Keys.E);
            Assert.True(Sipping);
            Character.Position = FirstBar + new Vector3(0, 3, 0);
            game.Run(2000);
            // A pint adds 5 seconds per sip: with one of four sips taken, 3 are left and 5 seconds
            // are banked.
            Assert.Equal("Sips left in drink: 3 You will be drunk for: 5 Seconds", game.DisplayedText);
            game.Press(Keys.O);
            game.Run(GameLoop.FrameTime);
            Assert.Equal("Sips left in drink: 2 You will be drunk for: 10 Seconds", game.DisplayedText);
            game.Press(Keys.O);
            game.Press(Keys.O);
            game.Run(1100);
            Assert.Empty(game.Objects);
            Assert.Equal("Drunk Meter: 20 Seconds", game.DisplayedText);
        }

        [Theory]
        [InlineData(2, 0, 1, "Drunk Meter: 40 Seconds", 200)]      // a shot
        [InlineData(2, 3, 3, "Drunk Meter: 33 Seconds", 200)]      // a glass
        [InlineData(4, 0, 3, null, 230)]                           // coffee
        public void EachKindOfDrinkGivesItsSips(int page, int selection, int sips, string meter, int health)
        {
            game.Player.Money = 10;
            Order(page, selection);
            // A shot is one sip worth 40 seconds; a glass is three, and coffee adds no meter but
            // raises health from 200 to 230.
            Assert.Equal(sips, DrinkUp());
            Assert.Equal(meter, game.DisplayedText);
            Assert.Equal(health, Character.Health);
        }

        [Fact]
        public void SprintingStopsASip()
        {
            game.Player.Money = 5;
            Order(0, 0);
            game.Press(Keys.E);
            Character.Position = FirstBar + new Vector3(0, 3, 0);
            // Hold keeps Space in GameLoop.Held across frames, unlike a single press, until
            // Release.
            game.Hold(Keys.Space);
            game.Run(1100);
            Assert.False(Sipping);
            Assert.StartsWith("Sips left in drink: 3 ", game.DisplayedText);
            game.Release(Keys.Space);
            game.Run(GameLoop.FrameTime);
            Assert.True(Sipping);
        }

        [Fact]
        public void ADrinkLeftBehindIsRemoved()
        {
            game.Player.Money = 5;
            Order(0, 0);
            // Eleven units from the bar is far enough for the unattended drink to be removed.
            Character.Position = FirstBar + new Vector3(0, 11, 0);
            game.Run(GameLoop.FrameTime);
            Assert.Empty(game.Objects);
        }

        [Fact]
        public void TheDrunkMeterIsRedThenLightGreenAndShiftDeleteTogglesIt()
        {
            game.Press(Keys.Decimal);
            // Decimal makes the player drunk at once; the meter is a black bar 45 wide behind a
            // red one, and Shift+Delete hides and shows it.
            Assert.Equal(new[] { Color.Black, Color.Red }, game.Drawn.Select(d => d.Color));
            Assert.Equal(45, game.Drawn[0].Area.Width);
            game.Press(Keys.Delete | Keys.Shift);
            Assert.Empty(game.Drawn);
            game.Press(Keys.Delete | Keys.Shift);
            Assert.Equal(2, game.Drawn.Count);
            game.Run(10100);
            Assert.Equal(new[] { Color.Black, Color.LightGreen }, game.Drawn.Select(d => d.Color));
        }

        [Fact]
        public void TenSecondsAfterDrinkingThePlayerStaggersLessAndLessOftenUntilSober()
        {
            game.Player.Money = 5;
            Order(2, 0);
            DrinkUp();
            int finished = game.Time;
            // Ten seconds before staggering starts plus the shot's 40 seconds, with 1100 ms to
            // spare; the gaps between staggers grow from 4 to 8 seconds before they stop.
            List<int> starts = Staggers(finished + 10000 + 40000 + 1100);
            Assert.InRange(starts[0] - finished, 9000, 10000);
            Assert.Equal(new[] { 4000, 4000, 4000, 4000, 8000, 8000 }, starts.Zip(starts.Skip(1), (a, b) => b - a));
            Assert.Null(game.DisplayedText);
            Assert.Empty(game.Drawn);
        }

        [Fact]
        public void TheDecimalKeyMakesThePlayerDrunkAndDyingClearsIt()
        {
            game.Press(Keys.Decimal);
            Assert.Equal("Drunk Meter: 15 Seconds", game.DisplayedText);
            Character.Health = 0;
            game.Run(GameLoop.FrameTime);
            Assert.Empty(game.Drawn);
            Assert.Empty(Staggers(game.Time + 12000));

            // Drunk, the player opens and closes the menu, then sobers up.
            Start(null);
            game.Press(Keys.Decimal);
            game.Run(10100);
            AtFirstBar();
            game.Press(Keys.Enter);
            game.Press(Keys.Enter);
            game.Run(40000);
            Assert.Empty(game.Drawn);

            // Dying while drunk ends it: a pint below the threshold afterwards makes nobody stagger.
            Start("TIME_REQUIRED_TO_BE_DRUNK=30");
            game.Player.Money = 10;
            Order(2, 0);
            DrinkUp();
            game.Run(10100);
            Character.Health = 0;
            game.Run(GameLoop.FrameTime);
            Character.Health = 200;
            Order(3, 0);                        // the menu is still at the shots' page: three on wraps to the pints
            DrinkUp();
            Assert.Empty(Staggers(game.Time + 40000));
        }

        [Fact]
        public void DrunkAtTheWheelTheCarSwervesAndTheCameraSways()
        {
            game.Press(Keys.Decimal);
            game.Run(10100);
            game.Drive(20);
            game.Run(1000);
            // Drunk driving sets the camera's drunk effect to 1, and stopping the car with
            // Drive(0) sets it back to 0.
            Assert.Equal(1, game.Camera.DrunkEffectIntensity);
            game.Run(3000);
            Vector3 target = Character.Task.DriveTarget.Value;
            Assert.Equal(4, Math.Abs(target.X), 3);
            Assert.Equal(7, target.Y, 3);
            Assert.Equal(30, Character.Task.DriveSpeed);
            game.Drive(0);
            Assert.Equal(0, game.Camera.DrunkEffectIntensity);
        }

        [Fact]
        public void ACopWhoSeesTheDrunkDriverMakesHimWantedUnlessHeIsWantedAlready()
        {
            game.Player.Money = 5;
            Order(2, 0);
            DrinkUp();
            game.Run(10100);
            // A cop ten units ahead of the player, turned to face him.
            game.AddPed(Character.GetOffsetPosition(new Vector3(0, 10, 0)), Character.Heading + 180, PedType.Cop);
            game.Player.WantedLevel = 1;
            game.Drive(20);
            game.Run(5000);
            Assert.Equal(1, game.Player.WantedLevel);
            game.Player.WantedLevel = 0;
            // Waits frame by frame, for at most 34 seconds, until the cop raises the wanted level.
            for (int end = game.Time + 34000; game.Player.WantedLevel == 0 && game.Time < end;) { game.Run(GameLoop.FrameTime); }
            Assert.Equal(2, game.Player.WantedLevel);
            Assert.Equal("COPS SPOTTED YOU DRIVING DRUNK", game.Subtitle);
        }
    }
}
