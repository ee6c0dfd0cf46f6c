/*
 * Plays one video at a time, plus still images, on a Canvas laid over the page's root Grid. Public
 * calls may come from any thread: they set status at once, queue the visual work on the page
 * dispatcher, and return true without waiting for the media to load. Player events keep status
 * current, and a per-frame Rendering handler samples the play position so GetPosition can read a
 * field without dispatching. SaveState and Resume carry the source and position across a reload.
 */
using System;
using System.Collections.Generic;

// WP7 specific libs
using Microsoft.Xna.Framework;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Microsoft.Xna.Framework.Media;


using s3e_native;

namespace Evnoren.App
{
    /// <summary>
    /// Holds the source and position captured by SaveState. Resume reloads the source, and
    /// media_MediaOpened seeks to the position and then drops this object.
    /// </summary>
    class s3eVideoRestoreState
    {
        public s3eVideoRestoreState( Uri uri, TimeSpan position )
        {
            m_Uri = uri;
            m_Position = position;
        }
        public Uri m_Uri;
        public TimeSpan m_Position;
    }

    
    // Evnoren - s3eVideo - video handling on the device
    internal class s3eVideo : IManagedS3EVideoAPI
    {

        s3eAPIManager m_APIManager;
        
        // WP7 raw media handling code 
        s3eVideoShim           m_Shim;
        s3eVideoNativeInterface m_Native;

        MainPage                       m_Page;

        /// <summary>
        /// Created by the first Play or PlayJPEG and reused after that. It is added to the Grid
        /// while content is shown and removed on Stop or when playback ends.
        /// </summary>
        private Canvas m_Canvas;


        private VideoElement media;

        private s3eVideoStatus status;

        /// <summary>
        /// Last sampled play position in milliseconds; it keeps this value after the video is
        /// cleared.
        /// </summary>
        private int position;
        /// <summary>
        /// Plays remaining: 0 loops forever, and n plays the clip n times in all; see
        /// media_MediaEnded.
        /// </summary>
        private uint repeat = 1;

        private s3eVideoRestoreState m_RestoreState;
        /// <summary>
        /// Linear volume from 0 to 1 as last set; the player itself receives a curved value.
        /// </summary>
        private float m_VideoVolume;

        private enum s3eVideoStatus
        {
            S3E_VIDEO_STOPPED = 0,
            S3E_VIDEO_PLAYING = 1,
            S3E_VIDEO_PAUSED = 2,
            S3E_VIDEO_FAILED = 3
        };

        // s3eVideo - Initialisation
        public s3eVideo(s3eAPIManager apiManager, MainPage mainPage)
        {

            m_Page = mainPage;
            
            m_APIManager = apiManager;
            m_APIManager.RegisterManagedAPI("s3eVideo", this);
            
            m_Native = new s3eVideoNativeInterface();
            m_APIManager.RegisterNativeAPI("s3eVideo",m_Native);
        
            m_Shim = new s3eVideoShim(); 
            m_Shim.Init(this);

            // Fires once per rendered frame on the UI thread, which is where media can be read.
            CompositionTarget.Rendering += CompositionTarget_Rendering;

        }

        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (media == null || media.Video == null)
                return;

            position = (int)media.Video.Position.TotalMilliseconds;
        }

        public void NotifyResize( int width, int height)
        {
            m_Page.Dispatcher.BeginInvoke(() =>
            {
                if (media == null || media.Video == null)
                    return;
                
                // Anchors the video at the top-left and sizes it to the new dimensions, dropping
                // any x and y given to Play.
                setVideoRect(0, 0, width, height);      
            });
        }

        /// <summary>
        /// Casts the page Content to Grid, so the page root must be a Grid. Removing a canvas that
        /// is not present has no effect.
        /// </summary>
        private void UpdateMainLayout(bool add)
        {
            if (m_Canvas == null)
                return;

            if (add)
            {
                // A second Play or PlayJPEG draws on the canvas that is already shown.
                if (!((Grid)m_Page.Content).Children.Contains(m_Canvas))
                    ((Grid)m_Page.Content).Children.Add(m_Canvas);
            }
            else
                ((Grid)m_Page.Content).Children.Remove(m_Canvas);
        }

        /// <summary>
        /// Each call adds another image on top of earlier ones, and only Stop or the end of a video
        /// clears them. Returns true before the image is loaded.
        /// </summary>
        public bool PlayJPEG(string fileName, int x, int y, int width, int height)
        {
            m_Page.Dispatcher.BeginInvoke(() =>
            {
                if (m_Canvas == null)
                    m_Canvas = new Canvas();

                UpdateMainLayout(true);

                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                BitmapImage thumbURL = new BitmapImage(new Uri(fileName));
                image.Source = thumbURL;

                // Calc scale
                double _x = x / m_Page.m_ScreenSize.m_Scale;
                double _y = y / m_Page.m_ScreenSize.m_Scale;
                double _width = width / m_Page.m_ScreenSize.m_Scale;
                double _height = height / m_Page.m_ScreenSize.m_Scale;

                Canvas.SetLeft(image, _x);
                Canvas.SetTop(image, _y);
                image.Width = _width;
                image.Height = _height;

                m_Canvas.Children.Add(image);
            });

            return true;
        }

        // Play
        // fileName given in full
        // x,y position start
        // width, height of rectange
        // volume 0-255 
        public bool Play(string fileName, uint repeatCount, int x, int y, int width, int height, int volume)
        {
            repeat = repeatCount ;
            // Set before the dispatch so GetStatus reports playing at once, even while the file is
            // still opening.
            status = s3eVideoStatus.S3E_VIDEO_PLAYING;
            m_Page.Dispatcher.BeginInvoke(() =>
            {
                if (m_Canvas == null)
                    m_Canvas = new Canvas();

                UpdateMainLayout(true);

                // Clear out a video that is still playing
                if (media != null)
                {
                    // The old element leaves the canvas before its replacement is added, so only
                    // one video is shown.
                    m_Canvas.Children.Remove(media);
                    media.Video = null;
                }

                // Add new
                media = new VideoElement();
                // setVideoRect needs the new media, so it comes right after the element is
                // created.
                setVideoRect(x, y, width, height);

                media.Video.AutoPlay = true; 
                // Handlers are attached before Source is set so that opening and state events are
                // caught.
                media.Video.CurrentStateChanged += media_CurrentStateChanged; 
                media.Video.MediaEnded += media_MediaEnded;
                media.Video.MediaOpened += media_MediaOpened;
                
                m_Canvas.Children.Add(media);
                media.Video.Source = new Uri(fileName);
                // Volume arrives as 0 to 255, so 255 maps to 1.
                SetVolumeInternal(volume / 255f);
            });

            return true;
        }

        /// <summary>
        /// Converts physical pixels from native code to layout units by dividing by the page scale:
        /// with scale 1.5, x 300 becomes 200 and width 720 becomes 480. Requires media to be set.
        /// </summary>
        private void setVideoRect(int x, int y, int width, int height)
        {
            double _x = x / m_Page.m_ScreenSize.m_Scale;
            double _y = y / m_Page.m_ScreenSize.m_Scale;
            double _width = width / m_Page.m_ScreenSize.m_Scale;
            double _height = height / m_Page.m_ScreenSize.m_Scale;
            media.SetPos(_x, _y, _width, _height);
        }

        private void media_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Runs on every open, not only after Resume. The restore state is cleared either way,
            // so later opens start from the beginning.
            if (m_RestoreState != null)
            {
                media.Video.Position = m_RestoreState.m_Position;
            }
            m_RestoreState = null;
        }


        private void media_MediaEnded(object sender, RoutedEventArgs e)
        {
            bool repeatVideo = false;
            // Trace with repeat 2: the first end leaves 1 and replays, the second end leaves 0 and
            // stops. Repeat 1 plays once. Repeat 0 is never decremented, so the clip loops.
            if( repeat == 0 )
                repeatVideo = true;
            else
            {  
                repeat--;
                repeatVideo = repeat != 0;
            }

            if (repeatVideo)
            {
                if (media != null && media.Video != null)
                {
                    media.Video.Position = new TimeSpan(0);
                    media.Video.Play();
                }
            }
            else
            {
                // Clear out old video player
                status = s3eVideoStatus.S3E_VIDEO_STOPPED;
                UpdateMainLayout(false);
                // Clearing the canvas also removes images added by PlayJPEG.
                m_Canvas.Children.Clear();
                if (media != null)
                {
                    media.Video = null;
                }
                // With media null the Rendering handler stops sampling, so position freezes at its
                // last value.
                media = null;

            }
        }


        void media_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            if (media == null || media.Video == null )
                return;

            // Opening, buffering and license states count as playing, so native code sees a
            // started video while it loads. Other states leave status unchanged.
            switch( media.Video.CurrentState )
            {
            default:
            break;

            case System.Windows.Media.MediaElementState.Paused :
                status = s3eVideoStatus.S3E_VIDEO_PAUSED;
                break;

            case System.Windows.Media.MediaElementState.Playing:
            case System.Windows.Media.MediaElementState.Opening:
            case System.Windows.Media.MediaElementState.Buffering:
            case System.Windows.Media.MediaElementState.Individualizing: 
            case System.Windows.Media.MediaElementState.AcquiringLicense:
                status = s3eVideoStatus.S3E_VIDEO_PLAYING;
                break;

            case System.Windows.Media.MediaElementState.Stopped:
            case System.Windows.Media.MediaElementState.Closed:
                status = s3eVideoStatus.S3E_VIDEO_STOPPED;
                break;

            }
        }

        // Stop


        public bool Stop()
        {
            // Status changes at once; the canvas and player are cleared later on the UI thread.
            status = s3eVideoStatus.S3E_VIDEO_STOPPED;
            m_Page.Dispatcher.BeginInvoke(() =>
            {
                UpdateMainLayout(false);
                if( m_Canvas != null)
                    m_Canvas.Children.Clear();
                
                if (media != null)
                {
                    media.Video = null;
                }
                media = null;
            });
            return true;
        }

        // Pause
        public bool Pause()
        {
            status = s3eVideoStatus.S3E_VIDEO_PAUSED;
            m_Page.Dispatcher.BeginInvoke(() =>
            {
                if (media != null && media.Video != null)
                {
                    media.Video.Pause();
                }
            });
            return true;
        }

        // Resume
        public bool Resume()
        {
            status = s3eVideoStatus.S3E_VIDEO_PLAYING;
            m_Page.Dispatcher.BeginInvoke(() =>
            {
                if (media != null && media.Video != null)
                {
                    // After SaveState this reloads the saved source, and media_MediaOpened then
                    // seeks to the saved position.
                    if( m_RestoreState != null )
                    {
                        media.Video.Source = m_RestoreState.m_Uri;
                    }
                    media.Video.Play();
                }
            });
            return true;
        }

        // getStatus
        public int GetStatus()
        {
            return (int)status;
        }

        // GetVolume
        public int GetVolume()
        {
            // Converts the stored linear value back to the 0 to 255 range, truncating.
            return (int)(m_VideoVolume * 255);
        }

        // GetPosition
        public int GetPosition()
        {
            return position;
        }

        // SetVolume
        public void SetVolume(int volume)
        {
            m_Page.Dispatcher.BeginInvoke(() =>
            {
                SetVolumeInternal(volume / 255f);
            });
        }

        private void SetVolumeInternal(float value)
        {
            m_VideoVolume = value;
            // The player gets the value raised to 1/e, which lifts low settings: 128/255, about
            // 0.50, becomes about 0.78.
            if (media != null && media.Video != null)
                media.Video.Volume = Math.Pow(m_VideoVolume, 1 / Math.E);
        }

        public void SaveState()
        {
            m_Page.Dispatcher.BeginInvoke(() =>
            {
                if (media != null && media.Video != null)
                {
                    // Captured on the UI thread when the queued call runs, not when SaveState
                    // returns.
                    m_RestoreState = new s3eVideoRestoreState(media.Video.Source, media.Video.Position);
                }
            });
        }
    }

}
