// Stand-in for Windows.Devices.Sensors: the phone's accelerometer, moved by the host.
using Windows.Foundation;

namespace Windows.Devices.Sensors
{
    public sealed class Accelerometer
    {
        private static readonly Accelerometer s_Default = new Accelerometer();

        private Accelerometer() { } // the phone has one, got with GetDefault

        public static Accelerometer GetDefault() => s_Default;

        public uint MinimumReportInterval => 16;
        public uint ReportInterval { get; set; }

        public event TypedEventHandler<Accelerometer, AccelerometerReadingChangedEventArgs> ReadingChanged;

        /// <summary>Host: the phone now feels this acceleration (in g) and reports it.</summary>
        public void Report(double x, double y, double z)
        {
            ReadingChanged?.Invoke(this, new AccelerometerReadingChangedEventArgs(new AccelerometerReading(x, y, z)));
        }
    }

    public sealed class AccelerometerReadingChangedEventArgs
    {
        internal AccelerometerReadingChangedEventArgs(AccelerometerReading reading) { Reading = reading; }

        public AccelerometerReading Reading { get; }
    }

    public sealed class AccelerometerReading
    {
        internal AccelerometerReading(double x, double y, double z)
        {
            AccelerationX = x;
            AccelerationY = y;
            AccelerationZ = z;
        }

        public double AccelerationX { get; }
        public double AccelerationY { get; }
        public double AccelerationZ { get; }
    }
}
