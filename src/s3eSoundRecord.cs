/*
 * Captures audio from the default microphone and passes each buffer to native code. The
 * constructor registers the managed and native APIs and throws if either name is already taken. It
 * then hooks BufferReady and prepares a timer. Start and stop calls switch the microphone and the
 * timer together. While recording, each buffer is copied out in the event handler and sent on with
 * the sample rate.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System.Windows.Threading;


using s3e_native;



using Microsoft.Phone.Controls;
    

namespace Evnoren.App
{
    public class s3eSoundRecord : IManagedS3ESoundRecordAPI
    {
        IS3EAPIManager           m_APIManager;
        PhoneApplicationPage     m_MainPage;
        Panel                m_MainPanel;
        
        // WP7 raw media handling code - for the programatic objects hierarchy (exclude UI-Layout xml)
        s3eSoundRecordShim           m_Shim;
        s3eSoundRecordNativeInterface m_Native;

        byte[] buffer;
        Microphone microphone = Microphone.Default;
        DispatcherTimer timer = new DispatcherTimer();

        public s3eSoundRecord(IS3EAPIManager apiManager, MainPage mainPage)
        {
            m_APIManager = apiManager;
            m_MainPage   = mainPage;

            // Get the first child of the mainpage - generally a grid
            m_MainPanel = VisualTreeHelper.GetChild( m_MainPage, 0 ) as Panel;


            if (!m_APIManager.RegisterManagedAPI("s3eSoundRecord", this))
                throw new Exception("Can't register Managed API");

            
            m_Native = new s3eSoundRecordNativeInterface();
            if (!m_APIManager.RegisterNativeAPI("s3eSoundRecord", m_Native))
                throw new Exception("Can't register Native API");

            m_Shim = new s3eSoundRecordShim(); 
            m_Shim.Init(this);

            s3eSoundRecordMicrophoneInit();

        }



        private void s3eSoundRecordMicrophoneInit()
        {

            microphone.BufferReady += s3eSoundRecordMicrophoneBufferReady;
            // Sets the chunk size. The microphone delivers 16-bit mono PCM, so at 16000 Hz each
            // 100 ms buffer is 3200 bytes, and the buffer allocated next is sized from this value.
            microphone.BufferDuration = TimeSpan.FromMilliseconds(100);
           
            // Allocate memory to hold the audio data
            buffer = new byte[microphone.GetSampleSizeInBytes(microphone.BufferDuration)];


            timer.Interval = TimeSpan.FromMilliseconds(33);
            timer.Tick += new EventHandler(s3eSoundRecordTimerTick);

        }


        /// <summary>
        /// XNA audio raises BufferReady only while FrameworkDispatcher.Update runs regularly, so
        /// this 33 ms tick takes the place of a game loop; any exception it throws is dropped.
        /// </summary>
        void s3eSoundRecordTimerTick(object sender, EventArgs e)
        {
            try
            {
                FrameworkDispatcher.Update();
            }
            catch { }
        }


        // Event handles
        void s3eSoundRecordMicrophoneBufferReady(object sender, EventArgs e)
        {

            // GetData can return fewer bytes than the buffer holds, so only read_bytes is
            // forwarded.
            int read_bytes = microphone.GetData(buffer);
            m_Native.s3eSoundRecord_recordAudio( buffer,read_bytes,microphone.SampleRate );

        }


        public bool s3eSoundRecordStart_managed()
        {

            // Returns true even when recording was already running. The timer is started through
            // the page dispatcher because a DispatcherTimer ticks on the UI thread.
            if ( microphone.State == MicrophoneState.Stopped )
            {
                FrameworkDispatcher.Update();

                m_MainPage.Dispatcher.BeginInvoke(    ()=>{
                    timer.Start();
                }); 

                // Start recording
                microphone.Start();
                return true;
            }  
            return true;
        }
        public bool s3eSoundRecordStop_managed()
        {
            if (microphone.State == MicrophoneState.Started)
            {
                // Stop recording
                microphone.Stop();

                m_MainPage.Dispatcher.BeginInvoke(() =>
                {
                    timer.Stop();
                });
                return true;
            }
            return false;
        }

    }
}
