/*
 * Plays a looping mall soundtrack through several speakers: songs in shuffled order, optionally
 * alternating with announcements. Awake shuffles the lists and starts the first song at once.
 * Update watches only the first speaker, and once it has been silent for the grace period it
 * starts the next clip on every speaker in the same frame. Each index wraps to zero after the last
 * clip, so the shuffled order repeats without reshuffling. Disabling the component stops all
 * speakers.
 */
using System.Collections.Generic;

namespace Modmas2025
{
    using UnityEngine;

    public class MallPASystem : MonoBehaviour
    {
        private bool isDisabled;
        public AudioSource[] speakers;
        
        [Tooltip("Amt of silence (in seconds) between song and announcement.")]
        public float soundClipGracePeriod = 1f;
        private float silenceTimer;
        public float songVolume;
        public float psaVolume;
        public bool UsesPAClips = false;
        public List<AudioClip> songs;
        public List<AudioClip> announcements;

        private int songIndex;
        private int announcementIndex;
        private bool isCurrentClipASong;

        private void Awake()
        {
            songs.Shuffle();
            if (UsesPAClips)
            {
            // Announcements are only read when UsesPAClips is set, so the list may be left empty
            // otherwise.
            announcements.Shuffle();
            }

            PlaySong();
        }

        private void Update()
        {
            // All speakers start the same clip in one call, so speaker 0 is used as the timing
            // source for the group.
            if (!speakers[0].isPlaying)
            {
                silenceTimer += Time.deltaTime;
                // Example: with a grace period of 1 at 60 frames per second, about 60 silent
                // frames pass before the next clip starts.
                if (silenceTimer >= soundClipGracePeriod)
                {
                    silenceTimer = 0;
                    // With announcements on, songs and announcements alternate; with them off,
                    // songs play back to back.
                    if (UsesPAClips && isCurrentClipASong)
                        PlayAnnouncement();
                    else
                        PlaySong();
                }
            }
        }

        private void PlaySong()
        {
            isCurrentClipASong = true;
            for (int i = 0; i < speakers.Length; i++)
            {
                speakers[i].volume = songVolume;
                speakers[i].PlayOneShot(songs[songIndex]);
            }

            // Example: with 3 songs the index runs 0, 1, 2, then back to 0.
            songIndex++;
            if (songIndex >= songs.Count)
                songIndex = 0;
        }

        private void PlayAnnouncement()
        {
            isCurrentClipASong = false;
            for (int i = 0; i < speakers.Length; i++)
            {
                speakers[i].volume = psaVolume;
                speakers[i].PlayOneShot(announcements[announcementIndex]);
            }

            announcementIndex++;
            if (announcementIndex >= announcements.Count)
                announcementIndex = 0;
        }

        private void TurnOff()
        {
            for (int i = 0; i < speakers.Length; i++)
            {
                speakers[i].Stop();
            }
        }
        private void OnDisable()
        {
            TurnOff();
        }
    }
}
