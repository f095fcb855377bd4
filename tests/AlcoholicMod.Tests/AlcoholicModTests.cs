using System;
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
        static readonly Vector3 FirstBar = new Vector3(-435.82f, 453.17f, 10.4f);
        GameLoop game;

        public AlcoholicModTests() { Start(null); }

        Ped Character => game.Player.Character;

        string Selected => game.Drawn.Single(d => d.Color == Color.Gold).Text;

        bool Drawn(string text) => game.Drawn.Any(d => d.Text == text);

        void Start(string ini)
        {
            string folder = null;
            if (ini != null)
            {
                folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "AlcoholicMod.ini"), ini);
            }
            game = new GameLoop(folder);
            game.Load<AlcoholicMod>();
        }

        void AtFirstBar(float heading = 181f)
        {
            Character.Position = FirstBar;
            Character.Heading = heading;
            game.Run(100);
        }

        void Order(int page, int selection)
        {
            AtFirstBar();
            game.Press(Keys.Enter);
            for (int i = 0; i < page; i++) { game.Press(Keys.NumPad6); }
            for (int i = 0; i < selection; i++) { game.Press(Keys.NumPad2); }
            game.Press(Keys.NumPad9);
            game.Run(300);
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
                game.Press(Keys.End | Keys.Shift);
                Assert.Equal(bar, Character.Position);
            }
            game.Press(Keys.End);
            Assert.Equal(FirstBar, Character.Position);
        }

        [Fact]
        public void BarPromptShowsOnlyWhileFacingTheCounter()
        {
            AtFirstBar();
            Assert.Equal("Press Enter To Buy Drinks", game.DisplayedText);
            AtFirstBar(heading: 0);
            game.Run(1100);
            Assert.Null(game.DisplayedText);
            AtFirstBar();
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
            Start("MENU_DOWN=Down");
            AtFirstBar();
            game.Press(Keys.Enter);
            game.Press(Keys.Down);
            Assert.Equal("Pint of Stout Beer, $6", Selected);
            game.Press(Keys.NumPad2);
            Assert.Equal("Pint of Stout Beer, $6", Selected);
        }

    }
}
