
/*
 * Streams accelerometer readings from the platform sensor into the engine's native accelerometer
 * interface. The constructor registers this object and a new native interface under one name with
 * the API manager and hands itself to the shim. s3eAccelerometerStart attaches ReadingChanged,
 * which pushes each reading as integers, until s3eAccelerometerStop detaches it.
 */
using Windows.Devices.Sensors;

using s3e_native;

namespace Evnoren.App
{
	internal class s3eAccelerometer : IManagedS3EAccelerometerAPI
	{
		/// <summary>
		/// Non-null exactly while a session is running, so Start and Stop use it as the started
		/// flag.
		/// </summary>
		private Accelerometer m_Accelerometer = null;
		private s3eAPIManager m_APIManager = null;
		private s3eAccelerometerShim m_Shim = null;
		private s3eAccelerometerNativeInterface m_Native = null;
		private MainPage m_Page = null;

		public s3eAccelerometer(s3eAPIManager apiManager, MainPage mainPage)
		{
			m_Page = mainPage;
			m_APIManager = apiManager;
			m_APIManager.RegisterManagedAPI("s3eAccelerometer", this);
			m_Native = new s3eAccelerometerNativeInterface();
			m_APIManager.RegisterNativeAPI("s3eAccelerometer", m_Native);
			m_Shim = new s3eAccelerometerShim();
			m_Shim.Init(this);
		}

		private void ReadingChanged(Accelerometer sender, AccelerometerReadingChangedEventArgs args)
		{
			// Each axis is scaled by 1000 and truncated toward zero, so -0.9815 becomes -981.
			m_Native.s3eAccelerometerSetValues((int)(args.Reading.AccelerationX * 1000.0),
				(int)(args.Reading.AccelerationY * 1000.0),
				(int)(args.Reading.AccelerationZ * 1000.0));
		}

		public bool s3eAccelerometerStart()
		{
			// A second start without a stop fails instead of attaching the handler twice.
			if (m_Accelerometer != null)
			{
				return false;
			}

			m_Accelerometer = Accelerometer.GetDefault();
			if (m_Accelerometer == null)
			{
				return false;
			}
			m_Accelerometer.ReportInterval = m_Accelerometer.MinimumReportInterval;
			m_Accelerometer.ReadingChanged += ReadingChanged;
			return true;
		}

		public bool s3eAccelerometerStop()
		{
			if (m_Accelerometer == null)
			{
				return false;
			}

			m_Accelerometer.ReportInterval = 0;
			m_Accelerometer.ReadingChanged -= ReadingChanged;
			// Clearing the reference lets a later Start fetch the sensor again.
			m_Accelerometer = null;
			return true;
		}
	}
}
