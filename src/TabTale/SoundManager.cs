/*
 * Keeps sound state per layer: the last sound asked for, the looping sounds not yet stopped, and a
 * mute flag per layer that Init loads from PlayerPrefs and SetMute writes back. MuteAllLayers and
 * UnMuteAllLayers bracket a temporary mute held in memory only, with the earlier flags kept in
 * muteBeforeAll between the two calls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    public enum SoundLayer
    {
        Main,
        Music
    }

    /// <summary>
    /// Plays the game's sounds on their layers and keeps each layer's mute, saved in PlayerPrefs.
    /// Looping sounds stay in playingLoops until stopped.
    /// </summary>
    public class SoundManager
    {
        /// <summary>
        /// Static, so all instances share these flags; IsLayerMuted treats a layer missing from the
        /// dictionary as unmuted.
        /// </summary>
        public static Dictionary<SoundLayer, bool> channelMute = new Dictionary<SoundLayer, bool>();

        public List<KeyValuePair<CustomSoundMapping.Map, SoundLayer>> playingLoops = new List<KeyValuePair<CustomSoundMapping.Map, SoundLayer>>();
        public CustomSoundMapping.Map lastPlayed;

        private Dictionary<SoundLayer, bool> muteBeforeAll;

        [PostConstruct]
        public void Init()
        {
            foreach (SoundLayer layer in System.Enum.GetValues(typeof(SoundLayer)))
            {
                // A key that was never stored reads 0, so a layer starts unmuted until the player
                // mutes it; 1 means muted.
                channelMute[layer] = PlayerPrefs.GetInt(PrefKey(layer), 0) == 1;
            }
        }

        private static string PrefKey(SoundLayer layer)
        {
            // The key is built from the enum name, so renaming a SoundLayer member loses its saved
            // choice.
            return "soundMute/" + layer;
        }

        public void PlaySound(CustomSoundMapping.Map sound, SoundLayer layer = SoundLayer.Main, bool loop = false)
        {
            lastPlayed = sound;
            if (loop)
            {
                playingLoops.Add(new KeyValuePair<CustomSoundMapping.Map, SoundLayer>(sound, layer));
            }
        }

        public void StopSound(CustomSoundMapping.Map sound, SoundLayer layer)
        {
            playingLoops.RemoveAll(loop => loop.Key == sound && loop.Value == layer);
        }

        public void StopSoundLayer(SoundLayer layer)
        {
            playingLoops.RemoveAll(loop => loop.Value == layer);
        }

        public bool IsLayerMuted(SoundLayer layer)
        {
            bool muted;
            return channelMute.TryGetValue(layer, out muted) && muted;
        }

        public void MuteSoundLayer(SoundLayer layer)
        {
            SetMute(layer, true);
        }

        public void UnMuteSoundLayer(SoundLayer layer)
        {
            SetMute(layer, false);
        }

        private void SetMute(SoundLayer layer, bool mute)
        {
            channelMute[layer] = mute;
            PlayerPrefs.SetInt(PrefKey(layer), mute ? 1 : 0);
        }

        /// <summary>
        /// Mutes every layer for a while (an ad), without touching the player's saved choice.
        /// </summary>
        public void MuteAllLayers()
        {
            // Only the first call of a run saves the flags, so calling MuteAllLayers twice before
            // unmuting still keeps the player's own choice, not all-true.
            if (muteBeforeAll == null)
            {
                muteBeforeAll = new Dictionary<SoundLayer, bool>(channelMute);
            }
            // The keys are copied to a list first, so the loop never enumerates the dictionary it
            // is writing to.
            foreach (SoundLayer layer in new List<SoundLayer>(channelMute.Keys))
            {
                channelMute[layer] = true;
            }
        }

        /// <summary>
        /// Ends MuteAllLayers: with restore, each layer goes back to what it was; else all are unmuted.
        /// </summary>
        public void UnMuteAllLayers(bool restore)
        {
            foreach (SoundLayer layer in new List<SoundLayer>(channelMute.Keys))
            {
                bool before;
                // With restore, a layer ends muted only if it was muted when MuteAllLayers saved
                // the flags; if nothing was saved, every layer ends unmuted even with restore.
                // Clearing muteBeforeAll lets the next MuteAllLayers save afresh.
                channelMute[layer] = restore && muteBeforeAll != null && muteBeforeAll.TryGetValue(layer, out before) && before;
            }
            muteBeforeAll = null;
        }
    }
}
