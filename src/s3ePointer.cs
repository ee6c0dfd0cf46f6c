/*
 * Forwards touch input on the main page to the native pointer interface. SetupListeners and
 * RemoveListeners queue event wiring on the page's dispatcher. The Loaded and Unloaded handlers
 * toggle a flag that gates Touch_FrameReported. That handler sends each touch point as pressed,
 * released or motion with its device id and scaled coordinates.
 */
using System;

using System.Windows;
using System.Windows.Input;

using s3e_native;

namespace Evnoren.App
{
	internal class s3ePointer : IManagedS3EPointerAPI
	{
		private s3eAPIManager m_APIManager = null;
		private s3ePointerShim m_Shim = null;
		private s3ePointerNativeInterface m_Native = null;
		private MainPage m_Page = null;
		/// <summary>
		/// Starts true so touches are forwarded even if the page loaded before SetupListeners ran.
		/// </summary>
		bool m_IsMainPageLoaded = true;

		public s3ePointer(s3eAPIManager apiManager, MainPage mainPage)
		{
			m_Page = mainPage;
			m_APIManager = apiManager;
			m_APIManager.RegisterManagedAPI("s3ePointer", this);
			m_Native = new s3ePointerNativeInterface();
			m_APIManager.RegisterNativeAPI("s3ePointer", m_Native);
			m_Shim = new s3ePointerShim();
			m_Shim.Init(this);
		}

		public void RemoveListeners()
		{
			m_Page.Dispatcher.BeginInvoke(() =>
					{
						//Unregister events
						m_Page.Loaded -= Page_Loaded;
						m_Page.Unloaded -= Page_Unloaded;
						Touch.FrameReported -= Touch_FrameReported;
					});
		}

		public void SetupListeners()
		{
			m_Page.Dispatcher.BeginInvoke(() =>
					{
						//Register events
						m_Page.Loaded += Page_Loaded;
						m_Page.Unloaded += Page_Unloaded;
						Touch.FrameReported += Touch_FrameReported;
					});
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			m_IsMainPageLoaded = true;
		}

		private void Page_Unloaded(object sender, RoutedEventArgs e)
		{
			m_IsMainPageLoaded = false;
		}

		/// <summary>
		/// Passes the reported touch points, scaled to screen pixels, to native code
		/// </summary>
		private void Touch_FrameReported(object sender, TouchFrameEventArgs e)
		{
			if (!m_IsMainPageLoaded)
				return;
			
			// A null element gives positions relative to the application's root visual.
			TouchPointCollection pointCollection = e.GetTouchPoints(null);
		
			foreach (TouchPoint touchPoint in pointCollection)
			{
				Point pt = touchPoint.Position;
				// Scaled then truncated: an X of 240.5 at scale 1.6 gives 384.8, sent as 384.
				int x = (int)(pt.X * m_Page.m_ScreenSize.m_Scale);
				int y = (int)(pt.Y * m_Page.m_ScreenSize.m_Scale);
				// The touch device id lets the engine tell simultaneous fingers apart across Down,
				// Move and Up.
				int touchId = touchPoint.TouchDevice.Id;
				switch (touchPoint.Action)
				{
					case TouchAction.Down:
						m_Native.s3ePointerUpdate(touchId, s3ePointerUpdateAction.S3E_POINTER_UPDATE_PRESSED, x, y);
						break;
					case TouchAction.Up:
						m_Native.s3ePointerUpdate(touchId, s3ePointerUpdateAction.S3E_POINTER_UPDATE_RELEASED, x, y);
						break;
					case TouchAction.Move:
						m_Native.s3ePointerUpdate(touchId, s3ePointerUpdateAction.S3E_POINTER_UPDATE_MOTION, x, y);
						break;
				}
			}
		}
	}
}
