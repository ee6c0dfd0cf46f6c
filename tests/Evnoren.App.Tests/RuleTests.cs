/*
 * Each test starts the phone host with one script of engine calls and user events, because
 * Phone.Run turns every '; ' into a line break, and then checks the printed lines in order. Tests
 * that read or keep files make a home folder first and pass it to each run. Results print as
 * 'API.Method -> value', out values as indented 'name = value' lines, and refused user events as
 * 'phone:' lines.
 */
namespace Evnoren.App.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on, through the app as the phone host starts it.</summary>
    public class RuleTests
    {
        [Fact]
        public void DevicePropertyIdsGiveTheirValuesAndUnknownIdsGiveEmptyOrMinusOne()
        {
            string o = Phone.Run("s3eDevice GetDevicePropertyString 2; s3eDevice GetDevicePropertyString 25; s3eDevice GetDevicePropertyString 31; s3eDevice GetDevicePropertyString 99; " +
                "s3eDevice GetDevicePropertyInt 12; s3eDevice GetDevicePropertyInt 13; s3eDevice GetDevicePropertyInt 29; s3eDevice GetDevicePropertyInt 30; s3eDevice GetDevicePropertyInt 99");
            Version os = Environment.OSVersion.Version;
            Phone.Shows(o, "s3eDevice.GetDevicePropertyString -> " + Environment.MachineName, "s3eDevice.GetDevicePropertyString -> TODO", "s3eDevice.GetDevicePropertyString -> ",
                "s3eDevice.GetDevicePropertyInt -> 1", "s3eDevice.GetDevicePropertyInt -> " + (os.Major << 16 | os.Minor), "s3eDevice.GetDevicePropertyInt -> -1");
            // One string id gives twenty upper-case hex bytes joined by dashes.
            Assert.Matches("GetDevicePropertyString -> ([0-9A-F]{2}-){19}[0-9A-F]{2}\n", o);
            // Ids 29 and 30, read just before 99, must each give a positive number with no leading
            // zero.
            Assert.Matches("GetDevicePropertyInt -> [1-9][0-9]*\ns3eDevice.GetDevicePropertyInt -> [1-9][0-9]*\ns3eDevice.GetDevicePropertyInt -> -1\n", o);
        }

        [Fact]
        public void NetworkTypesAndCellularSubtypesMapToEngineTypes()
        {
            string[] networks = { "wifi", "ethernet", "gsm Cellular_3G", "gsm Cellular_EDGE", "cdma Cellular_1XRTT", "cdma Cellular_EVDO", "gsm Cellular_HSPA", "gsm WiFi", "gsm Unknown", "none" };
            string o = Phone.Run("s3eDevice SetupListeners; " + string.Join("; ", networks.Select(n => "network " + n + "; s3eDevice GetDevicePropertyInt 102")) + "; s3eDevice GetDevicePropertyInt 101");
            // Each network event is followed by a read of id 102, so the values pair with the
            // list: wifi 3, ethernet 2, each cellular subtype its own type, gsm reporting WiFi 3,
            // an unknown subtype 1 and none 0. The last 0 is id 101.
            Phone.Shows(o, new[] { 3, 2, 5, 11, 7, 6, 8, 3, 1, 0, 0 }.Select(t => "s3eDevice.GetDevicePropertyInt -> " + t).ToArray());
        }

        [Fact]
        public void AssertDialogShowsTheButtonsOfItsTypeTurnedWithTheLandscapePage()
        {
            // Type 0 collapses Stop, so tapping it is refused and Continue answers 0. Type 1 shows
            // Stop, which answers 1, and Ignore stays collapsed for both types. The popup is
            // turned 90 under orientation value 2, and -90 once value 0 frees the page and it is
            // rotated to LandscapeRight.
            string o = Phone.Run("s3eDebug ShowAssertDialog a 0; screen; tap Stop; tap Continue; Renderer SetSupportedOrientation 2; s3eDebug ShowAssertDialog b 1; screen; tap Stop; " +
                "Renderer SetSupportedOrientation 0; rotate LandscapeRight; s3eDebug ShowAssertDialog c 1; screen; tap Continue");
            Phone.Shows(o, "  popup rotated 0", "          Button btnStop \"Stop\" 480x800 collapsed", "          Button btnIgnore \"Ignore\" 480x800 collapsed",
                "phone: no visible button Stop", "s3eDebug.ShowAssertDialog -> 0",
                "  popup rotated 90", "          Button btnStop \"Stop\" 480x800", "          Button btnIgnore \"Ignore\" 480x800 collapsed", "s3eDebug.ShowAssertDialog -> 1",
                "  popup rotated -90", "s3eDebug.ShowAssertDialog -> 0");
        }

        [Fact]
        public void OrientationLockValuesLockPortraitLandscapeOrNothing()
        {
            // Value 4 turns the page to LandscapeLeft and holds it there, 3 turns it to PortraitUp
            // and holds it there, and 7 lets it follow each rotation. Each refused rotation prints
            // a 'phone:' line.
            Phone.Shows(Phone.Run("Renderer SetSupportedOrientation 4; rotate PortraitUp; Renderer SetSupportedOrientation 3; rotate LandscapeRight; " +
                "Renderer SetSupportedOrientation 7; rotate LandscapeRight; rotate PortraitDown; Renderer GetOrientation"),
                "native Renderer.PageOrientationChanged LandscapeLeft", "phone: the page does not turn to PortraitUp",
                "native Renderer.PageOrientationChanged PortraitUp", "phone: the page does not turn to LandscapeRight",
                "native Renderer.PageOrientationChanged LandscapeRight", "native Renderer.PageOrientationChanged PortraitDown", "Renderer.GetOrientation -> PortraitDown");
        }

        [Fact]
        public void VideoRepeatsItsCountThenStopsAndZeroRepeatsForEver()
        {
            string home = Phone.NewHome(), movie = Path.Combine(home, "movie.mp4");
            File.WriteAllBytes(movie, new byte[10]);
            // A count of 3 is still playing after two media ends and has stopped after the third.
            // A count of 0 is still playing after four. A file that does not exist leaves the
            // status at 0.
            Phone.Shows(Phone.Run($"s3eVideo Play {movie} 3 0 0 768 1280 255; mediaend; mediaend; s3eVideo GetStatus; mediaend; s3eVideo GetStatus; " +
                $"s3eVideo Play {movie} 0 0 0 768 1280 255; mediaend; mediaend; mediaend; mediaend; s3eVideo GetStatus; s3eVideo Stop; " +
                $"s3eVideo Play {movie}.missing 1 0 0 768 1280 255; s3eVideo GetStatus", home),
                "s3eVideo.GetStatus -> 1", "s3eVideo.GetStatus -> 0", "s3eVideo.GetStatus -> 1", "s3eVideo.GetStatus -> 0");
        }

        [Fact]
        public void ReceiptParserReadsACollectionAndGivesMinusTwoWithoutReceiptsAndMinusOneOnAMissingAttribute()
        {
            string home = Phone.NewHome();
            // Each file reaches the script as '@' followed by its path.
            string Write(string name, string xml)
            {
                File.WriteAllText(Path.Combine(home, name), xml);
                return "@" + Path.Combine(home, name);
            }
            const string ns = "xmlns=\"http://schemas.microsoft.com/windows/2012/store/receipt\"";
            // One receipt inside a Response and a ReceiptCollection parses to 0, and its data line
            // lists every attribute, with ProductType Consumable shown as 2.
            string collection = Write("collection.xml", "<Response xmlns=\"http://schemas.zune.net/commerce/2009/01\"><ReceiptCollection><Receipt CertificateId=\"C2\" " + ns + ">" +
                "<ProductReceipt Id=\"I2\" AppId=\"A2\" ProductId=\"Coins\" PurchasePrice=\"$2\" PurchaseDate=\"d\" PublisherUserId=\"U\" PublisherDeviceId=\"D\" MicrosoftProductId=\"M\" ProductType=\"Consumable\"/>" +
                "</Receipt></ReceiptCollection></Response>");
            // A collection with no receipt gives -2.
            string none = Write("none.xml", "<Response xmlns=\"http://schemas.zune.net/commerce/2009/01\"><ReceiptCollection/></Response>");
            // A lone Receipt whose ProductReceipt lacks ProductId and the attributes after it
            // gives -1.
            string missing = Write("missing.xml", "<Receipt CertificateId=\"C3\" " + ns + "><ProductReceipt Id=\"I3\" AppId=\"A3\"/></Receipt>");
            Phone.Shows(Phone.Run($"s3eWindowsStoreBilling ParseReceiptXML {collection}; s3eWindowsStoreBilling ParseReceiptXML {none}; s3eWindowsStoreBilling ParseReceiptXML {missing}", home),
                "s3eWindowsStoreBilling.ParseReceiptXML -> 0", "  data = CertificateId=C2 Id=I2 AppId=A2 ProductId=Coins PurchasePrice=$2 PurchaseDate=d PublisherUserId=U PublisherDeviceId=D MicrosoftProductId=M ProductType=2",
                "s3eWindowsStoreBilling.ParseReceiptXML -> -2", "s3eWindowsStoreBilling.ParseReceiptXML -> -1");
        }

        [Fact]
        public void ImagePickerNamesAreUniqueAndTheGalleryTakesOnlyJpgFromAStoredFile()
        {
            string home = Phone.NewHome(), photo = Path.Combine(home, "photo.jpg");
            File.WriteAllBytes(photo, new byte[] { 9 });
            // Two picks of the same photo get the names TMP1 and TMP2, each ending in the original
            // file name. Saving to the gallery gives 7 for an empty name, 6 for a name that is not
            // stored, and 0 for IMAGE_0.jpg, which the camera capture has just stored.
            string o = Phone.Run($"s3eImagePicker s3eImagePickerInit_managed; s3eImagePicker s3eImagePickerToFilePath_managed 1 1; photo {photo}; s3eImagePicker s3eImagePickerToFilePath_managed 1 1; photo {photo}; " +
                $"s3eImagePicker s3eImagePickerSaveToGallery_managed 7 @{photo} \"\"; s3eImagePicker s3eImagePickerSaveToGallery_managed 1 @{photo} absent.jpg; s3eCameraCapture s3eCameraCaptureInit_managed; " +
                $"s3eCameraCapture s3eCameraCaptureToFile_managed 1; photo {photo}; s3eImagePicker s3eImagePickerSaveToGallery_managed 1 @{photo} IMAGE_0.jpg", home);
            Assert.Matches("AddResult 7 0 TMP1_[-_0-9]+_photo.jpg\n(.*\n)*.*AddResult 7 0 TMP2_[-_0-9]+_photo.jpg\n", o);
            Phone.Shows(o, "s3eImagePicker.s3eImagePickerSaveToGallery_managed -> 7", "s3eImagePicker.s3eImagePickerSaveToGallery_managed -> 6", "s3eImagePicker.s3eImagePickerSaveToGallery_managed -> 0");
            // The saved picture ends up in MediaLibrary under the home folder, keeping its stored
            // name.
            Assert.True(File.Exists(Path.Combine(home, "MediaLibrary", "IMAGE_0.jpg")));
        }

        [Fact]
        public void CameraCaptureNumbersImagesPastThoseStoredAndNeedsInit()
        {
            string home = Phone.NewHome(), photo = Path.Combine(home, "photo.jpg");
            File.WriteAllBytes(photo, new byte[] { 7 });
            string capture = $"s3eCameraCapture s3eCameraCaptureToFile_managed 1; photo {photo}";
            // Before init the capture call answers false, and the photo event finds nothing open.
            // After init the images are numbered IMAGE_0 and IMAGE_1.
            Phone.Shows(Phone.Run($"{capture}; s3eCameraCapture s3eCameraCaptureInit_managed; {capture}; {capture}", home),
                "s3eCameraCapture.s3eCameraCaptureToFile_managed -> false", "phone: no camera or photo chooser is open", "  fileName = IMAGE_0.jpg", "  fileName = IMAGE_1.jpg");
            // A new host on the same home folder continues past the stored images with IMAGE_2.
            Phone.Shows(Phone.Run($"s3eCameraCapture s3eCameraCaptureInit_managed; {capture}", home), "  fileName = IMAGE_2.jpg");
        }
    }
}
