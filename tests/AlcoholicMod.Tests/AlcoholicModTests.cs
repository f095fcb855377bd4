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
        static readonly Vector3 FirstBar = new Vector3(-435.82f, 453.17f, 10.4f);
        GameLoop game;

        public AlcoholicModTests()
        {
            game = new GameLoop();
            game.Load<AlcoholicMod>();
        }

        [Fact]
        public void MarksTheEightBarsOnTheMap()
        {
            Assert.Equal(8, game.Blips.Count);
            Assert.All(game.Blips, b => Assert.True(b.Icon == BlipIcon.Building_Bar && b.Name == "Bar" && b.ShowOnlyWhenNear));
            Assert.Equal(FirstBar, game.Blips[0].Position);
            Assert.Equal(8, game.Blips.Select(b => b.Position).Distinct().Count());
        }
    }
}
