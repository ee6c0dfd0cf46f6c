// Stand-in for the XNA parts the app uses: title files, the frame dispatcher, the microphone and the picture library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Xna.Framework
{
    public static class TitleContainer
    {
        /// <summary>Opens a file of the app's install folder for reading.</summary>
        public static Stream OpenStream(string name)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, name));
        }
    }

    public static class FrameworkDispatcher
    {
        public static void Update()
        {
            Audio.Microphone.Default.Announce();
        }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public enum MicrophoneState
    {
        Started,
        Stopped
    }

    /// <summary>
    /// 16 kHz, 16-bit mono. While started, one buffer of BufferDuration becomes ready each
    /// BufferDuration; it holds the bytes the host fed, else silence.
    /// </summary>
    public sealed class Microphone
    {
        public static Microphone Default { get; } = new Microphone();

        private readonly object m_Lock = new object();
        private readonly Stopwatch m_Clock = new Stopwatch();
        private readonly Queue<byte> m_Heard = new Queue<byte>();
        private TimeSpan m_BufferDuration = TimeSpan.FromSeconds(1);
        private long m_Announced, m_Taken; // buffers since Start

        private Microphone() { } // the phone has one, got with Default

        public int SampleRate => 16000;

        public MicrophoneState State { get; private set; } = MicrophoneState.Stopped;

        public TimeSpan BufferDuration
        {
            get { lock (m_Lock) return m_BufferDuration; }
            set { lock (m_Lock) m_BufferDuration = value; }
        }

        public event EventHandler<EventArgs> BufferReady;

        public int GetSampleSizeInBytes(TimeSpan duration) => (int)(duration.Ticks * 2 * SampleRate / TimeSpan.TicksPerSecond) & ~1;

        public void Start()
        {
            lock (m_Lock)
            {
                if (State == MicrophoneState.Started)
                    return;
                m_Clock.Restart();
                m_Announced = m_Taken = 0;
                State = MicrophoneState.Started;
            }
        }

        /// <summary>Stops recording; buffers already ready can still be announced and taken.</summary>
        public void Stop()
        {
            lock (m_Lock)
            {
                m_Clock.Stop();
                State = MicrophoneState.Stopped;
            }
        }

        /// <summary>Hands over the oldest ready buffer (as much as fits); 0 when none is ready.</summary>
        public int GetData(byte[] buffer)
        {
            lock (m_Lock)
            {
                if (m_Taken >= Ready())
                    return 0;
                m_Taken++;
                int size = GetSampleSizeInBytes(m_BufferDuration), n = Math.Min(size, buffer.Length);
                for (int i = 0; i < size; i++)
                {
                    byte b = m_Heard.Count > 0 ? m_Heard.Dequeue() : (byte)0;
                    if (i < n)
                        buffer[i] = b;
                }
                return n;
            }
        }

        /// <summary>Host: the microphone hears these 16-bit mono samples next.</summary>
        public void Feed(byte[] pcm)
        {
            lock (m_Lock)
            {
                foreach (byte b in pcm)
                    m_Heard.Enqueue(b);
            }
        }

        private long Ready() => m_Clock.Elapsed.Ticks / m_BufferDuration.Ticks;

        /// <summary>Raises BufferReady once for each buffer that became ready since the last call.</summary>
        internal void Announce()
        {
            long due;
            lock (m_Lock)
            {
                due = Math.Max(0, Ready() - m_Announced);
                m_Announced += due;
            }
            for (; due > 0; due--)
                BufferReady?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>The phone's picture library: the files of a folder on this machine.</summary>
    public sealed class MediaLibrary : IDisposable
    {
        private bool m_Disposed;

        public static string Folder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MediaLibrary");

        public PictureCollection Pictures
        {
            get
            {
                ObjectDisposedException.ThrowIf(m_Disposed, this);
                return new PictureCollection(Folder);
            }
        }

        public Picture SavePicture(string name, Stream source)
        {
            using (FileStream file = File.Create(PathOf(name)))
                source.CopyTo(file);
            return new Picture(Path.GetFileName(name));
        }

        public Picture SavePicture(string name, byte[] data)
        {
            File.WriteAllBytes(PathOf(name), data);
            return new Picture(Path.GetFileName(name));
        }

        public void Dispose()
        {
            m_Disposed = true;
        }

        private string PathOf(string name)
        {
            ObjectDisposedException.ThrowIf(m_Disposed, this);
            Directory.CreateDirectory(Folder);
            return Path.Combine(Folder, Path.GetFileName(name));
        }
    }

    /// <summary>The library's pictures, listed afresh on each enumeration.</summary>
    public sealed class PictureCollection : IEnumerable<Picture>
    {
        private readonly string m_Folder;

        internal PictureCollection(string folder) { m_Folder = folder; }

        public IEnumerator<Picture> GetEnumerator()
        {
            string[] files = Directory.Exists(m_Folder) ? Directory.GetFiles(m_Folder) : new string[0];
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
                yield return new Picture(Path.GetFileName(file));
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Picture
    {
        internal Picture(string name) { Name = name; }

        public string Name { get; }
    }
}
