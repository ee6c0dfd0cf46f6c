/*
 * Drives the app end to end: each test hands Phone.Run a script of semicolon-separated steps, each
 * either a service call (service, method, arguments) or a phone event such as screen, touch,
 * rotate, type, tap or wait, and gets back the printed output. That output mixes the app's replies
 * as "Service.Method -> result", out parameters on indented lines, "native ..." lines that the
 * stub engine prints for each call the app makes into it, and "phone:" lines. Phone.Shows is given
 * the output and the lines expected in it, and extra Assert calls check counts and lines that must
 * be missing. Tests that need files make a fresh home with Phone.NewHome and pass it to Run. Sizes
 * follow the first test: a 480x800 window drawn at 768x1280, so engine pixels are page units times
 * 1.6.
 */
using s3e_native;

namespace Evnoren.App.Tests
{
    /// <summary>One test a job of shared/JOBS.md, through the app as the phone host starts it.</summary>
    public class JobTests
    {
        [Fact]
        public void StartGivesTheDrawingSurfaceItsSizesAndClosingReachesTheEngine()
        {
            // The host sets the window to 480x800 and both resolutions to 768x1280 before the
            // first screen dump; with device listeners set up, the end of the run reaches the
            // engine as FireCallback 2 0.
            Phone.Shows(Phone.Run("screen; s3eDevice SetupListeners"),
                "native Direct3DInterop.WindowBounds 480x800", "native Direct3DInterop.NativeResolution 768x1280", "native Direct3DInterop.RenderResolution 768x1280",
                "phone: screen PortraitUp, idle detection Enabled", "  MainPage 480x800", "    DrawingSurfaceBackgroundGrid DrawingSurface 480x800",
                "native s3eDevice.FireCallback 2 0");
        }

        [Fact]
        public void ListedExtensionsLoadAndAMissingOneOnlyShowsItsMessage()
        {
            // Builds a private install from every file of the normal one plus XManaged.dll. The
            // manifest's parts list then gains a YManaged part whose file is never copied, an
            // XManaged part and a second XManaged part without a Source.
            string install = Phone.NewHome();
            foreach (string file in Directory.GetFiles(Phone.Install))
                File.Copy(file, Path.Combine(install, Path.GetFileName(file)));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "XManaged.dll"), Path.Combine(install, "XManaged.dll"));
            string manifest = Path.Combine(install, "AppManifest.xaml");
            File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("<Deployment.Parts>",
                "<Deployment.Parts><AssemblyPart x:Name=\"YManaged\" Source=\"YManaged.dll\"/><AssemblyPart x:Name=\"XManaged\" Source=\"XManaged.dll\"/><AssemblyPart x:Name=\"XManaged\"/>"));

            // YManaged cannot load, so only its message box shows. XManaged's registration is
            // tried twice and returns False both times, yet its message box must appear once, and
            // the Renderer still answers afterwards.
            string o = Phone.Run("Renderer GetWidth", install: install);
            Phone.Shows(o, "phone: message box: Assembly 'YManaged' failed to load!", "XManaged registers s3eDevice: False",
                "XManaged registers s3eDevice: False", "phone: message box: Class 'XManaged.XManaged' can't register itself!", "Renderer.GetWidth -> 768");
            Assert.Single(o.Split('\n'), l => l.Contains("can't register itself"));
        }

        [Fact]
        public void OrientationLockTurnsThePageAndTheEngineHearsIt()
        {
            // GetWidth and GetHeight give the 768x1280 render size. SetSupportedOrientation 2
            // turns the page to LandscapeLeft and tells the engine; the later rotation to
            // PortraitUp is refused, LandscapeRight is accepted, and GetOrientation follows each
            // accepted turn.
            Phone.Shows(Phone.Run("Renderer GetWidth; Renderer GetHeight; Renderer SetSupportedOrientation 2; Renderer GetOrientation; rotate PortraitUp; rotate LandscapeRight; Renderer GetOrientation"),
                "Renderer.GetWidth -> 768", "Renderer.GetHeight -> 1280",
                "native Renderer.PageOrientationChanged LandscapeLeft", "Renderer.GetOrientation -> LandscapeLeft",
                "phone: the page does not turn to PortraitUp", "native Renderer.PageOrientationChanged LandscapeRight", "Renderer.GetOrientation -> LandscapeRight");
        }

        [Fact]
        public void AssertDialogReturnsTheButtonTapped()
        {
            // The message and an Ignore button appear in a popup; tapping Ignore makes
            // ShowAssertDialog return 2.
            Phone.Shows(Phone.Run("s3eDebug ShowAssertDialog \"it broke\" 2; screen; tap Ignore"),
                "  popup rotated 0", "        TextBlock ErrorText \"it broke\" 480x800", "          Button btnIgnore \"Ignore\" 480x800", "s3eDebug.ShowAssertDialog -> 2");
        }

        [Fact]
        public void DevicePropertiesAndEventsReachTheEngine()
        {
            // String property 0 gives WP8 and int 28 gives this machine's processor count. After
            // SetupListeners a switch to battery reaches the engine as FireCallback 20 0, property
            // 102 reads 14 on LTE, and BackLightOn and BackLightOff show as idle detection
            // Disabled and then Enabled.
            Phone.Shows(Phone.Run("s3eDevice GetDevicePropertyString 0; s3eDevice GetDevicePropertyInt 28; s3eDevice SetupListeners; power battery; " +
                "network gsm Cellular_LTE; s3eDevice GetDevicePropertyInt 102; s3eDevice BackLightOn; screen; s3eDevice BackLightOff; screen"),
                "s3eDevice.GetDevicePropertyString -> WP8", "s3eDevice.GetDevicePropertyInt -> " + Environment.ProcessorCount,
                "native s3eDevice.FireCallback 20 0", "s3eDevice.GetDevicePropertyInt -> 14",
                "phone: screen PortraitUp, idle detection Disabled", "phone: screen PortraitUp, idle detection Enabled", "native s3eDevice.FireCallback 2 0");
        }

        [Fact]
        public void TouchesReachTheEngineInPixelsWhileListening()
        {
            // Only touches between SetupListeners and RemoveListeners reach the engine, times 1.6
            // and rounded down: 100,200 gives 160,320; 10.9,20 gives 17.44,32, then 17,32; 101,201
            // gives 161.6,321.6, then 161,321.
            string o = Phone.Run("touch 1 down 10 10; s3ePointer SetupListeners; touch 1 down 100 200; touch 2 move 10.9 20; touch 1 up 101 201; s3ePointer RemoveListeners; touch 1 down 5 5");
            Phone.Shows(o, "native s3ePointer.s3ePointerUpdate 1 S3E_POINTER_UPDATE_PRESSED 160 320", "native s3ePointer.s3ePointerUpdate 2 S3E_POINTER_UPDATE_MOTION 17 32",
                "native s3ePointer.s3ePointerUpdate 1 S3E_POINTER_UPDATE_RELEASED 161 321");
            // Exactly three updates: the touch before SetupListeners and the one after
            // RemoveListeners are dropped.
            Assert.Equal(3, o.Split("s3ePointerUpdate").Length - 1);
        }

        [Fact]
        public void AccelerometerReadingsReachTheEngineInThousandthsOfG()
        {
            // A second Start or Stop in a row returns false. A reading in g is multiplied by 1000
            // and cut to an integer: 0.9876 gives 987.6, then 987; -0.5 gives -500; 1 gives 1000.
            string o = Phone.Run("s3eAccelerometer s3eAccelerometerStart; s3eAccelerometer s3eAccelerometerStart; accel 0.9876 -0.5 1; " +
                "s3eAccelerometer s3eAccelerometerStop; s3eAccelerometer s3eAccelerometerStop; accel 1 1 1");
            Phone.Shows(o, "s3eAccelerometer.s3eAccelerometerStart -> true", "s3eAccelerometer.s3eAccelerometerStart -> false",
                "native s3eAccelerometer.s3eAccelerometerSetValues 987 -500 1000", "s3eAccelerometer.s3eAccelerometerStop -> true", "s3eAccelerometer.s3eAccelerometerStop -> false");
            // The reading taken after Stop must not be forwarded.
            Assert.DoesNotContain("SetValues 1000 1000 1000", o);
        }

        [Fact]
        public void KeysAndTypedTextReachTheEngine()
        {
            // Builds the expected SetState line from an enum member's numeric value, so typed
            // characters are checked against s3eKeyEnum.
            string State(s3eKeyEnum key, bool down) => "native s3eKeyboard.s3eKeyboardSetState " + (int)key + (down ? " true" : " false");
            // Back and the camera shutter go out as raw codes 126 and 82. Each character typed
            // while the keyboard shows is sent as press, character, release, with \n as Enter and
            // \b as Backspace. Text typed after HideVirtualKeyboard is dropped.
            string o = Phone.Run("back; shutter down; shutter up; s3eKeyboard ShowVirtualKeyboard; type a\\n\\b; s3eKeyboard HideVirtualKeyboard; type b");
            Phone.Shows(o, "native s3eKeyboard.s3eKeyboardSetState 126 true", "native s3eKeyboard.s3eKeyboardSetState 126 false",
                "native s3eKeyboard.s3eKeyboardSetState 82 true", "native s3eKeyboard.s3eKeyboardSetState 82 false",
                State(s3eKeyEnum.s3eKeyA, true), "native s3eKeyboard.s3eKeyboardAddNativeChar a", State(s3eKeyEnum.s3eKeyA, false),
                State(s3eKeyEnum.s3eKeyEnter, true), "native s3eKeyboard.s3eKeyboardAddNativeChar \\n", State(s3eKeyEnum.s3eKeyEnter, false),
                State(s3eKeyEnum.s3eKeyBackspace, true), "native s3eKeyboard.s3eKeyboardAddNativeChar \\b", State(s3eKeyEnum.s3eKeyBackspace, false));
            Assert.DoesNotContain("AddNativeChar b", o);
            // Back is handled as a key, so the app must not leave.
            Assert.DoesNotContain("back leaves the app", o);
        }

        [Fact]
        public void RunOnUIThreadRunsThereAndWaitsUnlessAsync()
        {
            // Both the waiting call and the async one must run the runnable on the thread named
            // UI, which is why its line is counted twice.
            string o = Phone.Run("s3eThread RunOnUIThread false; s3eThread RunOnUIThread true");
            Phone.Shows(o, "runnable ran on thread UI", "s3eThread.RunOnUIThread -> done");
            Assert.Equal(2, o.Split("runnable ran on thread UI\n").Length - 1);
        }

        [Fact]
        public void VideoPlaysPausesResumesAndStops()
        {
            string home = Phone.NewHome(), movie = Path.Combine(home, "movie.mp4");
            File.WriteAllBytes(movie, new byte[100]);
            // Engine coordinates are divided by 1.6 onto the 480x800 page. Play at 160,320, size
            // 480x640, shows 300x400 at 100,200; the 160x160 play shows 100x100; PlayJPEG at
            // 16,32, size 160x320, shows 100x200 at 10,20. NotifyResize 768 1280 stretches the
            // playing video to 480x800. GetStatus reads 2 while paused, 1 once resumed and 0 after
            // Stop, when the video is gone from the tree.
            string o = Phone.Run($"s3eVideo Play {movie} 1 160 320 480 640 255; screen; wait 150; s3eVideo GetPosition; s3eVideo Pause; s3eVideo GetStatus; s3eVideo Resume; s3eVideo GetStatus; " +
                $"s3eVideo SetVolume 51; s3eVideo GetVolume; s3eVideo SaveState; s3eVideo NotifyResize 768 1280; screen; s3eVideo Play {movie} 1 0 0 160 160 255; screen; s3eVideo Stop; s3eVideo GetStatus; screen; s3eVideo PlayJPEG {movie} 16 32 160 320; screen", home);
            Phone.Shows(o, "s3eVideo.Play -> true", $"        VideoElement Playing file://{movie} 300x400 at 100,200", "s3eVideo.Pause -> true", "s3eVideo.GetStatus -> 2",
                "s3eVideo.GetStatus -> 1", "s3eVideo.GetVolume -> 51", $"        VideoElement Playing file://{movie} 480x800",
                $"    DrawingSurfaceBackgroundGrid DrawingSurface 480x800\n      Canvas 480x800\n        VideoElement Playing file://{movie} 100x100\ns3eVideo.Stop -> true", "s3eVideo.GetStatus -> 0",
                "    DrawingSurfaceBackgroundGrid DrawingSurface 480x800\ns3eVideo.PlayJPEG -> true", $"        Image file://{movie} 100x200 at 10,20");
            // After the 150 ms wait the position must be a positive number.
            Assert.Matches("GetPosition -> [1-9][0-9]*\n", o);
        }

        [Fact]
        public void ClipboardGetsTheText()
        {
            Phone.Shows(Phone.Run("s3eClipboard SetText \"hello world\"; clipboard"), "s3eClipboard.SetText -> true", "phone: clipboard: hello world");
        }

        [Fact]
        public void ReadStringShowsTheDialogAndReturnsTheEntry()
        {
            // Bob is the default entry, so typing "by" gives Bobby on OK. Flag 1 shows a password
            // box with two stars for pw and collapses the text box, and Cancel returns false with
            // an empty result.
            string o = Phone.Run("s3eOSReadString s3eOSReadStringUTF8_managed \"Your name?\" Bob 0; screen; type by; tap OK; " +
                "s3eOSReadString s3eOSReadStringUTF8_managed \"Secret?\" pw 1; screen; tap Cancel; screen");
            Phone.Shows(o,
                "          TextBlock PromptText \"Your name?\" 480x800", "          TextBox EntryText \"Bob\" 480x800", "s3eOSReadString.s3eOSReadStringUTF8_managed -> true", "  result = Bobby",
                "          TextBox EntryText \"\" 480x800 collapsed", "          PasswordBox EntryPassword \"**\" 480x800", "s3eOSReadString.s3eOSReadStringUTF8_managed -> false", "  result = ");
            // After Cancel the last screen dump must end at the drawing surface, so the dialog has
            // closed.
            Assert.EndsWith("    DrawingSurfaceBackgroundGrid DrawingSurface 480x800\n", o);
        }

        [Fact]
        public void CameraPreviewFramesReachTheEngine()
        {
            // Property 0 reads 1 before start. Each preview frame hands the engine an int buffer
            // of 640*480 = 307200 entries, printed by its length, and the last value changes from
            // 1 to 3 once property 7 is set to 1. Property 1 reads 1 while running and 0 after
            // stop.
            string o = Phone.Run("s3eCamera s3eCameraGetInt_managed 0; s3eCamera s3eCameraStart_managed 0 0 0; wait 150; s3eCamera s3eCameraGetInt_managed 1; " +
                "s3eCamera s3eCameraSetInt_managed 7 1; wait 150; s3eCamera s3eCameraGetInt_managed 7; s3eCamera s3eCameraStop_managed; s3eCamera s3eCameraGetInt_managed 1");
            Phone.Shows(o, "s3eCamera.s3eCameraGetInt_managed -> 1", "s3eCamera.s3eCameraStart_managed -> 0", "native s3eCamera.s3eCameraPreviewCallback 307200 640 480 1",
                "s3eCamera.s3eCameraGetInt_managed -> 1", "s3eCamera.s3eCameraSetInt_managed -> 1", "native s3eCamera.s3eCameraPreviewCallback 307200 640 480 3",
                "s3eCamera.s3eCameraGetInt_managed -> 1", "s3eCamera.s3eCameraStop_managed -> 0", "s3eCamera.s3eCameraGetInt_managed -> 0");
        }

        [Fact]
        public void CameraCaptureSavesTheShotOrHandsItsBytes()
        {
            string home = Phone.NewHome(), photo = Path.Combine(home, "photo.jpg");
            // Nine bytes, so the buffer line shows the count 9 and only the first eight bytes in
            // hex.
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 5 });
            // The first capture is saved as IMAGE_0.jpg. A cancelled capture and a request for
            // format 2 both return false.
            Phone.Shows(Phone.Run($"s3eCameraCapture s3eCameraCaptureInit_managed; s3eCameraCapture s3eCameraCaptureToFile_managed 1; photo {photo}; " +
                $"s3eCameraCapture s3eCameraCaptureToBuffer_managed 1; photo {photo}; s3eCameraCapture s3eCameraCaptureToFile_managed 1; cancel; s3eCameraCapture s3eCameraCaptureToFile_managed 2", home),
                "s3eCameraCapture.s3eCameraCaptureToFile_managed -> true", "  fileName = IMAGE_0.jpg",
                "s3eCameraCapture.s3eCameraCaptureToBuffer_managed -> true", "  buffer = 9 bytes FF-D8-FF-E0-01-02-03-04",
                "s3eCameraCapture.s3eCameraCaptureToFile_managed -> false", "s3eCameraCapture.s3eCameraCaptureToFile_managed -> false");
            // Only the first capture may leave a file.
            Assert.Single(Directory.GetFiles(home, "IMAGE_0.jpg", SearchOption.AllDirectories));
        }

        [Fact]
        public void ImagePickerCopiesReadsAndSavesPhotos()
        {
            string home = Phone.NewHome(), photo = Path.Combine(home, "photo.jpg");
            File.WriteAllBytes(photo, new byte[] { 1, 2, 3 });
            // Picking to a file path hands the engine format 7, no bytes and a copied name
            // starting TMP1_. Picking to a buffer hands format 1 and the three bytes with an empty
            // name. A cancelled pick returns 1001, and saving to the gallery returns 0.
            string o = Phone.Run($"s3eImagePicker s3eImagePickerInit_managed; s3eImagePicker s3eImagePickerToFilePath_managed 1 1; photo {photo}; " +
                $"s3eImagePicker s3eImagePickerToBuffer_managed 1 1; photo {photo}; s3eImagePicker s3eImagePickerToBuffer_managed 1 1; cancel; " +
                $"s3eImagePicker s3eImagePickerSaveToGallery_managed 1 @{photo} \"\"", home);
            Phone.Shows(o, "s3eImagePicker.s3eImagePickerToFilePath_managed -> 0", "native s3eImagePicker.AddResult 1 3 ", "s3eImagePicker.s3eImagePickerToBuffer_managed -> 0",
                "s3eImagePicker.s3eImagePickerToBuffer_managed -> 1001", "s3eImagePicker.s3eImagePickerSaveToGallery_managed -> 0");
            Assert.Matches("native s3eImagePicker.AddResult 7 0 TMP1_[-_0-9]+_photo.jpg\n", o);
            Assert.Single(Directory.GetFiles(home, "TMP1_*_photo.jpg", SearchOption.AllDirectories));
            // The gallery copy under MediaLibrary must hold the photo's bytes.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Directory.GetFiles(Path.Combine(home, "MediaLibrary")).Single()));
        }

        [Fact]
        public void SoundRecordingHandsBuffersToTheEngine()
        {
            string home = Phone.NewHome(), sound = Path.Combine(home, "sound.pcm");
            // The 6400-byte microphone source reaches the engine in 3200-byte buffers at 16000,
            // each logged with its length and count. Stop before Start and a second Stop return
            // false.
            File.WriteAllBytes(sound, new byte[6400]);
            Phone.Shows(Phone.Run($"s3eSoundRecord s3eSoundRecordStop_managed; mic {sound}; s3eSoundRecord s3eSoundRecordStart_managed; wait 350; " +
                "s3eSoundRecord s3eSoundRecordStop_managed; s3eSoundRecord s3eSoundRecordStop_managed", home),
                "s3eSoundRecord.s3eSoundRecordStop_managed -> false", "s3eSoundRecord.s3eSoundRecordStart_managed -> true",
                "native s3eSoundRecord.s3eSoundRecord_recordAudio 3200 3200 16000", "s3eSoundRecord.s3eSoundRecordStop_managed -> true", "s3eSoundRecord.s3eSoundRecordStop_managed -> false");
        }

        [Fact]
        public void StoreIsUnpaidOpensTheMarketplaceAndParsesReceipts()
        {
            string home = Phone.NewHome(), receipt = Path.Combine(home, "receipt.xml");
            // ProductType Durable must reach the data as 1, while every other attribute is copied
            // as written and printed through CProductReceiptDataRT.ToString.
            File.WriteAllText(receipt, "<Receipt CertificateId=\"C1\" xmlns=\"http://schemas.microsoft.com/windows/2012/store/receipt\"><ProductReceipt Id=\"I1\" AppId=\"A1\" " +
                "ProductId=\"Gold\" PurchasePrice=\"$1\" PurchaseDate=\"2026-12-01\" PublisherUserId=\"U1\" PublisherDeviceId=\"D1\" MicrosoftProductId=\"M1\" ProductType=\"Durable\"/></Receipt>");
            Phone.Shows(Phone.Run($"s3eWindowsStoreBilling IsTrial; s3eWindowsStoreBilling BuyFull; s3eWindowsStoreBilling ParseReceiptXML @{receipt}", home),
                "s3eWindowsStoreBilling.IsTrial -> true", "phone: marketplace detail page", "s3eWindowsStoreBilling.ParseReceiptXML -> 0",
                "  data = CertificateId=C1 Id=I1 AppId=A1 ProductId=Gold PurchasePrice=$1 PurchaseDate=2026-12-01 PublisherUserId=U1 PublisherDeviceId=D1 MicrosoftProductId=M1 ProductType=1");
        }
    }
}
