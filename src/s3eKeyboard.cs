/*
 * Turns phone buttons and on-screen keyboard typing into engine key states and characters. Back
 * and camera-shutter presses become fixed key codes. The OS keyboard is driven through a 1x1
 * TextBox that ShowVirtualKeyboard adds to the page's first panel and focuses. OnKeyDown reports a
 * press, and OnKeyUp reads the character the TextBox received, clears it, forwards the character
 * and reports the release. m_OSKeyboardVisible guards show and hide and tells the lost-focus
 * handler whether to pull focus back. The two static mappers translate keys and characters, with
 * s3eKeyFirst meaning no match.
 */
using System;
using System.ComponentModel;


using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;

using Microsoft.Devices;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using s3e_native;


namespace Evnoren.App
{
	
	
	internal class s3eKeyboard : IManagedS3EKeyboardAPI
	{
		private s3eAPIManager m_APIManager = null;
		private s3eKeyboardShim m_Shim = null;
		private s3eKeyboardNativeInterface m_Native = null;
		private MainPage m_Page = null;
		/// <summary>
		/// First visual child of the page, or null if that child is not a Panel; the input box is
		/// added to and removed from it.
		/// </summary>
		private Panel m_MainPanel = null;

		private bool m_OSKeyboardVisible=false;
		/// <summary>
		/// Element that had focus before the keyboard opened; HideVirtualKeyboard gives focus back
		/// to it.
		/// </summary>
		private object m_OSKeyboardPrevFocus = null;
		private TextBox m_OSKeyboardInput = null;

		public s3eKeyboard(s3eAPIManager apiManager, MainPage mainPage)
		{
			m_Page = mainPage;
			// Requires the page to already have a visual child at index 0 when this constructor
			// runs.
			m_MainPanel = VisualTreeHelper.GetChild(m_Page,0) as Panel;
			m_APIManager = apiManager;
			m_APIManager.RegisterManagedAPI("s3eKeyboard", this);
			m_Native = new s3eKeyboardNativeInterface();
			m_APIManager.RegisterNativeAPI("s3eKeyboard", m_Native);
			m_Shim = new s3eKeyboardShim();
			m_Shim.Init(this);
			m_Page.BackKeyPress += OnBackButtonPressed;
		
			CameraButtons.ShutterKeyPressed += OnShutterKeyPressed;
			CameraButtons.ShutterKeyReleased += OnShutterKeyReleased;

			//Create a textbox for input, since it has the auto complete and correction stuff
			m_OSKeyboardInput = new TextBox();
			m_OSKeyboardInput.Visibility = Visibility.Visible;
			m_OSKeyboardInput.AcceptsReturn = true;
			m_OSKeyboardInput.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
			//Make it small, we don't want it visible but it has to have some weight to 
			//accept key presses
			m_OSKeyboardInput.Height = 1.0;
			m_OSKeyboardInput.Width = 1.0;
			m_OSKeyboardInput.KeyUp += OnKeyUp;
			m_OSKeyboardInput.KeyDown += OnKeyDown;
			m_OSKeyboardInput.LostFocus += OnTextLostFocus;
	
		}


		public void OnBackButtonPressed(object sender, CancelEventArgs args)
		{
			// Cancelling stops the platform's default back handling, so the press reaches the
			// engine only as a down followed at once by an up of the same code.
			args.Cancel = true;
			m_Native.s3eKeyboardSetState(126, true);
			m_Native.s3eKeyboardSetState(126, false);
		}

		private void OnShutterKeyPressed(object sender, EventArgs e)
		{
			// Press and release arrive as separate events and drive one held state for the same
			// code.
			m_Native.s3eKeyboardSetState(82, true);
		}

		private void OnShutterKeyReleased(object sender, EventArgs e)
		{
			m_Native.s3eKeyboardSetState(82, false);
		}

		private void OnKeyUp(object sender, KeyEventArgs e)
		{
			//KeyDown and KeyUp seem to always need the handled flag otherwise special keys
			//capture their input

			e.Handled = true;

			char keyChar = (char)0;
			// An empty box means the key typed no character.
			if (m_OSKeyboardInput.Text == "")
			{
				//Some keys don't result in entering text so can only be regcognised in 
				//OnKeyDown()
				if (KeyToS3EKeyEnum(e.Key) == s3e_native.s3eKeyEnum.s3eKeyBackspace)
				{
					keyChar = '\b';
				}
			}
			else
			{
				// Only the first character is forwarded, and the box is cleared so the next key up
				// sees just its own input.
				keyChar = m_OSKeyboardInput.Text[0];
				m_OSKeyboardInput.Text = "";
				// Return is turned into '\n' so the engine gets a newline and CharToS3EKeyEnum
				// maps it to Enter.
				if (keyChar == '\r')
					keyChar = '\n';
			}

			if (keyChar != (char) 0)
			{
				m_Native.s3eKeyboardAddNativeChar(keyChar);
			}

			s3eKeyEnum key = KeyToS3EKeyEnum(e.Key);
			// Keys without a direct mapping fall back to the typed character, so a '#' typed into
			// the box releases s3eKeyHash.
			if (key == s3eKeyEnum.s3eKeyFirst)
			{
				key = CharToS3EKeyEnum(keyChar);
			}
			// When neither mapping matches, a release of s3eKeyFirst is still sent.
			m_Native.s3eKeyboardSetState((int)key, false);
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			s3eKeyEnum key = KeyToS3EKeyEnum(e.Key);
			if (key==s3eKeyEnum.s3eKeyFirst)
			{
				// The platform key code, read as a character, is the second fallback, and the box
				// text is the third.
				key = CharToS3EKeyEnum((char)e.PlatformKeyCode);
			}

			if (key == s3eKeyEnum.s3eKeyFirst && m_OSKeyboardInput.Text != "")
			{
				key = CharToS3EKeyEnum(m_OSKeyboardInput.Text[0]);
			}
			m_Native.s3eKeyboardSetState((int)key, true);
		}

		void OnTextLostFocus(object sender, RoutedEventArgs e)
		{
			// While the keyboard is meant to be shown, focus is pulled back so the OS keyboard
			// stays open.
			if(m_OSKeyboardVisible)
				m_OSKeyboardInput.Focus();
		}


		public void ShowVirtualKeyboard()
		{
			if(m_OSKeyboardVisible)
				return;
			
			// The flag changes at once on the calling thread while the UI work is queued, so a
			// repeated call made before the queued work runs still returns early.
			m_OSKeyboardVisible = true;

			m_Page.Dispatcher.BeginInvoke(() =>
				{

					// Captured on the UI thread before the box takes focus.
					m_OSKeyboardPrevFocus = FocusManager.GetFocusedElement();
					m_MainPanel.Children.Add(m_OSKeyboardInput);
					// Starting empty keeps OnKeyUp from forwarding leftover text.
					m_OSKeyboardInput.Text = "";
					m_OSKeyboardInput.Focus();
				});
		}

		public void HideVirtualKeyboard()
		{
			if (!m_OSKeyboardVisible)
				return;
			
			// Cleared before the queued work so the lost-focus handler, which fires when focus
			// moves back, does not refocus the box.
			m_OSKeyboardVisible = false;

			m_Page.Dispatcher.BeginInvoke(() =>
				{
					if(m_OSKeyboardPrevFocus!=null)
						(m_OSKeyboardPrevFocus as Control).Focus();
					m_MainPanel.Children.Remove(m_OSKeyboardInput);
				});
		}

		public static s3e_native.s3eKeyEnum KeyToS3EKeyEnum(Key key)
		{
			switch (key)
			{
				case Key.None:
					// s3eKeyFirst is the no-mapping result that callers test for before falling
					// back to character mapping.
					return s3eKeyEnum.s3eKeyFirst;
				
				case Key.Back:
					return s3eKeyEnum.s3eKeyBackspace;

				case Key.Tab:
					return s3eKeyEnum.s3eKeyTab;

				case Key.Enter:
					return s3eKeyEnum.s3eKeyEnter;

				case Key.Shift:
					return s3eKeyEnum.s3eKeyLeftShift;

				case Key.Ctrl:
					return s3eKeyEnum.s3eKeyLeftControl;

				case Key.Alt:
					return s3eKeyEnum.s3eKeyLeftAlt;

				case Key.CapsLock:
					return s3eKeyEnum.s3eKeyCapsLock;

				case Key.Escape:
					return s3eKeyEnum.s3eKeyEsc;

				case Key.Space:
					return s3eKeyEnum.s3eKeySpace;

				case Key.PageUp:
					return s3eKeyEnum.s3eKeyPageUp;

				case Key.PageDown:
					return s3eKeyEnum.s3eKeyPageDown;

				case Key.End:
					return s3eKeyEnum.s3eKeyEnd;

				case Key.Home:
					return s3eKeyEnum.s3eKeyHome;

				case Key.Left:
					return s3eKeyEnum.s3eKeyLeft;

				case Key.Up:
					return s3eKeyEnum.s3eKeyUp;

				case Key.Right:
					return s3eKeyEnum.s3eKeyRight;

				case Key.Down:
					return s3eKeyEnum.s3eKeyDown;

				case Key.Insert:
					return s3eKeyEnum.s3eKeyInsert;

				case Key.Delete:
					return s3eKeyEnum.s3eKeyDelete;

				//Keys 0-9
				case Key.D0:
					return s3eKeyEnum.s3eKey0;

				case Key.D1:
					return s3eKeyEnum.s3eKey1;

				case Key.D2:
					return s3eKeyEnum.s3eKey2;

				case Key.D3:
					return s3eKeyEnum.s3eKey3;

				case Key.D4:
					return s3eKeyEnum.s3eKey4;

				case Key.D5:
					return s3eKeyEnum.s3eKey5;

				case Key.D6:
					return s3eKeyEnum.s3eKey6;

				case Key.D7:
					return s3eKeyEnum.s3eKey7;

				case Key.D8:
					return s3eKeyEnum.s3eKey8;

				case Key.D9:
					return s3eKeyEnum.s3eKey9;

				//Keys A-Z
				case Key.A:
					return s3eKeyEnum.s3eKeyA;

				case Key.B:
					return s3eKeyEnum.s3eKeyB;

				case Key.C:
					return s3eKeyEnum.s3eKeyC;

				case Key.D:
					return s3eKeyEnum.s3eKeyD;

				case Key.E:
					return s3eKeyEnum.s3eKeyE;

				case Key.F:
					return s3eKeyEnum.s3eKeyF;

				case Key.G:
					return s3eKeyEnum.s3eKeyG;

				case Key.H:
					return s3eKeyEnum.s3eKeyH;

				case Key.I:
					return s3eKeyEnum.s3eKeyI;

				case Key.J:
					return s3eKeyEnum.s3eKeyJ;

				case Key.K:
					return s3eKeyEnum.s3eKeyK;

				case Key.L:
					return s3eKeyEnum.s3eKeyL;

				case Key.M:
					return s3eKeyEnum.s3eKeyM;

				case Key.N:
					return s3eKeyEnum.s3eKeyN;

				case Key.O:
					return s3eKeyEnum.s3eKeyO;

				case Key.P:
					return s3eKeyEnum.s3eKeyP;

				case Key.Q:
					return s3eKeyEnum.s3eKeyQ;

				case Key.R:
					return s3eKeyEnum.s3eKeyR;

				case Key.S:
					return s3eKeyEnum.s3eKeyS;

				case Key.T:
					return s3eKeyEnum.s3eKeyT;

				case Key.U:
					return s3eKeyEnum.s3eKeyU;

				case Key.V:
					return s3eKeyEnum.s3eKeyV;

				case Key.W:
					return s3eKeyEnum.s3eKeyW;

				case Key.X:
					return s3eKeyEnum.s3eKeyX;

				case Key.Y:
					return s3eKeyEnum.s3eKeyY;

				case Key.Z:
					return s3eKeyEnum.s3eKeyZ;


				case Key.NumPad0:
					return s3eKeyEnum.s3eKeyNP0;
				case Key.NumPad1:
					return s3eKeyEnum.s3eKeyNP1;
				case Key.NumPad2:
					return s3eKeyEnum.s3eKeyNP2;
				case Key.NumPad3:
					return s3eKeyEnum.s3eKeyNP3;
				case Key.NumPad4:
					return s3eKeyEnum.s3eKeyNP4;
				case Key.NumPad5:
					return s3eKeyEnum.s3eKeyNP5;
				case Key.NumPad6:
					return s3eKeyEnum.s3eKeyNP6;
				case Key.NumPad7:
					return s3eKeyEnum.s3eKeyNP7;
				case Key.NumPad8:
					return s3eKeyEnum.s3eKeyNP8;
				case Key.NumPad9:
					return s3eKeyEnum.s3eKeyNP9;
				
				case Key.Multiply:
					return s3eKeyEnum.s3eKeyStar;
				
				case Key.Add:
					return s3eKeyEnum.s3eKeyAdd;
				
				case Key.Subtract:
					return s3eKeyEnum.s3eKeyDash;
				
				case Key.Decimal:
					return s3eKeyEnum.s3eKeyDot;
				
				case Key.Divide:
					return s3eKeyEnum.s3eKeyFSlash;

				case Key.F1:
					return s3eKeyEnum.s3eKeyF1;

				case Key.F2:
					return s3eKeyEnum.s3eKeyF2;

				case Key.F3:
					return s3eKeyEnum.s3eKeyF3;

				case Key.F4:
					return s3eKeyEnum.s3eKeyF4;

				case Key.F5:
					return s3eKeyEnum.s3eKeyF5;

				case Key.F6:
					return s3eKeyEnum.s3eKeyF6;

				case Key.F7:
					return s3eKeyEnum.s3eKeyF7;

				case Key.F8:
					return s3eKeyEnum.s3eKeyF8;

				case Key.F9:
					return s3eKeyEnum.s3eKeyF9;

				case Key.F10:
					return s3eKeyEnum.s3eKeyF10;

				case Key.F11:
					return s3eKeyEnum.s3eKeyF11;

				case Key.F12:
					return s3eKeyEnum.s3eKeyF12;

				default:
					// Keys not listed here return s3eKeyFirst.
					return s3eKeyEnum.s3eKeyFirst;
			}
		}

		public static s3e_native.s3eKeyEnum CharToS3EKeyEnum(char ch)
		{
			switch (ch)
			{
				// Default only breaks out, so the range checks below handle characters not listed.
				default:
				    break;

				case '\b': //Backspace
					return s3eKeyEnum.s3eKeyBackspace;

				case '\t': //Tab
					return s3eKeyEnum.s3eKeyTab;

				case '\n':
					return s3eKeyEnum.s3eKeyEnter;

				case ' ':
					return s3eKeyEnum.s3eKeySpace;
					
				case '+':
					return s3eKeyEnum.s3eKeyAdd;

				case '#':
					return s3eKeyEnum.s3eKeyHash;
					
				case '*':
					return s3eKeyEnum.s3eKeyStar;
					
				case ',':
					return s3eKeyEnum.s3eKeyComma;
					
				case '.':
					return s3eKeyEnum.s3eKeyDot;
				
				case '/':
					return s3eKeyEnum.s3eKeyFSlash;
					
				case '-':
					return s3eKeyEnum.s3eKeyDash;
				
				case '\'':
					return s3eKeyEnum.s3eKeyApostrophe;
				
				case ';':
					return s3eKeyEnum.s3eKeySemiColon;
				
				case '=':
					return s3eKeyEnum.s3eKeyEqual;
				
				case '[':
					return s3eKeyEnum.s3eKeyLeftSquare;

				case '\\':
					return s3eKeyEnum.s3eKeyBSlash;
				
				case ']':
					return s3eKeyEnum.s3eKeyRightSquare;
				
				case '`':
					return s3eKeyEnum.s3eKeyTilde;

				case '@':
					return s3eKeyEnum.s3eKeyAt;
			}

			if ('0' <= ch && ch <= '9')
			{
				// Digits rely on s3eKeyEnum holding them as consecutive values, so '7' gives
				// s3eKey0 + 7.
				return s3eKeyEnum.s3eKey0 + (ch - '0');
			}

			if ('A' <= ch && ch <= 'Z')
			{
				return s3eKeyEnum.s3eKeyA + (ch - 'A');
			}

			if ('a' <= ch && ch <= 'z')
			{
				// Lowercase maps to the same key as uppercase, so 'c' and 'C' both give s3eKeyA +
				// 2 and case is lost.
				return s3eKeyEnum.s3eKeyA + (ch - 'a');
			}

			// Anything else, including '\r' and '\0', gives s3eKeyFirst.
			return s3eKeyEnum.s3eKeyFirst;
		}
		

	}
}
