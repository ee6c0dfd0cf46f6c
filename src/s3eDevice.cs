using System;
using System.Globalization;


using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;

using s3e_native;

namespace Evnoren.App
{
	/// <summary>
	/// Reports device properties and device events to native code using the engine's numeric ids.
	/// </summary>
	internal class s3eDevice : IManagedS3EDeviceAPI
	{
		private s3eAPIManager m_APIManager = null;
		private s3eDeviceShim m_Shim = null;
		private s3eDeviceNativeInterface m_Native = null;
		private MainPage m_Page = null;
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
		/// 2 is the engine's quit event.
		/// </summary>
		private void App_Closing(object sender, ClosingEventArgs e)
		{
			//S3E_DEVICE_QUIT = 2
			m_Native.FireCallback(2, 0);
		}

		private void DeviceStatus_PowerSourceChanged(object sender, EventArgs e)
		{
			//S3E_DEVICE_CHARGING = 20
			m_Native.FireCallback(20, Convert.ToInt32(DeviceStatus.PowerSource == PowerSource.External));
		}

		void DeviceNetworkInformation_NetworkAvailabilityChanged(object sender, NetworkNotificationEventArgs e)
		{
			// The subtype is cached here because GetDevicePropertyInt reads it for cellular
			// interfaces; until the first change event it holds the enum's default.
			m_NetSubType = e.NetworkInterface.InterfaceSubtype;
		}

		/// <summary>
		/// Unknown ids give an empty string.
		/// </summary>
		public string GetDevicePropertyString(int id)
		{
			byte[] dId;

			switch (id)
			{
				case 0:
					// 0 = S3E_DEVICE_OS
					return "WP8";

				case 2:
					//2 = S3E_DEVICE_NAME
					return DeviceStatus.DeviceName;

				case 13:
					//13 = OS version
					return "Windows Phone " + Environment.OSVersion.Version.ToString();

				case 20:
					//20 = sNative lan code
					return CultureInfo.CurrentCulture.Name;

				case 25:
					dId = (byte[])DeviceExtendedProperties.GetValue("DeviceUniqueId");
					// Formats the id bytes as dash-separated hex pairs.
					return BitConverter.ToString(dId);

				case 31:
					//31 = S3E_DEVICE_PLATFORM_ID 
					return "TODO";
				
				default:
					return "";
			}
		}

		public int GetDevicePropertyInt(int id)
		{
			switch (id)
			{
				case 29: // iRAM - puts in kilos
					// Total memory converted from bytes to kilobytes.
					return (int)(DeviceStatus.DeviceTotalMemory/1024);

				case 30: // iVRAM
					// Memory still available to the app before its limit, in kilobytes.
					return (int)((DeviceStatus.ApplicationMemoryUsageLimit - DeviceStatus.ApplicationCurrentMemoryUsage)/1024);

				case 28: // S3E_DEVICE_NUM_CPU_CORES
					return Environment.ProcessorCount;

				case 12:
					return Convert.ToInt32(DeviceStatus.PowerSource == PowerSource.External);  // iPSN

				case 13:  // iOS Version
				{
					// Major version in the high 16 bits, minor in the low: version 8.0 gives
					// 0x80000.
					int v = (Environment.OSVersion.Version.Major << 16) | (Environment.OSVersion.Version.Minor);								
					return v;
				}

				case 101:
				{
					if (DeviceNetworkInformation.IsNetworkAvailable)
					{
						return 1;
					}
					return 0;
				}

				case 102:
					// Get Network interface type
					var netIfaceType = NetworkInterface.NetworkInterfaceType;

					switch (netIfaceType)
					{
						case NetworkInterfaceType.None:
							// S3E_DEVICE_INTERFACE_TYPE_NONE
							return 0;


						// cell
						case NetworkInterfaceType.MobileBroadbandCdma:
						case NetworkInterfaceType.MobileBroadbandGsm:
							// Cellular interfaces are refined by the last subtype seen in an
							// availability change; unmatched subtypes give 1, the same as unknown.
							switch (m_NetSubType)
							{
								case NetworkInterfaceSubType.Cellular_1XRTT:
									return 7;

								case NetworkInterfaceSubType.Cellular_3G:
									return 5;

								case NetworkInterfaceSubType.Cellular_EDGE:
									return 11;

								case NetworkInterfaceSubType.Cellular_EHRPD:
									return 15;

								case NetworkInterfaceSubType.Cellular_EVDO:
									return 6;

								case NetworkInterfaceSubType.Cellular_EVDV:
									return 17;

								case NetworkInterfaceSubType.Cellular_GPRS:
									return 4;

								case NetworkInterfaceSubType.Cellular_HSPA:
									return 8;

								case NetworkInterfaceSubType.Cellular_LTE:
									return 14;

								case NetworkInterfaceSubType.Desktop_PassThru:
									return 2;

								case NetworkInterfaceSubType.WiFi:
									return 3;

								default:
									return 1;
							}

						case NetworkInterfaceType.Wireless80211: //WiFi
							// S3E_DEVICE_INTERFACE_TYPE_WIFI
							return 3;

						case NetworkInterfaceType.Ethernet:
							// S3E_DEVICE_INTERFACE_TYPE_LAN
							return 2;

						case NetworkInterfaceType.Unknown:
						default:
							return 1;
					}


				default:
					// Unknown ids give -1.
					return -1;
			}
		}

		public void BackLightOn()
		{
			// Disabling idle detection keeps the screen from timing out.
			PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
		}

		public void BackLightOff()
		{
			PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
		}

	}
}
