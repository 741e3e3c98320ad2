using System; 
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;


namespace Aldanex.Components
{
    /// <summary>
    /// Audio service for music and sound effects; only one instance may exist, since the
    /// constructor registers it both as a game service and in the static manager slot.
    /// </summary>
    public class MintAudioComponent : GameComponent, Aldanex.Audio.IMintAudio
    {

        /// <summary>
        /// Come from user preference
        /// </summary>
        protected float  oFinalMusicVol;
        /// <summary>
        /// Fixed scale applied on top of the user music volume, so the user's 100 percent becomes
        /// 0.35 on the player.
        /// </summary>
        protected float  musCoeff;
        protected float  musicVol;

        /// <summary>
        /// Fading of tracks to avoid popping sound
        /// </summary>
        private float  currentMusicFadeVol;

        /// <summary>
        /// List of musics to play
        /// Level dependent or theme dependent
        /// </summary>
        protected Dictionary<string, Song> songs;

        /// <summary>
        /// Track name of current music in song list
        /// </summary>
        private string currentSong;

        /// <summary>
        /// When we fade into a new song, we set it here
        /// then after the fade out of current song, we switch the name
        /// and fade in a new song
        /// </summary>
        private string nextSong;

        /// <summary>
        /// Millisecond time to fadeout current song
        /// </summary>
        private int fadeTime;

        /// <summary>
        /// Elapsed time of fadeout for current song
        /// </summary>
        private int currentFadeTime;

        /// <summary>
        /// Are we fading out the current song and replacing, 
        /// or fading out the current
        /// </summary>
        enum FadeStyle
        {
            none = 0,
            into = 1,
            outof = 2,
            changing = 3
        }
        /// <summary>
        /// Fade style, what did we do with current song?
        /// </summary>
        private FadeStyle currentFade;

        /// <summary>
        /// Are we currently playing music?
        /// </summary>
        protected bool musicPlay;

        /// <summary>
        /// XACT engine and banks are created in Initialize, so playSound and soundVolume must not
        /// be called before it runs.
        /// </summary>
        AudioEngine myAudioEngine;
        WaveBank musicBank;
        SoundBank effectsBank;

        /// <summary>
        /// Volume categories for sounds
        /// </summary>
        AudioCategory effects, music;

        /// <summary>
        /// Dictionary of sounds and how often they can be played at maximum.
        /// Value is the time when the sound can be played next.
        /// </summary>
        protected Dictionary<string, long> cueDelays;

        /// <summary>
        /// Current time value for checking message cues
        /// </summary>
        protected long cueTime;

        protected float soundVol;

        /// <summary>
        /// Counts every cue that was actually started; nothing in this class reads it.
        /// </summary>
        private int cCount;

        public MintAudioComponent(Game game) : base(game)
        {
            // Add this to the game services so it can be accessed by anyone.
            game.Services.AddService(typeof(Aldanex.Audio.IMintAudio), this);

            // The service is added before this check, so a second construction registers the
            // service and then throws.
            if (Aldanex.Audio.Instance.Manager != null)
            {
                throw new InvalidOperationException("Cannot create audiomanager twice!");

            }
            else Aldanex.Audio.Instance.Manager = this;

            cueDelays = new Dictionary<string, long>();
            songs = new Dictionary<string, Song>();
            
        }


        /// <summary>
        /// Called by xna for start, ( again?! )
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The bank and category names must match the XACT project built into the content, or
            // these constructors and lookups fail at startup.
            myAudioEngine = new AudioEngine(@"Content\Aud\Music.xgs" );
            musicBank = new WaveBank(myAudioEngine, @"Content\Aud\Music.xwb");
            effectsBank = new SoundBank(myAudioEngine, @"Content\Aud\Effects.xsb");

            effects = myAudioEngine.GetCategory("Effects");
            music   = myAudioEngine.GetCategory("Music" );


            fadeTime = 0;
            currentFadeTime = 0;
            currentMusicFadeVol = 1.0f;
            musCoeff = .35f;
            musicVol  = 0.7f;
            soundVol  = 0.7f;
            // Negative start value differs from any clamped volume, so the first Update always
            // pushes a volume to MediaPlayer.
            oFinalMusicVol = -1.0f;

            // Songs loop until faded or stopped; the fade logic never restarts a track itself.
            MediaPlayer.IsRepeating = true;
               
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Fade progress is advanced after the volume is computed, so the first frame of a fade
            // uses progress 0 and a fade ends one frame after its time elapses.
            switch (currentFade)
            {
                case FadeStyle.none :
                    currentMusicFadeVol = 1.0f;
                    break;
                
                case FadeStyle.into :
                    // A zero or negative fade time means no fade: full volume at once.
                    if (fadeTime <= 0) currentMusicFadeVol = 1.0f;
                    else
                    {
                        // Example: fadeTime 1000, elapsed 250 gives volume 0.25 on this frame.
                        currentMusicFadeVol = MathHelper.Clamp(((float)currentFadeTime / (float)fadeTime),0.0f,1.0f);
                        currentFadeTime += gameTime.ElapsedGameTime.Milliseconds;
                    }
                    // Exact comparison works because Clamp returns exactly 1.0 once elapsed
                    // reaches fadeTime.
                    if (currentMusicFadeVol == 1.0f)
                    {
                        currentFade = FadeStyle.none;
                    }
                    break;

                case FadeStyle.outof:
                    if (fadeTime <= 0) currentMusicFadeVol = 0.0f;
                    else
                    {
                        currentMusicFadeVol = 1.0f - MathHelper.Clamp(((float)currentFadeTime / (float)fadeTime), 0.0f, 1.0f);
                        currentFadeTime += gameTime.ElapsedGameTime.Milliseconds;
                    }
                    // Music is stopped only after reaching silence, so the fade-out is audible.
                    if (currentMusicFadeVol == 0.0f)
                    {
                        MediaPlayer.Stop();
                        currentFade = FadeStyle.none;
                    }
                    break;

                // First half of a cross-over: fade the old song to silence, then start the queued
                // song and fade it in over the same half time.
                case FadeStyle.changing:
                     if (fadeTime <= 0) currentMusicFadeVol = 0.0f;
                     else
                     {
                         currentMusicFadeVol = 1.0f - MathHelper.Clamp(((float)currentFadeTime / (float)fadeTime), 0.0f, 1.0f);
                         currentFadeTime += gameTime.ElapsedGameTime.Milliseconds;
                     }
                     if (currentMusicFadeVol == 0.0f)
                     {
                         // Reset before switching to into, otherwise the new song would start at
                         // full volume.
                         currentFadeTime = 0;
                         currentSong = nextSong;
                         MediaPlayer.Play(getSong(currentSong));
                         currentFade = FadeStyle.into;

                     }
                    break;
            }
           

            // Millisecond clock used only for the sound-effect rate limits in cueDelays.
            cueTime += gameTime.ElapsedGameTime.Milliseconds;
        
            // Example: musicVol 0.7, fade 0.5, coefficient 0.35 gives 0.1225. Muted music plays at 0.
            float mVol = musicMute ? 0.0f : MathHelper.Clamp(musicVol * currentMusicFadeVol * musCoeff,0.0f,1.0f) ;
   
            // MediaPlayer.Volume is only written when the value changes, not every frame.
            if ( oFinalMusicVol != mVol ) MediaPlayer.Volume = mVol;

            oFinalMusicVol = mVol;
            // XACT requires the engine to be updated each frame for cues and category volumes to
            // take effect.
            myAudioEngine.Update();   // update the sounds after user changes
        }

         /// <summary>
        /// Music volume in percent, 0 to 100.
        /// </summary>
        public int musicVolume
        {
            get { return (int)(musicVol * 100.0f); }
            // Values outside 0 to 100 are clamped; the getter truncates, so a stored 0.355 reads
            // back as 35.
            set { musicVol = MathHelper.Clamp((float)value / 100.0f, 0.0f, 1.0f); }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name not registered via setSong.
        /// </summary>
        private Song getSong(string songName)
        {
            Song rSong;
            lock (songs)
            {
                rSong = songs[songName];
            }
            return rSong;
        }
        private void setSong(string name, Song nSong)
        {
            lock (songs)
            {
                songs[name] = nSong;
            }
        }

        /// <summary>
        /// Must run before any playMusic call; the song keys are the names callers pass, not the
        /// asset names.
        /// </summary>
        public void loadSongs()
        {
            setSong("sea", Game.Content.Load<Song>("Aud/Music/dreamscape"));
            setSong("dawn", Game.Content.Load<Song>("Aud/Music/french"));
        }

         /// <summary>
        /// Gets or sets whether music should be muted or not.
        /// </summary>
        public bool musicMute
        { get; set; }

        public void pauseMusic()
        {
           
        }
        
        /// <summary>
        /// Allows all music which is currently playing to be stopped.
        /// </summary>
        public void stopMusic()
        {
            MediaPlayer.Stop();
        }

        /// <summary>
        /// Stops the current music
        /// </summary>
        /// <param name="fadeoutMillis">msec to fade out</param>
        public void stopMusic(int fadeoutMillis)
        {
            // A fade time of zero or less stops the music on the next Update.
            fadeTime = fadeoutMillis;
            currentFadeTime = 0;
            currentFade = FadeStyle.outof;
            
        }

        public void playMusic(string name)
        {
             // Plays at once without touching currentSong or the fade state, so a later playMusic
             // with the old name may be ignored.
             MediaPlayer.Play(getSong(name));
        }
        public void playMusic(string name, int fadeinMillis)
        {
            // Requesting the track already playing does nothing, unless it is fading out.
            if (currentSong == name && MediaPlayer.State == MediaState.Playing && currentFade != FadeStyle.outof) return;

            if (MediaPlayer.State == MediaState.Playing)
            {
                 // The given time is split evenly: half to fade out the old track, half to fade in
                 // the new one. Example: 2000 gives 1000 each. The fade-out starts from the volume
                 // a fade under way has reached.
                 fadeTime = fadeinMillis/2;
                currentFadeTime = (int)((1.0f - currentMusicFadeVol) * fadeTime);
                nextSong = name;
                currentFade = FadeStyle.changing;
            }
            else
            {
                fadeTime = fadeinMillis;
                currentFadeTime = 0;
                currentSong = name;
                
                MediaPlayer.Play(getSong(name));
                currentFade = FadeStyle.into;
            }
        }



        /// <summary>
        /// Changes the currently playing music to the new song without fading.
        /// </summary>
        /// <param name="name">The name of the new music.</param>
        public void changeMusic(string name)
        {
            // With zero time the switch happens on the next Update without any audible fade.
            playMusic(name,0);
        }
        /// <summary>
        /// Changes the music to a new song with a slow cross-over.
        /// </summary>
        /// <param name="name">The name of the new music to crossover to.</param>
        /// <param name="xoverMillis">The amount of milliseconds to spend crossing over to the new track.</param>
        public void changeMusic(string name, int xoverMillis)
        {
            playMusic(name, xoverMillis);
        }

        /// <summary>
        /// Restart the music from the start of the track
        /// </summary>
        public void restartMusic()
        {
            MediaPlayer.Stop();
            // Throws if no song was ever chosen through playMusic with a fade time, because
            // currentSong is still null.
            MediaPlayer.Play(songs[currentSong]);
        }
       

        /// <summary>
        /// Sound effects volume in percent, 0 to 100.
        /// </summary>
        public int soundVolume
        {
            get { return (int)(soundVol * 100.0f); }

            set 
            { 
                soundVol = MathHelper.Clamp((float)value / 100.0f, 0.0f, 1.0f);
                // Unlike music, effect volume goes straight to the XACT category and needs the
                // engine update to apply.
                effects.SetVolume(soundVol);
            }
        }

        /// <summary>
        /// Gets or sets whether sound effects should be muted or not.
        /// </summary>
        public bool soundMute
        { get; set; }

        /// <summary>
        /// Plays a sound effect.
        /// </summary>
        /// <param name="sound">Name of the sound to be played.</param>
        public void playSound(string sound)
        {
            playSound(sound, 0);
        }
        /// <summary>
        /// Plays a sound effect, but only once per delayMills milliseconds.
        /// </summary>
        /// <param name="sound">Name of the sound to be played.</param>
        /// <param name="delayMills">Least milliseconds interval between repeats of this sound.</param>
        public void playSound(string sound, int delayMills)
        {
            if (soundMute)
                return;
            // Unseen sounds start with a next-allowed time of 0, so they play on first request
            // once cueTime is above 0.
            if (!cueDelays.ContainsKey(sound))
            {
                cueDelays[sound] = 0;
            }
            // Strictly less, so a sound may repeat only after its delay has fully passed, counted
            // in Update game time.
            if (cueDelays[sound] < cueTime)
            {
                Cue con = effectsBank.GetCue(sound);
                con.Play();
                cCount++;
                // Example: cueTime 5000, delay 300 blocks this sound until cueTime exceeds 5300.
                cueDelays[sound] = cueTime + delayMills;
            }
        }

        public void clearSounds()
        {
        }
    }
}
