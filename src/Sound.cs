using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace LinkPop
{
    // Plays cues in numbered slots, one cue per slot; a new cue in a slot replaces the old one.
    // The sounds are the content's WAV files, loaded once per name. Music (the cues named
    // LinkPop...) stays silent while general.audioEnabled is off.
    public class Sound
    {
        // one playing of a sound
        public class Cue
        {
            string name;
            SoundEffectInstance instance;

            internal Cue(string name, SoundEffect effect)
            {
                this.name = name;
                if (effect != null)
                    instance = effect.CreateInstance();
            }

            public string Name
            {
                get { return name; }
            }

            // false once the sound has ended or been stopped; a muted cue still plays
            public bool IsPlaying
            {
                get { return instance != null && instance.State == SoundState.Playing; }
            }

            internal bool IsMusic
            {
                get { return name.StartsWith("LinkPop"); }
            }

            internal float Volume
            {
                set
                {
                    if (instance != null)
                        instance.Volume = value;
                }
            }

            internal void Play()
            {
                if (instance != null)
                    instance.Play();
            }

            internal void Stop()
            {
                if (instance != null)
                    instance.Stop();
            }

            internal void Dispose()
            {
                if (instance != null)
                    instance.Dispose();
                instance = null;
            }
        }

        // sounds already loaded, by cue name (null where audio can't play)
        Dictionary<string, SoundEffect> effects = new Dictionary<string, SoundEffect>();

        Cue[] cues;
        bool[] muted;

        public Sound(int slots)
        {
            cues = new Cue[slots];
            muted = new bool[slots];
        }

        SoundEffect load(string name)
        {
            SoundEffect effect;
            if (!effects.TryGetValue(name, out effect))
            {
                try
                {
                    using (Stream stream = TitleContainer.OpenStream(Path.Combine("Content", name + ".wav")))
                    {
                        effect = SoundEffect.FromStream(stream);
                    }
                }
                catch (NoAudioHardwareException)
                {
                    effect = null;
                }
                effects[name] = effect;
            }
            return effect;
        }

        // sets the slot's cue loud or silent
        void applyVolume(int slot)
        {
            Cue cue = cues[slot];
            if (cue != null)
                cue.Volume = (muted[slot] || (cue.IsMusic && !general.audioEnabled)) ? 0f : 1f;
        }

        // Plays name in the slot, stopping what was there. The slot's mute holds for the new cue.
        public void newCue(int slot, string name)
        {
            Cue old = cues[slot];
            if (old != null)
            {
                old.Stop();
                old.Dispose();
            }

            cues[slot] = new Cue(name, load(name));
            applyVolume(slot);
            cues[slot].Play();
        }

        // unmutes the slot and plays its cue again if it isn't playing
        public void playCue(int slot)
        {
            if (cues[slot] != null)
            {
                muted[slot] = false;
                applyVolume(slot);
                if (!cues[slot].IsPlaying)
                    cues[slot].Play();
            }
        }

        // null when nothing has played in the slot
        public Cue getCue(int slot)
        {
            return cues[slot];
        }

        public void stopCue(int slot)
        {
            if (cues[slot] != null)
                cues[slot].Stop();
        }

        public void stopAllCues()
        {
            for (int i = 0; i < cues.Length; i++)
                stopCue(i);
        }

        // silences the slot's cue, which keeps playing
        public void muteCue(int slot)
        {
            muted[slot] = true;
            applyVolume(slot);
        }

        public void unMuteCue(int slot)
        {
            muted[slot] = false;
            applyVolume(slot);
        }

        // keeps the music in step with general.audioEnabled
        public void Update(float elapsed)
        {
            for (int i = 0; i < cues.Length; i++)
                applyVolume(i);
        }

        // stops and lets go of every cue
        public void Unload(object sender, EventArgs e)
        {
            for (int i = 0; i < cues.Length; i++)
            {
                if (cues[i] != null)
                {
                    cues[i].Stop();
                    cues[i].Dispose();
                    cues[i] = null;
                }
            }
        }
    }
}
