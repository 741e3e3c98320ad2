using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Aldanex.Gamestate;
using Aldanex.Components;
using Aldanex.Input;
using EasyStorage;
using Aldanex.Interface.Transitions;

namespace M3Game
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : MintGame
    {
        SpriteBatch spriteBatch;

        /// <summary>
        /// nothing means no device has been chosen yet. selectedNothing is also set when the saving
        /// gamer signs out.
        /// </summary>
        public enum storageDeviceState { nothing, selectedStorage, selectedNothing };

        //Screens
        private TitleScreen titleScreen;
        private MapScreen mapScreen;
        private Match3 m3Game;
        private StartScreen startScreen;
        private SplashScreen splashScreen;

        private MintParticleComponent particles;

        //userInformation
        public playerData playerInfo;
        //levels
        public levelsInfo gameLevels;
        //save info
        public saveInfoCombiner infoCombiner;
        //save device
        public PlayerSaveDevice playerSave;
        public storageDeviceState storageState = storageDeviceState.nothing;

        /// <summary>
        /// A static handle so screens and dialogs can reach the game. It is set in the constructor,
        /// so only one Game1 should exist.
        /// </summary>
        public static Game1 instance;

        public Game1()
        {
            instance = this;
            playerInfo = new playerData();
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            Content.RootDirectory = "Content";

            // Components are added before base.Initialize so it can initialize them. The particle
            // constructor also registers itself as the single manager and a service.
            audioComponent = new Aldanex.Components.MintAudioComponent(this);
            Components.Add(audioComponent);

            particles = new MintParticleComponent(this);
            Components.Add(particles);

            //levels
            gameLevels = new levelsInfo();

            //saveinfo
            infoCombiner = new saveInfoCombiner();

            m3Game = new Match3(this);
            mapScreen = new MapScreen(this);
            titleScreen = new TitleScreen(this);
            startScreen = new StartScreen(this);
            splashScreen = new SplashScreen(this);
            // Screens are found later by these keys, so the names must match what changeScreen
            // callers use.
            addScreen(m3Game, "m3game");
            addScreen(mapScreen, "mapscreen");
            addScreen(titleScreen, "titlescreen");
            addScreen(startScreen, "startscreen");
            addScreen(splashScreen, "splashscreen");

            registerDialog("mainMenu", new MainDialog());
            registerDialog("options", new OptionsDialog());
            registerDialog("help", new HelpDialog());
            registerDialog("pause", new PauseDialog());
            registerDialog("levelComplete", new LevelCompleteDialog());
            registerDialog("nag", new NagDialog());
            registerDialog("gamecomplete", new GameCompleteDialog());
            registerDialog("gametype", new GameTypeDialog());

            // Subscribes to sign-out events so saving can stop when the player signs out.
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);     

            base.Initialize();

        }

        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            // if our gamer logs out, we need to assume the save device is disconnected
            if (LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One) != e.Gamer.PlayerIndex)
            {
                return;
            }

            // If SDD is already null, don't need to do anything
            if (Components.Contains(playerSave))
            {
                Components.Remove(playerSave);
                // The container is disposed before the reference is cleared, so no later save
                // writes through a stale device.
                playerSave.DisposeContainer();
                playerSave = null;
                storageState = storageDeviceState.selectedNothing;
                pushDialog(new OkDialog("Progress will no longer be saved!"));
            }
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();

            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);            

            // Only the splash screen is loaded here, so the first screen can appear before
            // everything else loads.
            splashScreen.loadContent();
            splashScreen.init();
        }

        public override void loadDialogs()
        {
            // The shared dialog assets must be loaded before any OkDialog or YesNoDialog is
            // pushed, including the sign-out notice.
            OkDialog.LoadStaticContent(Content);
            YesNoDialog.LoadStaticContent(Content);

            gameLevels.loadContent(Content);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        protected override void BeginRun()
        {
            base.BeginRun();

            // The splash screen is always the first screen shown.
            changeScreen(splashScreen, null);
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            base.Draw(gameTime);
        }
    }
}
