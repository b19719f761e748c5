/*
 * Turns a sequence of images into a discrete key-frame animation that shows each image for a fixed
 * interval, optionally repeating forever.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;

using prirotra.DotNet;

namespace prirotra.Wpf
{
    public static class AnimationExtensions
    {
        public static ObjectAnimationUsingKeyFrames ToAnimationTimeline(
            this IEnumerable<ImageSource> images,
            TimeSpan frameTimeMs,
            bool loop = true
        ) {
            var anim = new ObjectAnimationUsingKeyFrames();
            var timeStart = TimeSpan.Zero;
            foreach (var image in images) {
                // Key times are 0, one interval, two intervals and so on: three images at 100 ms
                // get key times 0, 100 and 200 ms. An empty sequence gives no key frames.
                anim.KeyFrames.Add(new DiscreteObjectKeyFrame(image, KeyTime.FromTimeSpan(timeStart)));
                timeStart += frameTimeMs;
            }
            if (timeStart > TimeSpan.Zero) {
                anim.Duration = new Duration(timeStart);
            }
            if (loop) {
                anim.RepeatBehavior = RepeatBehavior.Forever;
            }
            return anim;
        }
    }
}
