// Stand-in for UnityEngine.Video's VideoPlayer and VideoClip (Unity engine): clip and play state kept, no video.
using System;

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        public VideoClip clip { get; set; }
        [field: NonSerialized] public bool isPlaying { get; private set; }
        public double time { get; set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }
    }
}
