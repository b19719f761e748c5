/*
 * Turns a sequence of images into a discrete key-frame animation that shows each image for the
 * same fixed time.
 */
#nullable enable
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace prirotra.Wpf
{
    public static class AnimationExtensions
    {
        public static ObjectAnimationUsingKeyFrames ToAnimationTimeline(this IEnumerable<ImageSource> images, System.TimeSpan frameTimeMs, bool loop = true)
        {
            var result = new ObjectAnimationUsingKeyFrames();
            var time = System.TimeSpan.Zero;
            foreach (var image in images)
            {
                // Frames start at 0, 1 and 2 periods; three images at 100 ms give a duration of
                // 300 ms, so the last image also gets a full period. An empty sequence leaves no
                // frames and the default duration.
                result.KeyFrames.Add(new DiscreteObjectKeyFrame(image, KeyTime.FromTimeSpan(time)));
                time += frameTimeMs;
            }
            if (time > System.TimeSpan.Zero)
            {
                result.Duration = new System.Windows.Duration(time);
            }
            if (loop)
            {
                result.RepeatBehavior = RepeatBehavior.Forever;
            }

            return result;
        }
    }
}
