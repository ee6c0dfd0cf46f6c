/*
 * Answers the engine's device-property queries and reports device events to it. The constructor
 * registers this object and a native interface with the API manager and initialises the shim.
 * SetupListeners must then be called to hook power-source, app-closing and network-availability
 * events, which fire native callbacks or record state. GetDevicePropertyInt reads the network
 * sub-type stored by the availability handler, so its cellular answers depend on an event having
 * arrived first. Unknown property ids yield "" or -1.
 */
using System;
using System.Globalization;


using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;

using s3e_native;

namespace Evnoren.App
{
	internal class s3eDevice : IManagedS3EDeviceAPI
	{
		private s3eAPIManager m_APIManager = null;
		private s3eDeviceShim m_Shim = null;
		private s3eDeviceNativeInterface m_Native = null;
		private MainPage m_Page = null;
		/// <summary>
		/// Written only by the network-availability handler; until the first such event it holds
		/// the enum's default value.
		/// </summary>
		private NetworkInterfaceSubType m_NetSubType;

		public s3eDevice(s3eAPIManager apiManager, MainPage mainPage)
		{
			m_Page = mainPage;
			m_APIManager = apiManager;
			m_APIManager.RegisterManagedAPI("s3eDevice", this);
			m_Native = new s3eDeviceNativeInterface();
			m_APIManager.RegisterNativeAPI("s3eDevice", m_Native);
			m_Shim = new s3eDeviceShim();
			m_Shim.Init(this);
		}

		public void SetupListeners()
		{
			DeviceStatus.PowerSourceChanged += DeviceStatus_PowerSourceChanged;
			PhoneApplicationService.Current.Closing += App_Closing;
			DeviceNetworkInformation.NetworkAvailabilityChanged += DeviceNetworkInformation_NetworkAvailabilityChanged;
		}

		/// <summary>
		/// Closing is reported to the engine as its exit event.
		/// </summary>
		private void App_Closing(object sender, ClosingEventArgs e)
		{
			m_Native.FireCallback((int)s3eDeviceCallback.S3E_DEVICE_EXIT, 0);
		}

		private void DeviceStatus_PowerSourceChanged(object sender, EventArgs e)
		{
			// The callback argument is 1 when running on external power and 0 otherwise.
			m_Native.FireCallback((int)s3eDeviceCallback.S3E_DEVICE_MAINS_POWER_CHANGED, Convert.ToInt32(DeviceStatus.PowerSource == PowerSource.External));
		}

		void DeviceNetworkInformation_NetworkAvailabilityChanged(object sender, NetworkNotificationEventArgs e)
		{
			// Only the sub-type is kept; the main interface type is read fresh on every query.
			m_NetSubType = e.NetworkInterface.InterfaceSubtype;
		}

		public string GetDevicePropertyString(int id)
		{
			switch (id)
			{
				case (int)s3eDeviceProperty.S3E_DEVICE_OS:
					return "WP8";

				case (int)s3eDeviceProperty.S3E_DEVICE_ID:
					return DeviceStatus.DeviceName;

				case (int)s3eDeviceProperty.S3E_DEVICE_OS_VERSION:
					return "Windows Phone " + Environment.OSVersion.Version.ToString();

				case (int)s3eDeviceProperty.S3E_DEVICE_LOCALE:
					return CultureInfo.CurrentCulture.Name;

				case (int)s3eDeviceProperty.S3E_DEVICE_UNIQUE_ID:
					// BitConverter renders the id bytes as hyphen-separated hex pairs, so the
					// bytes {0x0A, 0xFF} become "0A-FF".
					return BitConverter.ToString((byte[])DeviceExtendedProperties.GetValue("DeviceUniqueId"));

				case (int)s3eDeviceProperty.S3E_DEVICE_TIMEZONE:
					return "TODO";
				
				default:
					// Unrecognised string properties return an empty string rather than null.
					return "";
			}
		}

		public int GetDevicePropertyInt(int id)
		{
			switch (id)
			{
				case (int)s3eDeviceProperty.S3E_DEVICE_MEM_TOTAL:
					// Bytes divided by 1024, so 1,073,741,824 bytes reports 1,048,576; the cast
					// keeps the result an int.
					return (int)(DeviceStatus.DeviceTotalMemory/1024);

				case (int)s3eDeviceProperty.S3E_DEVICE_MEM_FREE:
					// This is the app's remaining allowance (limit minus current usage), not free
					// device memory, also in units of 1024 bytes.
					return (int)((DeviceStatus.ApplicationMemoryUsageLimit - DeviceStatus.ApplicationCurrentMemoryUsage)/1024);

				case (int)s3eDeviceProperty.S3E_DEVICE_NUM_CPU_CORES:
					return Environment.ProcessorCount;

				case (int)s3eDeviceProperty.S3E_DEVICE_MAINS_POWER:
					return Convert.ToInt32(DeviceStatus.PowerSource == PowerSource.External);

				case (int)s3eDeviceProperty.S3E_DEVICE_OS_VERSION:
				{
					// Major goes in the upper 16 bits and minor in the lower, so version 8.0 gives
					// 8 << 16 = 524288 and 8.1 gives 524289.
					return (Environment.OSVersion.Version.Major << 16) | Environment.OSVersion.Version.Minor;
				}

				case (int)s3eDeviceProperty.S3E_SOCKET_NETWORK_AVAILABLE:
				{
					if (DeviceNetworkInformation.IsNetworkAvailable)
					{
						return 1;
					}
					return 0;
				}

				case (int)s3eDeviceProperty.S3E_SOCKET_NETWORK_TYPE:
					// Get Network interface type
					switch (NetworkInterface.NetworkInterfaceType)
					{
						case NetworkInterfaceType.None:
							return (int)s3eNetworkType.S3E_NETWORK_TYPE_NONE;


						// cell
						case NetworkInterfaceType.MobileBroadbandCdma:
						case NetworkInterfaceType.MobileBroadbandGsm:
							// For cellular interfaces the sub-type recorded by the availability
							// handler selects the engine network type, and sub-types not listed
							// fall to UNKNOWN.
							switch (m_NetSubType)
							{
								case NetworkInterfaceSubType.Cellular_1XRTT:
									return (int)s3eNetworkType.S3E_NETWORK_TYPE_CDMA2000;

								case NetworkInterfaceSubType.Cellular_3G:
									return (int)s3eNetworkType.S3E_NETWORK_TYPE_UMTS;

								case NetworkInterfaceSubType.Cellular_EDGE:
									return (int)s3eNetworkType.S3E_NETWORK_TYPE_EDGE;

								case NetworkInterfaceSubType.Cellular_EHRPD:
									return (int)s3eNetworkType.S3E_NETWORK_TYPE_EHRPD;

								case NetworkInterfaceSubType.Cellular_EVDO:
									return (int)s3eNetworkType.S3E_NETWORK_TYPE_EVDO;

								case NetworkInterfaceSubType.Cellular_EVDV:
									return (int)s3eNetworkType.S3E_NETWORK_TYPE_EVDV;

								case NetworkInterfaceSubType.Cellular_GPRS:
									return (int)s3eNetworkType.S3E_NETWORK_TYPE_GPRS;

								case NetworkInterfaceSubType.Cellular_HSPA:
									return (int)s3eNetworkType.S3E_NETWORK_TYPE_HSDPA;

								case NetworkInterfaceSubType.Cellular_LTE:
									return (int)s3eNetworkType.S3E_NETWORK_TYPE_LTE;

								case NetworkInterfaceSubType.Desktop_PassThru:
									return (int)s3eNetworkType.S3E_NETWORK_TYPE_LAN;

								case NetworkInterfaceSubType.WiFi:
									return (int)s3eNetworkType.S3E_NETWORK_TYPE_WLAN;

								default:
									return (int)s3eNetworkType.S3E_NETWORK_TYPE_UNKNOWN;
							}

						case NetworkInterfaceType.Wireless80211: //WiFi
							return (int)s3eNetworkType.S3E_NETWORK_TYPE_WLAN;

						case NetworkInterfaceType.Ethernet:
							return (int)s3eNetworkType.S3E_NETWORK_TYPE_LAN;

						case NetworkInterfaceType.Unknown:
						default:
							return (int)s3eNetworkType.S3E_NETWORK_TYPE_UNKNOWN;
					}


				default:
					// -1 signals an id this method does not handle.
					return -1;
			}
		}

		public void BackLightOn()
		{
			// Disabling user idle detection keeps the screen from dimming and locking while the
			// app runs, and BackLightOff restores it.
			PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
		}

		public void BackLightOff()
		{
			PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
		}

	}
}
