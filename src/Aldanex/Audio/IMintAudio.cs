/*
 * Declares the contract for music and sound playback, each with its own volume, and a static
 * holder whose Manager field the options dialog and the match-three screen read to reach the
 * implementation.
 */
using System;

namespace Aldanex.Audio
{
    public interface IMintAudio
    {

        int musicVolume { get; set; }

        void pauseMusic();
        void stopMusic();
        void stopMusic(int fadeoutMillis);

        void playMusic(String name);
        void playMusic(String name, int fadeinMillis);
        void changeMusic(String name);
        void changeMusic(String name, int xoverMillis);
        void restartMusic();

        int soundVolume { get; set; }
        void playSound(String sound);
        void playSound(String sound, int spacing);
        void clearSounds();
    }

    public static class Instance
    {
        public static IMintAudio Manager;
    }

}
