/*
 * Runs a bar-drinking mod as a game script. The player stands at one of eight fixed bar counters,
 * opens a paged drink menu, pays, and gets a drink object. Sipping it on game ticks adds to an
 * intoxication budget measured in milliseconds. Alcoholic_Tick polls every frame for bar
 * proximity, sipping and which timers should run, while the per-frame drawing handler paints the
 * menu and a drunk meter from the same shared fields. Once intoxication exceeds drinkTime and the
 * drink is gone, startDrunkTimer opens a countdown as long as the budget; meanwhile drunkTimer
 * ragdolls the player and swerves vehicles at lengthening intervals, and the DUI timers blur the
 * camera and let cops raise the wanted level. The countdown's end, or the player's death, resets
 * that state.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Native;
using GTA.Euphoria;
using Font = GTA.Font;
using Timer = GTA.Timer;
using Object = GTA.Object;
using KeyEventArgs = GTA.KeyEventArgs;
using KeyEventHandler = GTA.KeyEventHandler;

namespace AlcoholicMod
{
    /// <summary>
    /// Script subclass whose constructor wires every handler; the instance fields below are shared
    /// state read and written across the tick, key, drawing and timer callbacks, which is why their
    /// order of updates matters.
    /// </summary>
    public class AlcoholicMod : Script
    {
        //Menu

        const int MAX_PAGE = 4;                     // Page Index
        /// <summary>
        /// Set by Purchase when the player can't pay. Every order branch returns right after it is
        /// set, and Alcoholic_Tick clears it only after showing the refusal for 5 seconds, so any
        /// order in that window, even free water, is refused.
        /// </summary>
        bool getLost = false;                       // "Makes Player Leave Bar"
        /// <summary>
        /// Latch so startDrunkTimer is armed once per drinking session; Alcoholic_Tick sets it,
        /// while toggling the menu or the countdown's end handler clears it again.
        /// </summary>
        bool started = false;                       // "If the Player is starting to get drunk"
        /// <summary>
        /// True means the drawing handler is currently detached. It starts false because the
        /// constructor attaches the handler, so the first ToggleMeter call hides both the meter and
        /// the drink menu, which are drawn by that one handler.
        /// </summary>
        bool hooked = false;                        // Draw Thing Marked As Hooked Runs First(In Drawing)
        Font menuFont;                              // Font for the Menu's Title
        Font selectionFont;                         // Font for an Option Selected
        Font optionFont;                            // Font for unselected Option (because derp)

        // Blip and Vector Stuff

        Blip[] barBlips = new Blip[8];              // Blips Located at The Bars
        /// <summary>
        /// Counter positions of the eight bars, index-aligned with drinkPositionArray and
        /// headingArray; the constructor puts a blip on each, SpawnToBar teleports the player here,
        /// and bar detection measures distance against these points.
        /// </summary>
        Vector3[] barArray = { new Vector3(-435.82f, 453.17f, 10.4f), new Vector3(1468.31f, 58.08f, 25.19f), new Vector3(949.66f, -269.03f, 18.28f), new Vector3(1142.84f, 739.11f, 35.52f), new Vector3(1187.06f, 1703.77f, 17.73f), new Vector3(17.62f, 981.98f, 15.65f), new Vector3(-233.43f, 49.81f, 15.71f), new Vector3(-1560.58f, 6.07f, 10.02f) };                                        // Second Position of the Blips, Holds all Positions
        /// <summary>
        /// Spot where an ordered drink object is created for the bar at the same index; copied into
        /// currentDrinkPosition when the player is detected at that bar.
        /// </summary>
        Vector3[] drinkPositionArray = { new Vector3(-435.82f, 452.37f, 10.49f), new Vector3(1467.72f, 58.11f, 25.35f), new Vector3(949.34f, -269.05f, 18.41f), new Vector3(1142.84f, 739.58f, 35.61f), new Vector3(1187.75f, 1703.86f, 17.85f), new Vector3(17.22f, 982.16f, 15.8f), new Vector3(-233.35f, 50.2f, 15.86f), new Vector3(-1560.64f, 6.54f, 10.07f) };
        Vector3 drinkOffset = new Vector3(0.09f, 0.032f, 0);
        Vector3 currentBar;                         // The Current Bar the Player Is at (if no bar then it's 0, 0, 0)
        Vector3 currentDrinkPosition;               // The position of the drink relevant to the player's position, where it will be placed when spawned
        /// <summary>
        /// A bar counts as faced when the player's heading is within 60 degrees either side of its
        /// entry here; for index 0 that is 121.22 to 241.22.
        /// </summary>
        float[] headingArray = { 181.22f, 113.67f, 133.33f, 24.60f, 321.78f, 95.06f, 11.58f, 29.80f};                                                 // Holds the Headings Of Each Bar (Used for detecting what bar the player is near and what direction they face)
        float currentHeading;                       // The Current Heading Of the Bar player is Near, Used for Detecting when the Player Rotates From the Bar (so the drink menu will initialize again)

        // Drink Stuff

        bool nearBar = false;                       // "Player is near a bar, will do the functions like allowing the player to escape from Bar Owner"
        /// <summary>
        /// While true, Alcoholic_Tick takes character control from the player every tick and the
        /// drawing handler paints the current page; a completed order, leaving the bar, a failed
        /// payment or the menu key sets it false.
        /// </summary>
        bool drinkMenuOn = false;                   // "Drink Menu is Shown"
        /// <summary>
        /// Zero-based row on the current page; held at -1 for 200 ms while an order is processed so
        /// no row matches and none is drawn highlighted.
        /// </summary>
        int selection;                              // "Menu Stuff, Used to check what menu option is selected"
        /// <summary>
        /// Index of the last row, one less than the row count; recomputed from page at the start of
        /// every key press handled while the menu is open.
        /// </summary>
        int maxSelection = 1;                       // "Menu Stuff, Used to check how many Options Page has"
        int page = 0;                               // "Menu Stuff, Used to Check Which 'Page' Option Text to Load"
        /// <summary>
        /// Threshold in milliseconds: drunkenness starts only once intoxication is above it, and at
        /// or below it the meter is wiped after 25 seconds. The constructor reads it in seconds and
        /// multiplies by 1000, so the default 10 gives 10000.
        /// </summary>
        int drinkTime = 10000;                      // Holds how long is needed for player to be drunk
        /// <summary>
        /// Ragdoll length in milliseconds used by drunkTimer; halved at each stage with integer
        /// division (2500, 1250, 625, 312) and restored to 2500 when the countdown ends.
        /// </summary>
        int euphoriaMS = 2500;

        // Drunk Meter Stuff

        int drunkMeterX;                            // xPos on Screen of Drink Meter
        int drunkMeterY;                            // yPos on Screen of Drink Meter

        // Menu Controls Stuff

        Keys menu;                                  // "Key Used To Open Menu"
        Keys menuUp;                                // "Key Used TO Navigate Up"
        Keys menuDown;                              // "Key Used to Navigate Down"
        Keys pageLeft;                              // "Key Used to Navigate Left"
        Keys pageRight;                             // "Key Used to Navigate Right"
        Keys orderDrink;                            // "Key Used to Order Drink"
        
        // Drink Models

        Model beerPint = new Model("ec_pint_beer1");
        Model stoutPint = new Model("ec_pint_stout1");
        Model pisswasserBottle = new Model("bm_beerbattle");
        Model loggerBottle = new Model("bm_beer_logger");
        Model stronzoBottle = new Model("ec_beer_stz");
        Model blarneysBottle = new Model("ec_beer_blr");
        Model amBottle = new Model("bm_beer_am");
        Model barrachoBottle = new Model("ec_beer_bar");
        Model duscheGoldBottle = new Model("bm_beerbison");
        Model shotGlass = new Model("bm_shotglass");
        Model whiskeyGlass = new Model("bm_whiskey1");
        Model shandyGlass = new Model("bm_shandyglass");
        Model strawGlass = new Model("bm_straws");
        Model brandyGlass = new Model("bm_brandyglass");
        Model cocktailGlass = new Model("bm_cocktailglass");
        Model tallGlass = new Model("bm_tallglass");
        Model wineGlass = new Model("bm_wineglass");
        Model coffeeCup = new Model("cj_coffee_cup");
        Model colaBottle = new Model("cj_s_l_bot_sm");
        Model juiceBottle = new Model("amb_juice_bot");
        Model orangeJuiceCan = new Model("cj_j_can7");
        Model lemonJuiceCan = new Model("cj_j_can6");
        Model pintGlass = new Model("bm_pintglass4");
        /// <summary>
        /// The single drink object the player currently owns; each order overwrites this reference,
        /// and Game.Exists on it gates sipping, the sober timer and the start of drunkenness.
        /// </summary>
        Object drink = null;

        // Drink Meter Stuff

        int sips = 0;                               // 'Sips' you take from Drink
        /// <summary>
        /// Milliseconds of drunkenness accrued: each alcoholic sip adds to it, the countdown
        /// timer's interval is copied from it, and both the drawn meter and the on-screen seconds
        /// are derived from it.
        /// </summary>
        int intoxication = 0;                       // Drunkenness, not used for anything visually, simple numeral Value
        /// <summary>
        /// For an alcoholic order exactly one of beer, liquorShot and liquorGlass is set, and for a
        /// soft drink all four flags are false; SetDrink and the sip code test them in the same
        /// order.
        /// </summary>
        bool alcoholic = false;                     // If the drink you've ordered is alcoholic
        bool beer = false;                          // If the drink you've ordered is a Beer
        bool liquorShot = false;                    // If the drink you've ordered is a Liquor Shot (shot glass)
        bool liquorGlass = false;                   // If the drink you've ordered is a glass with 2-4 shots worth of liquor (e.g. cocktails)

        // Stuff

        Keys drinkDrink;                            // Key Used to Drink Drink
        Keys barSpawnKey;                           // Key Used to Spawn At Next Bar
        Keys toggleMeterKey;                        // Key Used to Display Drunk Meter

        // Timers Stuff

        Timer drunkTimer;
        /// <summary>
        /// Fires 10 s after the conditions for drunkenness are first met, then starts the
        /// countdown.
        /// </summary>
        Timer startDrunkTimer;
        /// <summary>
        /// Countdown created fresh in startDrunkTimer_Tick with its interval equal to intoxication;
        /// null when no countdown exists, and the meter colour and text switch on that.
        /// </summary>
        Timer elapsedTimeTimer;
        /// <summary>
        /// 60 s timer that zeroes intoxication while it sits exactly at drinkTime with no drink in
        /// the world.
        /// </summary>
        Timer soberTimer;
        /// <summary>
        /// One-shot 1 s delay that first applies the drunk camera, then hands off to duiTimer2,
        /// which refreshes it every 8 s.
        /// </summary>
        Timer duiTimer;
        Timer duiTimer2;
        /// <summary>
        /// Checks once a second whether a cop sees the player driving while drunk.
        /// </summary>
        Timer copDUITimer; 
        /// <summary>
        /// 25 s timer that wipes a budget too small to make the player drunk, together with the
        /// countdown reference.
        /// </summary>
        Timer clearMeterTimer;

        // Other Stuff

        bool deleteCars = false;                    // Link a Feature that Cleans Up Cars
        int barSpawn = -1;                          // -1 because it increments on first spawn before spawning Player 

        /// <summary>
        /// Creates a bar-icon blip at 75 percent scale that the map shows only when the player is
        /// near it.
        /// </summary>
        Blip ReturnAddedBlip(Vector3 targetPos)
        {
            Blip addedBlip = Blip.AddBlip(targetPos);
            addedBlip.Scale = 0.75f;
            addedBlip.Icon = BlipIcon.Building_Bar;
            addedBlip.Name = "Bar";
            addedBlip.ShowOnlyWhenNear = true;

            return addedBlip;
        }

        /// <summary>
        /// Returns an integer from min to max inclusive; Random.Next excludes its upper bound,
        /// hence max + 1, so RandomNum(1, 10) yields 1 to 10.
        /// </summary>
        int RandomNum(int min, int max)
        {
            Random r = new Random();
            return r.Next(min, max + 1);
        }

        /// <summary>
        /// Reads key bindings and the drink threshold from the script settings, falling back to the
        /// defaults shown, then creates blips, timers and handlers; no timer is started here,
        /// Alcoholic_Tick starts them all.
        /// </summary>
        public AlcoholicMod()
        {
            // The keypad decimal key sets intoxication straight to 15000, above the default 10000
            // threshold, so it arms the drunk sequence without drinking.
            BindKey(Keys.Decimal, Intoxicate);
            barSpawnKey = Settings.GetValueKey("BAR_SPAWN_KEY", Keys.End);
            drinkTime = Settings.GetValueInteger("TIME_REQUIRED_TO_BE_DRUNK", 10) * 1000;
            menu = Settings.GetValueKey("MENU", Keys.Enter);
            menuUp = Settings.GetValueKey("MENU_UP", Keys.NumPad8);
            menuDown = Settings.GetValueKey("MENU_DOWN", Keys.NumPad2);
            pageLeft = Settings.GetValueKey("PAGE_LEFT", Keys.NumPad4);
            pageRight = Settings.GetValueKey("PAGE_RIGHT", Keys.NumPad6);
            orderDrink = Settings.GetValueKey("ORDER_DRINK", Keys.NumPad9);
            drinkDrink = Settings.GetValueKey("DRINK", Keys.O);
            drunkMeterX = Settings.GetValueInteger("DRUNK_METER_X_POSITION_ON_SCREEN", 25);
            drunkMeterY = Settings.GetValueInteger("DRUNK_METER_Y_POSITION_ON_SCREEN", 50);
            toggleMeterKey = Settings.GetValueKey("TOGGLE_DRUNK_METER", Keys.Delete);

            BindKey(barSpawnKey, true, false, false, SpawnToBar);
            BindKey(toggleMeterKey, true, false, false, ToggleMeter);

            // Only this array's length is read below, and it matches the eight entries of barArray
            // and the eight slots of barBlips.
            Checkpoint[] barCheckpoints = {
                              new Checkpoint(new Vector3(-435.82f, 453.17f, 9.4f), Color.Blue, .5f),
                              new Checkpoint(new Vector3(1468.31f, 58.08f, 24.19f), Color.Blue, .5f),
                              new Checkpoint(new Vector3(949.66f, -269.03f, 17.28f), Color.Blue, .5f),
                              new Checkpoint(new Vector3(1142.84f, 739.11f, 34.52f), Color.Blue, .5f),
                              new Checkpoint(new Vector3(1187.06f, 1703.77f, 16.73f), Color.Blue, .5f),
                              new Checkpoint(new Vector3(17.62f, 981.98f, 14.65f), Color.Blue, .5f),
                              new Checkpoint(new Vector3(-233.43f, 49.81f, 14.71f), Color.Blue, .5f),
                              new Checkpoint(new Vector3(-1560.58f, 6.07f, 9.02f), Color.Blue, .5f)
                          };

            for (int i = 0; i < barCheckpoints.Length; i++)
            { barBlips[i] = ReturnAddedBlip(barArray[i]); }
            
            // duiTimer and duiTimer2 form the drunk-camera chain, started and stopped from
            // Alcoholic_Tick.
            duiTimer = new Timer(1000);
            duiTimer.Tick += new EventHandler(duiTimer_Tick);

            duiTimer2 = new Timer(8000);
            duiTimer2.Tick += new EventHandler(duiTimer2_Tick);

            clearMeterTimer = new Timer(25000);
            clearMeterTimer.Tick += new EventHandler(clearMeterTimer_Tick);

            // Tick drives the per-frame polling logic, and KeyDown handles the menu, ordering and
            // drinking keys.
            Tick += new EventHandler(Alcoholic_Tick);

            KeyDown += new KeyEventHandler(Alcoholic_KeyDown);

            // drunkTimer_Tick identifies its stage by comparing the interval to the exact values
            // 4000, 8000 and 12000, so this starting value and the reset in elapsedTimeTimer_Tick
            // must stay 4000.
            drunkTimer = new Timer(4000);
            drunkTimer.Tick += new EventHandler(drunkTimer_Tick);

            startDrunkTimer = new Timer(10000);
            startDrunkTimer.Tick += new EventHandler(startDrunkTimer_Tick);

            soberTimer = new Timer(60000);
            soberTimer.Tick += new EventHandler(soberTimer_Tick);

            copDUITimer = new Timer(1000);
            copDUITimer.Tick += new EventHandler(copDUITimer_Tick);

            // Fonts are created before the drawing handler is attached, which reads them whenever
            // the menu is shown.
            LoadMenuFont();

            this.PerFrameDrawing += new GraphicsEventHandler(AlcoholicMod_PerFrameDrawing);

        }

        /// <summary>
        /// Detaches or reattaches the drawing handler. Detaching hides the drink menu as well as
        /// the meter, while the menu stays logically open and still freezes the character.
        /// </summary>
        void ToggleMeter()
        {
            if (!hooked)
            { 
                PerFrameDrawing -= AlcoholicMod_PerFrameDrawing;
                hooked = true;
            }
            else
            {
                PerFrameDrawing += AlcoholicMod_PerFrameDrawing;
                hooked = false;
            }
        }

        /// <summary>
        /// Fires 25 s after Alcoholic_Tick armed it for a budget at or below drinkTime; clears the
        /// budget and the countdown reference and stops itself, so it acts once per arming.
        /// </summary>
        void clearMeterTimer_Tick(object sender, EventArgs e)
        {
            clearMeterTimer.Stop();
            intoxication = 0;
            elapsedTimeTimer = null;
        }

        /// <summary>
        /// Sets a fixed 15000 ms budget, replacing any accrued value.
        /// </summary>
        void Intoxicate()
        {
            intoxication = 15000;
        }

        /// <summary>
        /// Steps to the next bar on each press: the initial -1 becomes 0 on the first press, and
        /// after index 7 the increment gives 8, which wraps to 0.
        /// </summary>
        void SpawnToBar()
        {
            barSpawn++;
            barSpawn = (barSpawn >= barArray.Length) ? 0 : (barSpawn < 0) ? barArray.Length - 1 : barSpawn;
            Game.LocalPlayer.TeleportTo(barArray[barSpawn]);           
        }

        /// <summary>
        /// Deletes the current drink object only if it still exists in the world.
        /// </summary>
        void DelDrink()
        {
            if (Game.Exists(drink))
                drink.Delete();
        }

        /// <summary>
        /// Flips deleteCars, which Alcoholic_Tick reads every tick.
        /// </summary>
        void KillCars()
        {
            deleteCars = (deleteCars) ? false : true;
        }

        /// <summary>
        /// Sets a 60000 ms budget, far above the default threshold.
        /// </summary>
        void MakeDrunk()
        {
            intoxication = 60000;
        }

        /// <summary>
        /// Toggles money between 0 and 10000: any nonzero balance becomes 0, and an empty one
        /// becomes 10000.
        /// </summary>
        void ZeroCash()
        {
            if (Game.LocalPlayer.Money == 0)
            {
                Game.LocalPlayer.Money = 10000;
            }
            else
            {
                Game.LocalPlayer.Money = 0;
            }
        }

        /// <summary>
        /// Draws two independent layers each frame: the drunk meter whenever intoxication is
        /// positive, and the drink menu whenever it is open.
        /// </summary>
        private void AlcoholicMod_PerFrameDrawing(object sender, GraphicsEventArgs e)
        {
            if (intoxication > 0)
            {
                int sizePerNum = 3;
                int meterHeight = 25;
                // The frame is 3 px per whole second of budget; integer division drops the
                // fraction, so 40500 ms gives 40 * 3 = 120 px.
                int maxMeterWidth = intoxication / 1000 * sizePerNum;
                // Once a countdown exists the fill uses remaining time: a 40000 budget with 10000
                // elapsed gives 30 * 3 = 90 px.
                int currentMeterWidth = (elapsedTimeTimer != null) ? (intoxication - elapsedTimeTimer.ElapsedTime) / 1000 * sizePerNum : intoxication / 1000 * sizePerNum;
                // Takes off 10 px for the 5 px inset on each side of the frame and clamps at 0, so
                // 90 becomes 80 and a width of 10 or less draws no fill.
                currentMeterWidth = (currentMeterWidth - 10 > 0) ? currentMeterWidth - 10 : 0;
                RectangleF meterFrame = new RectangleF(drunkMeterX, drunkMeterY, maxMeterWidth, meterHeight);
                RectangleF meterFill = new RectangleF(drunkMeterX + 5, drunkMeterY + 5, currentMeterWidth, meterHeight - 10);
                e.Graphics.DrawRectangle(meterFrame, Color.Black);
                // Red means the budget is still building or waiting to start, light green means
                // the countdown is running.
                if (elapsedTimeTimer == null) { e.Graphics.DrawRectangle(meterFill, Color.Red); }
                else { e.Graphics.DrawRectangle(meterFill, Color.LightGreen); }
            }
            if (drinkMenuOn)
            {
                //All Rectangles
                int xPos = 75;
                // Each option row sits 30 px below the previous one, starting 40 px under the
                // title; ten slots are laid out and page 3 uses the most, nine.
                int yPos = 300;
                int width = 1100;
                int height = 50;

                RectangleF title = new RectangleF(xPos, yPos, width, height);
                RectangleF option1 = new RectangleF(xPos, yPos + 40, width, height);
                RectangleF option2 = new RectangleF(xPos, yPos + 70, width, height);
                RectangleF option3 = new RectangleF(xPos, yPos + 100, width, height);
                RectangleF option4 = new RectangleF(xPos, yPos + 130, width, height);
                RectangleF option5 = new RectangleF(xPos, yPos + 160, width, height);
                RectangleF option6 = new RectangleF(xPos, yPos + 190, width, height);
                RectangleF option7 = new RectangleF(xPos, yPos + 220, width, height);
                RectangleF option8 = new RectangleF(xPos, yPos + 250, width, height);
                RectangleF option9 = new RectangleF(xPos, yPos + 280, width, height);
                RectangleF option10 = new RectangleF(xPos, yPos + 310, width, height);


                // Page contents and row order here must match the maxSelection values and the
                // order branches in Alcoholic_KeyDown, which use the same page and row indices.
                if (page == 0)
                {
                    e.Graphics.DrawText("Drink Menu - Pints", title, TextAlignment.Center, menuFont);
                    if (selection == 0) { e.Graphics.DrawText("Pint of Beer, $5", option1, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Pint of Beer, $5", option1, TextAlignment.Center, optionFont); }

                    if (selection == 1) { e.Graphics.DrawText("Pint of Stout Beer, $6", option2, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Pint of Stout Beer, $6", option2, TextAlignment.Center, optionFont); }
                }

                if (page == 1)
                {
                    // Prices for this page appear only in the title; every bottle is charged 3 in
                    // the order code.
                    e.Graphics.DrawText("Drink Menu - Beer Bottles ($3 each bottle)", title, TextAlignment.Center, menuFont);

                    if (selection == 0) { e.Graphics.DrawText("Pißwasser", option1, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Pißwasser", option1, TextAlignment.Center, optionFont); }

                    if (selection == 1) { e.Graphics.DrawText("Logger", option2, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Logger", option2, TextAlignment.Center, optionFont); }

                    if (selection == 2) { e.Graphics.DrawText("Stronzo", option3, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Stronzo", option3, TextAlignment.Center, optionFont); }

                    if (selection == 3) { e.Graphics.DrawText("Blarneys", option4, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Blarneys", option4, TextAlignment.Center, optionFont); }

                    if (selection == 4) { e.Graphics.DrawText("A.M.", option5, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("A.M.", option5, TextAlignment.Center, optionFont); }

                    if (selection == 5) { e.Graphics.DrawText("C. Barracho", option6, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("C. Barracho", option6, TextAlignment.Center, optionFont); }

                    if (selection == 6) { e.Graphics.DrawText("Dusche Gold", option7, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Dusche Gold", option7, TextAlignment.Center, optionFont); }
                }

                if (page == 2)
                {
                    e.Graphics.DrawText("Drink Menu - Liquors", title, TextAlignment.Center, menuFont);

                    if (selection == 0) { e.Graphics.DrawText("Rum Shot, $5", option1, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Rum Shot, $5", option1, TextAlignment.Center, optionFont); }

                    if (selection == 1) { e.Graphics.DrawText("Whiskey Shot, $5", option2, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Whiskey Shot, $5", option2, TextAlignment.Center, optionFont); }

                    if (selection == 2) { e.Graphics.DrawText("Vodka Shot, $5", option3, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Vodka Shot, $5", option3, TextAlignment.Center, optionFont); }

                    if (selection == 3) { e.Graphics.DrawText("Glass of Whiskey, $5", option4, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Glass of Whiskey, $5", option4, TextAlignment.Center, optionFont); }

                    if (selection == 4) { e.Graphics.DrawText("Glass of Rum, $5", option5, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Glass of Rum, $5", option5, TextAlignment.Center, optionFont); }

                    if (selection == 5) { e.Graphics.DrawText("Glass of Vodka, $5", option6, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Glass of Vodka, $5", option6, TextAlignment.Center, optionFont); }

                    if (selection == 6) { e.Graphics.DrawText("Glass of Cognac, $5", option7, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Glass of Cognac, $5", option7, TextAlignment.Center, optionFont); }
                }
                if (page == 3)
                {
                    e.Graphics.DrawText("Drink Menu - Cocktails", title, TextAlignment.Center, menuFont);

                    if (selection == 0) { e.Graphics.DrawText("Martini, $7", option1, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Martini, $7", option1, TextAlignment.Center, optionFont); }

                    if (selection == 1) { e.Graphics.DrawText("Manhattan, $7", option2, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Manhattan, $7", option2, TextAlignment.Center, optionFont); }

                    if (selection == 2) { e.Graphics.DrawText("White Russian, $7", option3, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("White Russian, $7", option3, TextAlignment.Center, optionFont); }

                    if (selection == 3) { e.Graphics.DrawText("Piña Colada, $8", option4,TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Piña Colada, $8", option4, TextAlignment.Center, optionFont); }

                    if (selection == 4) { e.Graphics.DrawText("Daiquiri, $9", option5, TextAlignment.Center, selectionFont); }
                    else {e.Graphics.DrawText("Daiquiri, $9", option5, TextAlignment.Center, optionFont); }

                    if (selection == 5) { e.Graphics.DrawText("Mojito, $10", option6, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Mojito, $10", option6, TextAlignment.Center, optionFont); }

                    if (selection == 6) { e.Graphics.DrawText("Bloody Mary, $11", option7, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Bloody Mary, $11", option7, TextAlignment.Center, optionFont); }

                    if (selection == 7) { e.Graphics.DrawText("Blue Lagoon, $10", option8, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Blue Lagoon, $10",option8 , TextAlignment.Center, optionFont); }

                    if (selection == 8) { e.Graphics.DrawText("Irish Coffee, $7", option9, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Irish Coffee, $7", option9, TextAlignment.Center, optionFont); }
                }
                if (page == 4)
                {
                    // Water at row 6 is the only item ordered without calling Purchase.
                    e.Graphics.DrawText("Drink Menu - Non Alcoholic", title, TextAlignment.Center, menuFont);

                    if (selection == 0) { e.Graphics.DrawText("Coffee, $1", option1, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Coffee, $1", option1, TextAlignment.Center, optionFont); }

                    if (selection == 1) { e.Graphics.DrawText("Cola, $2", option2, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Cola, $2", option2, TextAlignment.Center, optionFont); }

                    if (selection == 2) { e.Graphics.DrawText("Soda, $2", option3, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Soda, $2", option3, TextAlignment.Center, optionFont); }

                    if (selection == 3) { e.Graphics.DrawText("Orange Juice, $1", option4, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Orange Juice, $1", option4, TextAlignment.Center, optionFont); }

                    if (selection == 4) { e.Graphics.DrawText("Lemon Juice, $1", option5, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Lemon Juice, $1", option5, TextAlignment.Center, optionFont); }

                    if (selection == 5) { e.Graphics.DrawText("Tea, $1", option6, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Tea, $1", option6, TextAlignment.Center, optionFont); }

                    if (selection == 6) { e.Graphics.DrawText("Water, $0", option7, TextAlignment.Center, selectionFont); }
                    else { e.Graphics.DrawText("Water, $0", option7, TextAlignment.Center, optionFont); }

                }               
            }
        }

        /// <summary>
        /// Handles every key press: the drink key interrupts a sip, the menu key toggles the menu
        /// at a bar, and while the menu is open the navigation and order keys act on page and
        /// selection.
        /// </summary>
        private void Alcoholic_KeyDown(object sender, KeyEventArgs e)
        {
            // The sip has already been counted by Alcoholic_Tick when its animation starts, so
            // pressing the drink key here only cuts the animation short by clearing all tasks.
            if (sips > 0 && Game.LocalPlayer.Character.Animation.isPlaying("amb@bottle_idle", "drink_walk") && e.Key == drinkDrink)
            { Game.LocalPlayer.Character.Task.ClearAll(); }
            // Opening or closing the menu also clears the started latch, so drunkenness can be
            // armed again after the menu is closed.
            if (nearBar && e.Key == menu)
            {
                drinkMenuOn = !drinkMenuOn;
                started = false;
            }
            if (drinkMenuOn)
            {
                // maxSelection is the last zero-based row: 1 for the two pints, 8 for the nine
                // cocktails, and 6 for the seven-row pages.
                if (page == 0)
                { maxSelection = 1; }
                if (page == 1)
                { maxSelection = 6; }
                if (page == 2)
                { maxSelection = 6; }
                if (page == 3)
                { maxSelection = 8; }
                if (page == 4)
                { maxSelection = 6; }

                // Moving down past the last row wraps to row 0, and moving up from row 0 wraps to
                // maxSelection.
                if (e.Key == menuDown)
                {
                    selection++;
                    if (selection > maxSelection)
                    {
                        selection = 0;
                    }
                }
                if (e.Key == menuUp)
                {
                    selection--;
                    if (selection < 0)
                    {
                        selection = maxSelection;
                    }
                }
                // Every order follows the same steps: blank the highlight for 200 ms, restore the
                // row, charge the price, stop if Purchase refused, create the object at this bar's
                // drink spot, set the type flags, then let SetDrink finish and close the menu.
                if (e.Key == orderDrink)
                {
                    if (page == 0)
                    {
                        if (selection == 0)
                        {
                            // Wait pauses this script for 200 ms; with selection at -1 no row
                            // matches, so any frame drawn meanwhile shows no highlighted row.
                            selection = -1;
                            Wait(200);
                            selection = 0;
                            Purchase(5);
                            // Purchase sets getLost when the player cannot pay; returning here
                            // skips creating the drink and leaves the flags from the last order.
                            if (getLost)
                                return;
                            drink = World.CreateObject(beerPint, currentDrinkPosition);
                            alcoholic = true;
                            beer = true;
                            liquorGlass = false;
                            liquorShot = false;
                            // SetDrink does nothing if the object did not appear, which leaves the
                            // menu open and sips unchanged.
                            SetDrink();
                        }

                        else if (selection == 1)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 1;
                            Purchase(6);
                            if (getLost)
                                return;
                            drink = World.CreateObject(stoutPint, currentDrinkPosition);
                            alcoholic = true;
                            beer = true;
                            liquorGlass = false;
                            liquorShot = false;
                            SetDrink();
                        }
                    }

                    // All seven bottles cost 3 and differ only by model; each counts as beer, four
                    // sips of 5000 ms.
                    if (page == 1)
                    {
                        if (selection == 0)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 0;
                            Purchase(3);
                            if (getLost)
                                return;
                            drink = World.CreateObject(pisswasserBottle, currentDrinkPosition);
                            alcoholic = true;
                            beer = true;
                            liquorGlass = false;
                            liquorShot = false;
                            SetDrink();
                        }

                        else if (selection == 1)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 1;
                            Purchase(3);
                            if (getLost)
                                return;
                            drink = World.CreateObject(loggerBottle, currentDrinkPosition);
                            alcoholic = true;
                            beer = true;
                            liquorGlass = false;
                            liquorShot = false;
                            SetDrink();
                        }

                        else if (selection == 2)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 2;
                            Purchase(3);
                            if (getLost)
                                return;
                            drink = World.CreateObject(stronzoBottle, currentDrinkPosition);
                            alcoholic = true;
                            beer = true;
                            liquorGlass = false;
                            liquorShot = false;
                            SetDrink();
                        }
                        else if (selection == 3)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 3;
                            Purchase(3);
                            if (getLost)
                                return;
                            drink = World.CreateObject(blarneysBottle, currentDrinkPosition);
                            alcoholic = true;
                            beer = true;
                            liquorGlass = false;
                            liquorShot = false;
                            SetDrink();
                        }
                        else if (selection == 4)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 4;
                            Purchase(3);
                            if (getLost)
                                return;
                            drink = World.CreateObject(amBottle, currentDrinkPosition);
                            alcoholic = true;
                            beer = true;
                            liquorGlass = false;
                            liquorShot = false;
                            SetDrink();
                        }
                        else if (selection == 5)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 5;
                            Purchase(3);
                            if (getLost)
                                return;
                            drink = World.CreateObject(barrachoBottle, currentDrinkPosition);
                            alcoholic = true;
                            beer = true;
                            liquorGlass = false;
                            liquorShot = false;
                            SetDrink();
                        }
                        else if (selection == 6)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 6;
                            Purchase(3);
                            if (getLost)
                                return;
                            drink = World.CreateObject(duscheGoldBottle, currentDrinkPosition);
                            alcoholic = true;
                            beer = true;
                            liquorGlass = false;
                            liquorShot = false;
                            SetDrink();
                        }
                    }

                    // Rows 0 to 2 are shots sharing one glass model and worth a single 40000 ms
                    // sip; rows 3 to 6 are liquor glasses.
                    if (page == 2)
                    {
                        if (selection == 0)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 0;
                            Purchase(5);
                            if (getLost)
                                return;
                            drink = World.CreateObject(shotGlass, currentDrinkPosition);
                            alcoholic = true;
                            liquorShot = true;
                            beer = false;
                            liquorGlass = false;
                            SetDrink();
                        }

                        else if (selection == 1)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 1;
                            Purchase(5);
                            if (getLost)
                                return;
                            drink = World.CreateObject(shotGlass, currentDrinkPosition);
                            alcoholic = true;
                            liquorShot = true;
                            beer = false;
                            liquorGlass = false;
                            SetDrink();
                        }

                        else if (selection == 2)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 2;
                            Purchase(5);
                            if (getLost)
                                return;
                            drink = World.CreateObject(shotGlass, currentDrinkPosition);
                            alcoholic = true;
                            liquorShot = true;
                            beer = false;
                            liquorGlass = false;
                            SetDrink();
                        }
                        else if (selection == 3)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 3;
                            Purchase(5);
                            if (getLost)
                                return;
                            // A liquor glass gives three sips of 11000 ms each, 33000 in total.
                            drink = World.CreateObject(whiskeyGlass, currentDrinkPosition);
                            alcoholic = true;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = true;
                            SetDrink();
                        }
                        else if (selection == 4)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 4;
                            Purchase(5);
                            if (getLost)
                                return;
                            drink = World.CreateObject(shandyGlass, currentDrinkPosition);
                            alcoholic = true;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = true;
                            SetDrink();
                        }
                        else if (selection == 5)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 5;
                            Purchase(5);
                            if (getLost)
                                return;
                            drink = World.CreateObject(strawGlass, currentDrinkPosition);
                            alcoholic = true;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = true;
                            SetDrink();
                        }
                        else if (selection == 6)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 6;
                            Purchase(5);
                            if (getLost)
                                return;
                            drink = World.CreateObject(brandyGlass, currentDrinkPosition);
                            alcoholic = true;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = true;
                            SetDrink();
                        }
                    }
                    // Every cocktail counts as a liquor glass whatever its glass model; prices run
                    // from 7 to 11.
                    if (page == 3)
                    {
                        if (selection == 0)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 0;
                            Purchase(7);
                            if (getLost)
                                return;
                            drink = World.CreateObject(cocktailGlass, currentDrinkPosition);
                            alcoholic = true;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = true;
                            SetDrink();
                        }

                        else if (selection == 1)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 1;
                            Purchase(7);
                            if (getLost)
                                return;
                            drink = World.CreateObject(cocktailGlass, currentDrinkPosition);
                            alcoholic = true;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = true;
                            SetDrink();
                        }

                        else if (selection == 2)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 2;
                            Purchase(7);
                            if (getLost)
                                return;
                            drink = World.CreateObject(strawGlass, currentDrinkPosition);
                            alcoholic = true;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = true;
                            SetDrink();
                        }
                        else if (selection == 3)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 3;
                            Purchase(8);
                            if (getLost)
                                return;
                            drink = World.CreateObject(tallGlass, currentDrinkPosition);
                            alcoholic = true;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = true;
                            SetDrink();
                        }
                        else if (selection == 4)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 4;
                            Purchase(9);
                            if (getLost)
                                return;
                            drink = World.CreateObject(cocktailGlass, currentDrinkPosition);
                            alcoholic = true;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = true;
                            SetDrink();
                        }
                        else if (selection == 5)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 5;
                            Purchase(10);
                            if (getLost)
                                return;
                            drink = World.CreateObject(tallGlass, currentDrinkPosition);
                            alcoholic = true;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = true;
                            SetDrink();
                        }
                        else if (selection == 6)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 6;
                            Purchase(11);
                            if (getLost)
                                return;
                            drink = World.CreateObject(tallGlass, currentDrinkPosition);
                            alcoholic = true;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = true;
                            SetDrink();
                        }
                        else if (selection == 7)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 7;
                            Purchase(10);
                            if (getLost)
                                return;
                            drink = World.CreateObject(tallGlass, currentDrinkPosition);
                            alcoholic = true;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = true;
                            SetDrink();
                        }
                        else if (selection == 8)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 8;
                            Purchase(7);
                            if (getLost)
                                return;
                            drink = World.CreateObject(wineGlass, currentDrinkPosition);
                            alcoholic = true;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = true;
                            SetDrink();
                        }
                    }
                    // Soft drinks clear all four flags, so each of their three sips adds 10 health
                    // instead of intoxication.
                    if (page == 4)
                    {
                        if (selection == 0)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 0;
                            Purchase(1);
                            if (getLost)
                                return;
                            drink = World.CreateObject(coffeeCup, currentDrinkPosition);
                            alcoholic = false;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = false;
                            SetDrink();
                        }

                        else if (selection == 1)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 1;
                            Purchase(2);
                            if (getLost)
                                return;
                            drink = World.CreateObject(colaBottle, currentDrinkPosition);
                            alcoholic = false;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = false;
                            SetDrink();
                        }

                        else if (selection == 2)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 2;
                            Purchase(2);
                            if (getLost)
                                return;
                            drink = World.CreateObject(juiceBottle, currentDrinkPosition);
                            // Only the soda bottle is tilted, 25 degrees about its y axis, after
                            // creation.
                            drink.Rotation = new Vector3(0, -25, 0);
                            alcoholic = false;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = false;
                            SetDrink();
                        }
                        else if (selection == 3)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 3;
                            Purchase(1);
                            if (getLost)
                                return;
                            drink = World.CreateObject(orangeJuiceCan, currentDrinkPosition);
                            alcoholic = false;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = false;
                            SetDrink();
                        }
                        else if (selection == 4)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 4;
                            Purchase(1);
                            if (getLost)
                                return;
                            drink = World.CreateObject(lemonJuiceCan, currentDrinkPosition);
                            alcoholic = false;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = false;
                            SetDrink();
                        }
                        else if (selection == 5)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 5;
                            Purchase(1);
                            if (getLost)
                                return;
                            drink = World.CreateObject(coffeeCup, currentDrinkPosition);
                            alcoholic = false;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = false;
                            SetDrink();
                        }
                        else if (selection == 6)
                        {
                            selection = -1;
                            Wait(200);
                            selection = 6;
                            // Water is free, Bartender is Nice
                            if (getLost)
                                return;
                            drink = World.CreateObject(pintGlass, currentDrinkPosition);
                            alcoholic = false;
                            liquorShot = false;
                            beer = false;
                            liquorGlass = false;
                            SetDrink();
                        }
                    }
                }
                // Changing page resets selection to 0 so it never exceeds the new page's rows;
                // page wraps between 0 and MAX_PAGE.
                if (e.Key == pageLeft)
                {
                    selection = 0;
                    page--;
                    if (page < 0)
                    {
                        page = MAX_PAGE;
                    }
                }
                if (e.Key == pageRight)
                {
                    selection = 0;
                    page++;
                    if (page > MAX_PAGE)
                    {
                        page = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on each drunk-stage interval while the countdown is active: swerves a moving
        /// vehicle, ragdolls a player on foot with no drink, and lengthens the interval as the
        /// countdown progresses.
        /// </summary>
        private void drunkTimer_Tick(object sender, EventArgs e)
        {
            // Swerving needs the player in a vehicle above speed 10 with all wheels down;
            // RandomNum(1, 10) < 6 picks left for 1 to 5 and right for 6 to 10, an even split.
            if (Game.LocalPlayer.Character.isInVehicle())
                if (Game.LocalPlayer.Character.CurrentVehicle.Speed > 10f && Game.LocalPlayer.Character.CurrentVehicle.isOnAllWheels)
                {
                    if (RandomNum(1, 10) < 6)
                    { SwerveLTask(); }
                    else
                    { SwerveRTask(); }
                }
            if (intoxication > 0)
            {
                //Play Animation
                if (!Game.Exists(drink) && !Game.LocalPlayer.Character.Animation.isPlaying("amb@bottle_idle", "drink_walk"))
                {
                    // The ragdoll is skipped while a drink object exists or the sip animation
                    // plays.
                    GettinSaucy(euphoriaMS);
                }
                // Elapsed over total is computed in decimal because both values are integers, and
                // integer division would give 0 until the very end. Each branch also needs the
                // exact current interval, so stages advance one per tick: with a 40000 budget, 30
                // percent passes at 12000 elapsed, the interval becomes 8000 and euphoriaMS drops
                // from 2500 to 1250.
                if (Convert.ToDecimal(elapsedTimeTimer.ElapsedTime) / Convert.ToDecimal(intoxication) > 0.90M && drunkTimer.Interval == 12000)
                {
                    drunkTimer.Interval = 16000;
                    euphoriaMS = euphoriaMS / 2;
                }
                else if (Convert.ToDecimal(elapsedTimeTimer.ElapsedTime) / Convert.ToDecimal(intoxication) > 0.60M && drunkTimer.Interval == 8000)
                {
                    drunkTimer.Interval = 12000;
                    euphoriaMS = euphoriaMS / 2;
                }
                else if (Convert.ToDecimal(elapsedTimeTimer.ElapsedTime) / Convert.ToDecimal(intoxication) > 0.30M && drunkTimer.Interval == 4000)
                {
                    drunkTimer.Interval = 8000;
                    euphoriaMS = euphoriaMS / 2;
                }
            }
        }

        /// <summary>
        /// Once a second, with no wanted level, scans every ped for a living cop that has spotted
        /// the player in front while the player drives above speed 10. Each such cop has a 3 in 10
        /// chance (RandomNum 1 to 3) to set wanted level 2, and the scan stops at the first
        /// success. If a wanted level is already set the timer stops itself, and Alcoholic_Tick
        /// restarts it when conditions hold again.
        /// </summary>
        void copDUITimer_Tick(object sender, EventArgs e)
        {
            if (Game.LocalPlayer.WantedLevel == 0)
            {
                foreach(Ped ped in World.GetAllPeds())
                { 
                    if (ped == Game.LocalPlayer.Character) { continue; }
                    if (ped.isAliveAndWell && ped.PedType == PedType.Cop)
                    {
                        if (Function.Call<bool>("HAS_CHAR_SPOTTED_CHAR_IN_FRONT", ped, Game.LocalPlayer.Character) && Game.LocalPlayer.Character.isInVehicle() && Game.LocalPlayer.Character.CurrentVehicle.Speed > 10f && RandomNum(1, 10) < 4)
                        {
                            Game.LocalPlayer.WantedLevel = 2;
                            Text("COPS SPOTTED YOU DRIVING DRUNK");
                            break;
                        }
                    }
                }
            }
            else
            { copDUITimer.Stop(); }
        }

        /// <summary>
        /// Refreshes the drunk camera every 8 s: remaining ms over 10000 in integer arithmetic, so
        /// 25000 remaining gives 2 and anything under 10000 gives 0.
        /// </summary>
        void duiTimer2_Tick(object sender, EventArgs e)
        {
            Game.CurrentCamera.DrunkEffectIntensity = (intoxication - elapsedTimeTimer.ElapsedTime) / 10000;
        }

        /// <summary>
        /// Applies the camera once, 1 s after the chain starts, then stops itself and starts
        /// duiTimer2, so only one of the pair runs at a time.
        /// </summary>
        void duiTimer_Tick(object sender, EventArgs e)
        {
            Game.CurrentCamera.DrunkEffectIntensity = (intoxication - elapsedTimeTimer.ElapsedTime) / 10000;
            duiTimer.Stop();
            duiTimer2.Start();            
        }

        /// <summary>
        /// Clears the budget and stops, so it acts once per arming by Alcoholic_Tick.
        /// </summary>
        void soberTimer_Tick(object sender, EventArgs e)
        {
            intoxication = 0;
            soberTimer.Stop();
        }

        /// <summary>
        /// Ends the drunk episode when the countdown interval elapses. It stops drunkTimer first so
        /// no further swerves or ragdolls fire, then restores intoxication, the latch, the stage
        /// interval and the ragdoll length to their start values. Dropping the timer lets a new
        /// countdown be created; Alcoholic_Tick also calls this directly when the player dies.
        /// </summary>
        void elapsedTimeTimer_Tick(object sender, EventArgs e)
        {
            drunkTimer.Stop();
            intoxication = 0;
            started = false;
            drunkTimer.Interval = 4000;
            elapsedTimeTimer.Stop();
            elapsedTimeTimer = null;
            euphoriaMS = 2500;
        }

        /// <summary>
        /// Fires 10 s after the start conditions held. It replaces any previous countdown with a
        /// new timer whose interval is the whole budget at this moment, starts the staged drunk
        /// effects and ragdolls the player once for 2500 ms; stopping itself makes it fire once per
        /// arming.
        /// </summary>
        void startDrunkTimer_Tick(object sender, EventArgs e)
        {
            if (elapsedTimeTimer != null) { elapsedTimeTimer.Stop(); }
            elapsedTimeTimer = new Timer();
            elapsedTimeTimer.Tick += new EventHandler(elapsedTimeTimer_Tick);
            elapsedTimeTimer.Interval = intoxication;
            elapsedTimeTimer.Start();
            startDrunkTimer.Stop();
            drunkTimer.Start();
            GettinSaucy(2500);     
        }

        /// <summary>
        /// Per-frame state machine: arms or cancels the meter, sober, camera, cop and drunk-start
        /// timers from the current budget, drink and vehicle state, handles sipping, and detects
        /// when the player reaches or leaves a bar.
        /// </summary>
        private void Alcoholic_Tick(object sender, EventArgs e)
        {
            if (intoxication > 0)
            {
                // Above the threshold a pending meter wipe is cancelled; at or below it a 25 s
                // wipe is armed, so a few sips that never reach drunkenness fade out.
                if (intoxication > drinkTime)
                { if (clearMeterTimer.isRunning) { clearMeterTimer.Stop(); } }
                else
                { if (!clearMeterTimer.isRunning) { clearMeterTimer.Start(); } }
            }
            
            
            // The character is frozen exactly while the menu is open; this is reapplied every
            // tick, after Purchase or SetDrink have already handed control back.
            Game.LocalPlayer.CanControlCharacter = !drinkMenuOn;
            if (Game.LocalPlayer.Character.isDead)
            {
                intoxication = 0;
                // Death wipes the budget and, if a countdown exists, runs its end handler directly
                // to restore stage and ragdoll values.
                if (elapsedTimeTimer != null) { elapsedTimeTimer_Tick(sender, e); }
            }

            if (deleteCars)
            {
                foreach (Vehicle vehicle in World.GetAllVehicles())
                {
                    if (vehicle == Game.LocalPlayer.Character.CurrentVehicle)
                    { continue; }
                    else
                        vehicle.Delete();
                }
            }

            #region Timers Commands (DUI Commands)
            // Cop checks run only while the drunk-camera chain is active and no wanted level is
            // set.
            if ((duiTimer.isRunning || duiTimer2.isRunning) && Game.LocalPlayer.WantedLevel == 0)
            {
                if (!copDUITimer.isRunning) { copDUITimer.Start(); }
            }
            else { if (copDUITimer.isRunning) { copDUITimer.Stop(); } }
            // The camera chain starts once while the drunk effects run and the player is in a
            // vehicle; leaving either state stops both timers and clears the camera effect every
            // tick.
            if (drunkTimer.isRunning && Game.LocalPlayer.Character.isInVehicle())
            {  if (!duiTimer.isRunning && !duiTimer2.isRunning)
                { duiTimer.Start(); }
            }
            else
            { 
                if (duiTimer2.isRunning) { duiTimer2.Stop(); }
                if (duiTimer.isRunning) { duiTimer.Stop(); }
                Game.CurrentCamera.DrunkEffectIntensity = 0;
            }

            // Exact equality: with the default 10000, two beer sips (2 × 5000) with no drink left
            // arm the 60 s sober timer, while any other value stops it.
            if (intoxication == drinkTime && !Game.Exists(drink))
            {
                if (!soberTimer.isRunning)
                {
                    soberTimer.Start();
                }
            }
            else
            { 
                if(soberTimer.isRunning) { soberTimer.Stop(); }
            }

            // Drunkenness is armed only when no drink object exists, no sip plays, the menu is
            // closed, the player isn't ragdolling, the latch is clear and the budget exceeds
            // drinkTime. A full pint gives 4 × 5000 = 20000, above the default threshold.
            if (!Game.Exists(drink) && !Game.LocalPlayer.Character.Animation.isPlaying("amb@bottle_idle", "drink_walk"))
            {
                if (!drinkMenuOn)
                {
                    if (!startDrunkTimer.isRunning && !Game.LocalPlayer.Character.isRagdoll && !started && intoxication > drinkTime)
                    {
                        startDrunkTimer.Start();
                        started = true;
                    }
                }
            }

            // Opening the menu, or a budget at or below the threshold, cancels a pending start
            // before it fires.
            if (drinkMenuOn || intoxication <= drinkTime)
            {
                if (startDrunkTimer.isRunning)
                {
                    startDrunkTimer.Stop();
                }
            }


            #endregion
            // A sip is taken only while the drink exists, the player holds an object with the
            // misc-object weapon slot selected, and the drink is at least 0.2175 from the
            // right-hand bone.
            if (Game.Exists(drink) && Function.Call<bool>("IS_PED_HOLDING_AN_OBJECT", Game.LocalPlayer.Character) && Game.LocalPlayer.Character.Weapons.CurrentType == GTA.Weapon.Misc_Object && drink.Position.DistanceTo(Game.LocalPlayer.Character.GetBonePosition(Bone.RightHand)) >= 0.2175f)
            {
                // The seconds shown are the whole budget, including any time already counted down.
                Game.DisplayText("Sips left in drink: " + sips + " You will be drunk for: " + (intoxication / 1000) + " Seconds");
                // Keeps the drink assigned to the player's current interior room as they move
                // between rooms.
                drink.CurrentRoom = Game.LocalPlayer.Character.CurrentRoom;
                // A new sip starts only after the previous animation has ended and while not
                // sprinting, so each pass through this branch uses one sip.
                if (!Game.LocalPlayer.Character.Animation.isPlaying("amb@bottle_idle", "drink_walk") && !Game.isGameKeyPressed(GameKey.Sprint))
                {
                    sips--;
                    // Per-sip budget: beer 5000, shot 40000, liquor glass 11000; soft drinks heal
                    // instead.
                    if (alcoholic)
                    {
                        if (beer)
                        { intoxication += 5000; }
                        else if (liquorShot)
                        { intoxication += 40000; }
                        else if (liquorGlass)
                        { intoxication += 11000; }
                        else
                        { intoxication += 9000; }
                    }
                    else
                    {
                        Game.LocalPlayer.Character.Health += 10;
                    }
                    base.Player.Character.Task.PlayAnimation("amb@bottle_idle", "drink_walk", 6.4f, (AnimationFlags.UpperBodyOnly | AnimationFlags.Loop | AnimationFlags.SecondaryTask));
                    // After the last sip the drink stays for 1 s, then is deleted and the
                    // animation cleared, which lets the drunk-start check pass on later ticks.
                    if (Game.Exists(drink) && sips == 0)
                    {
                        Wait(1000);
                        drink.Delete();
                        Game.LocalPlayer.Character.Task.ClearAll();
                    }
                }
            }
            else
            {
                if (intoxication > 0)
                {
                    // Without a drink in hand the bar shows seconds remaining once a countdown
                    // runs, otherwise the full budget.
                    if (elapsedTimeTimer != null) { Game.DisplayText("Drunk Meter: " + ((intoxication - elapsedTimeTimer.ElapsedTime) / 1000) + " Seconds"); }
                    else { Game.DisplayText("Drunk Meter: " + (intoxication / 1000) + " Seconds"); }
                }
            }
            // A drink left more than 10 units away is deleted, which also meets the no-drink
            // conditions for sobering and drunkenness.
            if (Game.Exists(drink) && Game.LocalPlayer.Character.Position.DistanceTo(drink.Position) > 10)
                drink.Delete();
            // Ends the sip animation as soon as no object is held.
            if (!Function.Call<bool>("IS_PED_HOLDING_AN_OBJECT", Game.LocalPlayer.Character) && Game.LocalPlayer.Character.Animation.isPlaying("amb@bottle_idle", "drink_walk"))
            { Game.LocalPlayer.Character.Task.ClearAll(); }
            // Sprinting interrupts a sip after a 1 s pause of this script.
            if (Game.isGameKeyPressed(GameKey.Sprint) && Game.LocalPlayer.Character.Animation.isPlaying("amb@bottle_idle", "drink_walk"))
            {
                Wait(1000);
                Game.LocalPlayer.Character.Task.ClearAll();
            }
            // Puts player near a bar.
            if (!nearBar)
            {
                // Scans bars in index order and stops at the first within 1.5 units whose heading
                // window holds the player's heading; that bar's heading, position and drink spot
                // become current.
                for (int i = 0; i < barArray.Length; i++)
                {
                    if (Game.LocalPlayer.Character.Position.DistanceTo(barArray[i]) <= 1.5f)
                    {
                        // Headings are compared as plain numbers within ±60 degrees; for bar 0 at
                        // 181.22 the window is 121.22 to 241.22.
                        if (Game.LocalPlayer.Character.Heading <= headingArray[i] + 60f && Game.LocalPlayer.Character.Heading >= headingArray[i] - 60f)
                        {
                            currentHeading = headingArray[i];
                            currentBar = barArray[i];
                            currentDrinkPosition = drinkPositionArray[i];
                            nearBar = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Three prompt states: an invitation while the menu is closed, the bartender line
                // while it is open, and after a failed payment a 5 s refusal that blocks this
                // script for those 5 s before clearing getLost.
                if (!drinkMenuOn && !getLost)
                { Game.DisplayText("Press " + menu + " To Buy Drinks", 1000); }
                else if (!getLost)
                { Text("What'll it be stranger?", 1); }
                else
                { Text("GET LOST BUM!! D:<", 5000); Wait(5000); getLost = false; }

                // Used to check if player is in front of the bar and within a meter of its position
                if (Game.LocalPlayer.Character.Heading > currentHeading + 60f || Game.LocalPlayer.Character.Heading < currentHeading - 60f || Game.LocalPlayer.Character.Position.DistanceTo(currentBar) > 1f)
                {
                    // Turning past ±60 degrees or moving more than 1 unit from the counter, a
                    // tighter limit than the 1.5 used to detect it, releases the bar and closes
                    // the menu.
                    currentBar = Vector3.Zero;
                    nearBar = false;
                    drinkMenuOn = false;
                }
            }
        }

        /// <summary>
        /// Gives the player a drive task toward a point 4 units left and 7 ahead in the character's
        /// own frame, at 10 above the vehicle's current speed.
        /// </summary>
        void SwerveLTask()
        {
            Game.LocalPlayer.Character.Task.DriveTo(Game.LocalPlayer.Character.GetOffsetPosition(new Vector3(-4, 7, 0)), Game.LocalPlayer.Character.CurrentVehicle.Speed + 10, false);
        }

        /// <summary>
        /// Mirror of SwerveLTask, targeting 4 units right and 7 ahead.
        /// </summary>
        void SwerveRTask()
        {
            Game.LocalPlayer.Character.Task.DriveTo(Game.LocalPlayer.Character.GetOffsetPosition(new Vector3(4, 7, 0)), Game.LocalPlayer.Character.CurrentVehicle.Speed + 10, false);
        }

        /// <summary>
        /// Adds 5 to vehicle speed, pushes it left and slightly forward in its own frame, then
        /// backward by 2.5.
        /// </summary>
        void SwerveL()
        {
            Game.LocalPlayer.Character.CurrentVehicle.Speed += 5;
            Game.LocalPlayer.Character.CurrentVehicle.ApplyForceRelative(new Vector3(-2, 1, 0));
            Game.LocalPlayer.Character.CurrentVehicle.ApplyForceRelative(new Vector3(0, -2.5f, 0));
        }

        /// <summary>
        /// Mirror of SwerveL to the right, with a small upward part in the second push.
        /// </summary>
        void SwerveR()
        {
            Game.LocalPlayer.Character.CurrentVehicle.Speed += 5;
            Game.LocalPlayer.Character.CurrentVehicle.ApplyForceRelative(new Vector3(2, 1, 0));
            Game.LocalPlayer.Character.CurrentVehicle.ApplyForceRelative(new Vector3(0, -2.5f, 0.5f));
        }

        /// <summary>
        /// Finishes an order once the object exists: puts it in the player's room, marks it
        /// stealable and dynamic, closes the menu, returns control and sets the sip count.
        /// </summary>
        void SetDrink()
        {
            if (Game.Exists(drink))
            {
                drink.CurrentRoom = Game.LocalPlayer.Character.CurrentRoom;
                Function.Call("SET_OBJECT_AS_STEALABLE", drink, 1);
                Function.Call("SET_OBJECT_DYNAMIC", drink, 1);
                drinkMenuOn = false;
                Game.LocalPlayer.CanControlCharacter = true;
                if (alcoholic)
                {
                    // The alcoholic flags are tested in the same order as in the sip code, so
                    // exactly one count is chosen.
                    if (beer) { sips = 4; }
                    else if (liquorShot) { sips = 1; }
                    else if (liquorGlass) { sips = 3; }
                }
                else { sips = 3; }
            }
        }

        /// <summary>
        /// Starts the Euphoria being-shot behaviour for saucyTime ms, knocking the player into a
        /// ragdoll, and lets the player control that ragdoll.
        /// </summary>
        private void GettinSaucy(int saucyTime)
        { Game.LocalPlayer.Character.Euphoria.BeingShot.Start(saucyTime); Game.LocalPlayer.CanControlRagdoll = true; }

        /// <summary>
        /// Same as the overload above, with no duration passed to Start.
        /// </summary>
        private void GettinSaucy()
        { Game.LocalPlayer.Character.Euphoria.BeingShot.Start(); Game.LocalPlayer.CanControlRagdoll = true; }

        /// <summary>
        /// Charges price only when the balance covers it; otherwise money is left untouched, the
        /// menu closes, control returns and getLost is set for the caller to check straight after.
        /// </summary>
        private void Purchase(int price)
        {
            if (Game.LocalPlayer.Money >= price)
            { Game.LocalPlayer.Money = Game.LocalPlayer.Money - price; }
            else
            {
                Game.LocalPlayer.CanControlCharacter = true;
                drinkMenuOn = false;
                getLost = true;
            }
        }

        /// <summary>
        /// Prints literal text immediately through the native print call with the generic STRING
        /// label, shown for duration ms.
        /// </summary>
        private void Text(string text, int duration)
        {
            Function.Call("PRINT_STRING_WITH_LITERAL_STRING_NOW", "STRING", text, duration, 1);
        }

        /// <summary>
        /// The title uses 33 px text; the options use 26 px, white when unselected and gold when
        /// selected.
        /// </summary>
        private void LoadMenuFont()
        {
            menuFont = new GTA.Font(33, FontScaling.Pixel);
            menuFont.Color = Color.WhiteSmoke;
            optionFont = new GTA.Font(26, FontScaling.Pixel);
            optionFont.Color = Color.WhiteSmoke;
            selectionFont = new GTA.Font(26, FontScaling.Pixel);
            selectionFont.Color = Color.Gold;
        }

        /// <summary>
        /// Same print call with a fixed 2000 ms duration.
        /// </summary>
        private void Text(string text)
        {
            Function.Call("PRINT_STRING_WITH_LITERAL_STRING_NOW", "STRING", text, 2000, 1);
        }

        /// <summary>
        /// Shows a notice and calls SET_DRUNK_CAM with remaining ms over 10000, in integer
        /// arithmetic, for both values; it reads elapsedTimeTimer, so it needs an active countdown.
        /// </summary>
        private void DrunkCam()
        {
            Text("Drunk Cam Initiated");
            Function.Call("SET_DRUNK_CAM", Game.CurrentCamera, (intoxication - elapsedTimeTimer.ElapsedTime) / 10000, (intoxication - elapsedTimeTimer.ElapsedTime) / 10000);        
        }
    }
}
