/*
 * A media element that starts unmuted, at full volume and from position zero, exposes itself
 * through Video, and can be placed and sized on a Canvas in one call.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using s3e_native;


namespace Evnoren.App
{
    public class VideoElement : MediaElement
    {
        public VideoElement()
        {
            Video = this;
            Position = new TimeSpan(0);
            IsMuted = false;
            Volume = 1;
        }

        public MediaElement Video
        {
            get;
            set;
        }

        public void SetPos(double x,double y,double width,double height)
        {
            this.Width = width;
            this.Height = height;
            // Left and Top take effect only when the element's parent is a Canvas.
            Canvas.SetLeft(this, x);
            Canvas.SetTop(this, y);
        }
    }
}
