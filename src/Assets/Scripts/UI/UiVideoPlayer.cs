/*
 * Plays a list of clips on the attached VideoPlayer, choosing the first one at start and the next
 * one each time a clip reaches its end. Either random flag makes the first pick random, but only
 * randomPlayback makes later picks random; otherwise clips follow in order and wrap around.
 */
using System.Collections.Generic;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Random = UnityEngine.Random;

namespace TerraScape.UI
{
    [RequireComponent(typeof(VideoPlayer))]
    public class UiVideoPlayer : MonoBehaviour
    {
        private VideoPlayer videoPlayer;
        
        [SerializeField] private bool randomPlayback;
        [SerializeField] private bool randomStart;
        
        [SerializeField] private List<VideoClip> videoClips;
    
        private int clipNumber;

        private void Awake()
        {
            if (videoPlayer==null) videoPlayer = GetComponent<VideoPlayer>();
        }

        public void Start()
        {
            if (videoClips.Count>0)
            {
                if (randomPlayback || randomStart)
                {
                    clipNumber = Helper.RandomRange(0,videoClips.Count);
                }
                else
                {
                    clipNumber = 0;
                }
            }
            
            if (videoClips.Count > 0) videoPlayer.clip = videoClips[clipNumber];
            
            videoPlayer.loopPointReached += VideoClipEndReached;
        }

        private void VideoClipEndReached(VideoPlayer vp)
        {
            if (randomPlayback)
            {
                // Candidates are every index except the current one, so a random pick never
                // repeats the clip just played; three clips with 1 playing leave 0 and 2. With one
                // clip the list is empty and that clip is set again.
                List<int> clips = new List<int>();

                for (int i = 0; i < videoClips.Count; i++)
                {
                    if (i!=clipNumber) clips.Add(i);
                }

                if (clips.Count > 0) clipNumber = clips[Helper.RandomRange(0, clips.Count)];
            }
            else
            {
                // Sequential order wraps, so with three clips, clip 2 is followed by clip 0.
                clipNumber = (clipNumber + 1) % videoClips.Count;
            }
            
            PlayVideo(clipNumber);
        }

        public void PlayVideo(int clipNumber)
        {
            
            // Only assigns the clip and does not call Play itself.
            if (videoClips[clipNumber] != null) videoPlayer.clip = videoClips[clipNumber];
        }


    }
}
