/*
 * Plays music, one-shot effects and queued voice lines, with Update driving every timed behaviour
 * once per frame. PlayBackground, PlayNextBackground and ChangeVolume only record a target track
 * or volume. CheckBackgroundFade, called from Update, then fades the old track out, starts the new
 * one and fades it in, or ramps the volume toward the target. RequestVoice adds clips to a
 * three-slot FIFO that CheckVoiceQueue plays one at a time, about a second apart. LoadContent must
 * run before any sound plays, since it fills the clip arrays.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
namespace Cars
{
    public class SoundManager
    {
        public const int NUM_BAC = 4;
        public const int NUM_SFX = 2;
        public const int SFX_HITEXP = 0;
        public const int SFX_SHIPEXP = 1;
        public const int NUM_VOICES = 15;
        public const int VOICE_BUY = 13;
        public const int VOICE_MORELEVELS = 14;
        public const int VOICE_QUEUE_LENGTH = 3;
        SoundEffect[] background = new SoundEffect[NUM_BAC];
        SoundEffect[] sfxs = new SoundEffect[NUM_SFX];
        SoundEffect[] voices = new SoundEffect[NUM_VOICES];
        float[] voiceDelays = new float[NUM_VOICES];
        /// <summary>
        /// Per-voice cooldowns that Update counts down until they turn negative, and RequestVoice
        /// accepts only a voice whose timer is negative. Because the array starts at zero, no voice
        /// can be queued until Update has run once with elapsed time.
        /// </summary>
        float[] voiceTimers = new float[NUM_VOICES];
        int[] voiceQueue = new int[VOICE_QUEUE_LENGTH];
        public SoundEffect[] Sfxs
        {
            get { return sfxs; }
            set { sfxs = value; }
        }
        SoundEffectInstance playingBackground;
        ContentManager soundContent;
        int playingBackIdx;
        /// <summary>
        /// Track indices are 1-based: index n plays background[n-1], and the starting value 0 means
        /// no track has been started.
        /// </summary>
        int requestedBackIdx;
        float currFadetime;
        /// <summary>
        /// A value at or below zero means no fade-in is running; while requestedBackIdx differs
        /// from playingBackIdx it holds the fade-out length instead.
        /// </summary>
        float totalFadeTime;
        float requestedVolume;
        float playingVolume;
        /// <summary>
        /// Target of the gradual volume ramp in CheckBackgroundFade, or -1 when no change is
        /// pending.
        /// </summary>
        float changeVolume;
        /// <summary>
        /// Seconds left before the music lowered by ReduceVolFor is restored; -1 when inactive.
        /// </summary>
        float lowVolumeTime;
        SoundEffectInstance playingVoice;
        int voiceQueueLength;
        float voiceCountdown;
        public SoundEffectInstance PlayingBackground
        {
            get { return playingBackground; }
        }
        public float LowVolumeTime
        {
            get { return lowVolumeTime; }
        }
        public SoundManager()
        {
            voiceQueueLength = 0;
            voiceCountdown = 0.0f;
            playingBackIdx = 0;
            requestedBackIdx = 0;
            currFadetime = -1.0f;
            totalFadeTime = -1.0f;
            playingVolume = 0.6f;
            requestedVolume = 0.6f;
            changeVolume = -1.0f;
            lowVolumeTime = -1.0f;
            
        }
        public void LoadContent()
        {
            soundContent = new ContentManager(G.TheGame.Services);
            soundContent.RootDirectory = "Content";
            background[0] = soundContent.Load<SoundEffect>("Music/Rock");
            background[1] = soundContent.Load<SoundEffect>("Music/String");
            background[2] = soundContent.Load<SoundEffect>("Music/Rock");
            background[3] = soundContent.Load<SoundEffect>("Music/TripHop");
            voices[0] = soundContent.Load<SoundEffect>("Voice/welcome");
            voices[1] = soundContent.Load<SoundEffect>("Voice/shootall");
            voices[2] = soundContent.Load<SoundEffect>("Voice/leftstick");
            voices[3] = soundContent.Load<SoundEffect>("Voice/rightstick");
            voices[4] = soundContent.Load<SoundEffect>("Voice/jump");
            voices[5] = soundContent.Load<SoundEffect>("Voice/physics");
            voices[6] = soundContent.Load<SoundEffect>("Voice/city");
            voices[7] = soundContent.Load<SoundEffect>("Voice/dessert");
            voices[8] = soundContent.Load<SoundEffect>("Voice/ghost");
            voices[9] = soundContent.Load<SoundEffect>("Voice/launchpad");
            voices[10] = soundContent.Load<SoundEffect>("Voice/space");
            voices[11] = soundContent.Load<SoundEffect>("Voice/mothership");
            voices[12] = soundContent.Load<SoundEffect>("Voice/challenge");
            voices[VOICE_BUY] = soundContent.Load<SoundEffect>("Voice/buy");
            voices[VOICE_MORELEVELS] = soundContent.Load<SoundEffect>("Voice/morelevels");
            sfxs[SFX_HITEXP] = soundContent.Load<SoundEffect>("Voice/HitExp");
            sfxs[SFX_SHIPEXP] = soundContent.Load<SoundEffect>("Voice/ShipExp");
            
        }
        public void ChangeVolume(float vol)
        {
            float SOUND_RATIO = 1.0f;
            vol = vol * SOUND_RATIO;
            // A target equal to the current volume is ignored, so a ramp already pending is left
            // unchanged.
            if (playingVolume != vol)
                changeVolume = vol;
        }
        public void PlayNextBackground(float vol)
        {
            // Tracks advance by one and wrap from 4 back to 2, so after 1 the cycle is 2, 3, 4, 2;
            // from the starting index 0 the next track is 1.
            int nextback = playingBackIdx + 1;
            if (nextback > NUM_BAC)
                nextback = 2;
            PlayBackground(nextback, 2.0f, vol, true);
        }
        public void PlaySFX(int effect, float vol)
        {
            float SOUND_RATIO = 1.0f;
            vol = vol * SOUND_RATIO;
            Sfxs[effect].Play(vol,0.0f,0.0f);
        }
        public void PlayBackground(int idx, float fadetime, float vol, bool loop)
        {
            float SOUND_RATIO = 1.0f;
            vol = vol * SOUND_RATIO;
            // With a track already playing nothing switches here. The same index only retargets
            // the volume and clears totalFadeTime, while a different index records the request and
            // fade-out length for CheckBackgroundFade.
            if (playingBackground != null)
            {
                if (idx == playingBackIdx)
                {
                    if (playingVolume != vol)
                        changeVolume = vol;
                    totalFadeTime = -1.0f;
                }
                else
                {
                    totalFadeTime = fadetime;
                    currFadetime = fadetime;
                    requestedVolume = vol;
                    requestedBackIdx = idx;
                }
            }
            else
            {
                // With nothing playing, the track starts at once at the requested volume with no
                // fade; only this path uses the loop argument, as crossfaded tracks always loop.
                playingBackground = background[idx - 1].CreateInstance();
                playingBackground.IsLooped = loop;
                playingBackground.Volume = vol;
                playingBackground.Play();
                requestedBackIdx = idx;
                playingBackIdx = idx;
                playingVolume = vol;
                totalFadeTime = -1.0f;
            }
        }
        public void PlayIntro(int idx)
        {
        }
        public void CheckVoiceQueue(GameTime gameTime)
        {
            float gT = (float)gameTime.ElapsedGameTime.TotalSeconds;
           
            // A frame that brings the countdown to zero or below still returns, so the next voice
            // starts one frame later.
            if (voiceCountdown > 0.0f)
            {
                voiceCountdown -= gT;
                return;
            }
            if (voiceQueueLength == 0)
                return;
            if (playingVoice != null)
                playingVoice.Stop();
            float vol = 1.0f;
            playingVoice = voices[voiceQueue[0]].CreateInstance();
            playingVoice.Volume = vol;
            playingVoice.Play();
            voiceQueueLength--;
            voiceCountdown = 1.0f;
            // Moves the remaining entries forward after the length was decremented, so with three
            // queued, the second and third move to slots 0 and 1.
            for (int i = 0; i < voiceQueueLength; i++)
            {
                voiceQueue[i] = voiceQueue[i + 1];
            }

        }
        public void CheckBackgroundFade(GameTime gameTime)
        {
            float gT = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Fade-out phase: volume scales with the remaining fade time, so a playing volume of
            // 0.6 with 1 of 2 seconds left gives 0.3.
            if (requestedBackIdx != playingBackIdx)
            {
                currFadetime -= gT;
                if (currFadetime < 0.0f)
                {
                    playingBackground.Stop();
                    // The new track starts almost silent and always looped, takes the requested
                    // volume as its target and drops any pending ramp; its fade-in lasts 2 seconds
                    // for track 1 and 0.5 seconds for others.
                    playingBackground = background[requestedBackIdx - 1].CreateInstance();
                    playingBackground.IsLooped = true;
                    playingBackground.Volume = 0.00001f;
                    playingBackground.Play();
                    playingBackIdx = requestedBackIdx;
                    playingVolume = requestedVolume;
                    totalFadeTime = -1.0f;
                    changeVolume = -1.0f;
                    if (requestedBackIdx == 1)
                        totalFadeTime = 2.0f;
                    else
                        totalFadeTime = 0.5f;
                    currFadetime = totalFadeTime;
                }
                else
                {
                    float vol = playingVolume * currFadetime / totalFadeTime;
                    // Clamped because playingVolume is never limited to 0..1, while a sound
                    // instance's Volume accepts only that range.
                    if (vol > 1.0f)
                        vol = 1.0f;
                    if (vol < 0.0f)
                        vol = 0.0f;
                    playingBackground.Volume = vol;
                }
            }
            else
            {
                // Fade-in phase: 0.6 with 0.25 of 0.5 seconds left gives 0.3. Ending the fade
                // clears changeVolume, so a ChangeVolume call made during a fade-in is discarded.
                if (totalFadeTime > 0.0f)
                {
                    currFadetime -= gT;
                    if (currFadetime < 0.0f)
                    {
                        float vol = playingVolume;
                        if (vol > 1.0f)
                            vol = 1.0f;
                        if (vol < 0.0f)
                            vol = 0.0f;
                        playingBackground.Volume = vol;
                        changeVolume = -1.0f;
                        totalFadeTime = -1.0f;
                    }
                    else
                    {
                        float vol = playingVolume * (totalFadeTime - currFadetime) / totalFadeTime;
                        if (vol > 1.0f)
                            vol = 1.0f;
                        if (vol < 0.0f)
                            vol = 0.0f;
                        playingBackground.Volume = vol;
                    }
                }
                else
                {
                    // Ramp phase: the volume moves toward changeVolume by at most 0.4 per second
                    // and snaps to it once within one frame's step. At 60 frames per second a step
                    // is about 0.0067, so going from 0.6 to 0.2 takes about a second.
                    if (changeVolume >= 0.0f)
                    {
                        float change = changeVolume - playingVolume;
                        float TOTAL_CHANGE = 0.4f * gT;
                        if (change < TOTAL_CHANGE && change > -TOTAL_CHANGE)
                        {
                            playingVolume = changeVolume;
                            changeVolume = -1.0f;
                        }
                        else
                        {
                            if (change < 0)
                                change = -TOTAL_CHANGE;
                            else
                                change = TOTAL_CHANGE;
                            playingVolume = playingVolume + change;
                        }
                        float vol = playingVolume;
                        if (vol > 1.0f)
                            vol = 1.0f;
                        if (vol < 0.0f)
                            vol = 0.0f;
                        playingBackground.Volume = vol;
                    }
                }
            }
        }
        public void ClearBackGround()
        {
            if (playingBackground != null)
            {
                // Nulling the instance makes the next PlayBackground start a track at once instead
                // of scheduling a crossfade.
                playingBackground.Stop();
                playingBackground = null;
            }
        }
        /// <summary>
        /// Calling again restarts the timer; Update restores the normal music volume once it runs
        /// out.
        /// </summary>
        public void ReduceVolFor(float seconds)
        {
            ChangeVolume(Defines.LOW_MUSIC_VOL);
            lowVolumeTime = seconds;
        }
        public void Update(GameTime gameTime)
        {
            float gT = (float)gameTime.ElapsedGameTime.TotalSeconds;
            CheckVoiceQueue(gameTime);
            // Exceptions from the fade and low-volume steps are swallowed, so the voice timers
            // below still count down that frame.
            try
            {
                CheckBackgroundFade(gameTime);
                if (lowVolumeTime > 0.0f)
                {
                    lowVolumeTime -= gT;
                    if (lowVolumeTime < 0.0f)
                    {
                        ChangeVolume(Defines.MUSIC_VOL);
                    }
                }
            }
            catch
            {
            }
            // Timers stop decreasing once negative, so an idle voice stays requestable.
            for (int i = 0; i < NUM_VOICES; i++)
            {
                if (voiceTimers[i] >= 0.0f)
                    voiceTimers[i] -= gT;
            }

        }
        public void RequestVoice(int idx)
        {
            // Drops the request if this voice was queued within the last 0.1 seconds or the queue
            // is full.
            if (voiceTimers[idx] < 0.0f && voiceQueueLength < VOICE_QUEUE_LENGTH)
            {
                voiceQueue[voiceQueueLength] = idx;
                voiceQueueLength++;
                voiceTimers[idx] = 0.1f;
            }
                
        }
    }
}
