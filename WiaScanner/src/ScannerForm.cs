/*
 * Drives a WIA scanner from a small window. On construction it makes sure the WIA automation COM
 * class can be created (running regsvr32 on wiaaut.dll if not), lists scanner devices, and
 * connects to the first device, recording its ID and whether it exposes document-handling select
 * and status properties. Each Scan press reconnects to that ID, applies resolution and colour
 * settings, transfers a page through the WIA common dialog, re-encodes it as JPEG and appends it
 * to the page list, repeating while an ADF-capable feeder reports paper. CloseForm turns the
 * collected pages into output: a multipart POST to the callback URL when no path is set, otherwise
 * a file under path, and reports the outcome through the route-resolver delegate.
 */
using Newtonsoft.Json;
using SmartAgentCommon;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Diagnostics;
using System.Linq;

namespace WiaScanner
{
    public partial class ScannerForm : Form
    {
        /// <summary>
        /// Used both as the resolution Scan passes in and as the divisor that scales the page
        /// extent in AdjustScannerSettings, so at this value the extent stays 2480×3508 pixels.
        /// </summary>
        private const int DEFAULT_DPI = 300;
        /// <summary>
        /// Applied when the constructor receives quality 0 and by the parameterless constructor; it
        /// ends up as the JPEG encoder quality in SaveImageToByteArray.
        /// </summary>
        private const int DEFAULT_QUALITY = 5;
        /// <summary>
        /// Set by selectedDevice only when the device exposes both the document-handling select and
        /// status properties; Scan repeats its loop only while this is true.
        /// </summary>
        private bool adfCapabilities;
        /// <summary>
        /// JPEG bytes of the most recent page; CallServer and FileSystemProcess send this buffer,
        /// rather than data, when exactly one page was collected.
        /// </summary>
        private byte[] imageBuffer;
        private SetRouteResolverResponseDelegate routeResolverResponseDelegate;
        private SmartAgentCommonCore.SmartAgentUtils.LogType logType;
        /// <summary>
        /// Every scanned page in scan order, one JPEG byte array each; its count picks single-image
        /// versus PDF output and feeds the "Pagine" label.
        /// </summary>
        private List<byte[]> data = new List<byte[]>();
        /// <summary>
        /// Filled by deviceList; selectedDevice looks a device ID up here to build the displayed
        /// name.
        /// </summary>
        private List<DeviceProperties> devicesProperties = new List<DeviceProperties>();
        private string urlCallback;
        /// <summary>
        /// CloseForm posts to urlCallback only when this is null or empty; otherwise pages are
        /// written to this folder.
        /// </summary>
        private string path;
        /// <summary>
        /// In FileSystemProcess, 0 writes a single page as .jpg and any other value wraps it in a
        /// PDF; two or more pages become a PDF whatever this holds.
        /// </summary>
        private int forcePdf;
        /// <summary>
        /// True only when the constructor receives 1; Scan then ends with CloseForm instead of
        /// waiting for the close button.
        /// </summary>
        private bool forceClose;
        /// <summary>
        /// 0 black and white, 1 colour, 2 grey, as set by OnLoad and the radio button handlers;
        /// AdjustScannerSettings maps 0 to the WIA value 4.
        /// </summary>
        private int color;
        private int quality;
        /// <summary>
        /// Scan runs a transfer only when this is non-null; each connection Scan makes replaces it
        /// with item 1 of the new device object.
        /// </summary>
        private WIA.Item scannerItem;
        /// <summary>
        /// Scan searches DeviceInfos for this ID on every pass, so it must be set (by
        /// SelectFirstDevice or selectDevice) before scanning.
        /// </summary>
        private string deviceID;
        /// <summary>
        /// Numeric WIA property IDs kept as public statics; the document-handling IDs the scan
        /// logic reads, 3087 and 3088, come from WIA_PROPERTIES and sit just after the capabilities
        /// ID 3086 listed here.
        /// </summary>
        public static long WIA_DIP_DEV_TYPE = 5;
        public static long WIA_DIP_PORT_NAME = 6;
        public static long WIA_DIP_DEV_NAME = 7;
        public static long WIA_DIP_SERVER_NAME = 8;
        public static long WIA_DIP_REMOTE_DEV_ID = 9;
        public static long WIA_DIP_UI_CLSID = 10;
        public static long WIA_DIP_STI_GEN_CAPABILITIES = 13;
        public static long WIA_DIP_WIA_VERSION = 14;
        public static long WIA_DIP_DRIVER_VERSION = 15;
        public static long WIA_DIP_PNP_ID = 16;
        public static long WIA_DIP_STI_DRIVER_VERSION = 17;
        public static long WIA_DPA_FIRMWARE_VERSION = 1026;
        public static long WIA_DPS_HORIZONTAL_BED_SIZE = 3074;
        public static long WIA_DPS_VERTICAL_BED_SIZE = 3075;
        public static long WIA_DPS_HORIZONTAL_SHEET_FEED_SIZE = 3076;
        public static long WIA_DPS_VERTICAL_SHEET_FEED_SIZE = 3077;
        public static long WIA_DPS_SHEET_FEEDER_REGISTRATION = 3078;
        public static long WIA_DPS_HORIZONTAL_BED_REGISTRATION = 3079;
        public static long WIA_DPS_VERTICAL_BED_REGISTRATION = 3080;
        public static long WIA_DPS_DOCUMENT_HANDLING_CAPABILITIES = 3086;
        public static long WIA_DPS_OPTICAL_XRES = 3090;
        public static long WIA_DPS_OPTICAL_YRES = 3091;
        public static long WIA_DPS_MAX_SCAN_TIME = 3095;
        public static long WIA_DPS_PAGES = 3096;
        public static long WIA_DPS_PREVIEW = 3100;
        public static long WIA_DPS_SHOW_PREVIEW_CONTROL = 3103;
        public static long WIA_IPA_ITEM_FLAGS = 4101;
        public static long WIA_IPA_ACCESS_RIGHTS = 4102;
        public static long WIA_PRIVATE_DEVPROP = 0x9802;

        /// <summary>
        /// One entry per scanner found by deviceList, filled by matching the WIA property names
        /// exactly, so a property the device lacks leaves its field null.
        /// </summary>
        private class DeviceProperties
        {
            public string deviceId
            {
                get;
                set;
            }
            public string manufacturer
            {
                get;
                set;
            }
            public string description
            {
                get;
                set;
            }
        }

        #region Constants

        private const string WIA_ERROR_BUSY = "0x80210006";
        private const string WIA_S_NO_DEVICE_AVAILABLE = "0x80210015";
        private const string WIA_ERROR_BUSY_msg = "Lo scanner è utilizzato da un altro applicativo. Chiudere i programmi che possono interagire con lo scanner e riprovare. Codice errore: 0x80210015";
        private const string WIA_S_NO_DEVICE_AVAILABLE_msg = "Lo scanner è non accessibile. Controllare che sia acceso e collegato al pc, se necessario aggiornare i driver (Twain/Wia). Codice errore: 0x80210015";

        /// <summary>
        /// IDs built from 1024-wide blocks: DIP_FIRST 2, DPA_FIRST 1026, DPC_FIRST 2050, DPS_FIRST
        /// 3074, giving status 3074+13 = 3087 (0x0C0F) and select 3074+14 = 3088 (0x0C10), the same
        /// numbers Scan uses as hex literals.
        /// </summary>
        private class WIA_PROPERTIES
        {
            public const uint
                WIA_RESERVED_FOR_NEW_PROPS = 1024,
                WIA_DIP_FIRST = 2,
                WIA_DPA_FIRST = WIA_DIP_FIRST + 1024,
                WIA_DPC_FIRST = WIA_DPA_FIRST + 1024,
                WIA_DPS_FIRST = WIA_DPC_FIRST + 1024,
                WIA_DPS_DOCUMENT_HANDLING_STATUS = WIA_DPS_FIRST + 13,
                WIA_DPS_DOCUMENT_HANDLING_SELECT = WIA_DPS_FIRST + 14;

        }

        /// <summary>
        /// Bit flags of the document-handling select value; Scan tests the FEEDER bit (1) of the
        /// value read back after each page.
        /// </summary>
        private class WIA_DPS_DOCUMENT_HANDLING_SELECT
        {
            public const uint
                FEEDER = 0x00000001,
                FLATBED = 0x00000002,
                DUPLEX = 0x00000004,
                FRONT_FIRST = 0x00000008,
                BACK_FIRST = 0x00000010,
                FRONT_ONLY = 0x00000020,
                BACK_ONLY = 0x00000040,
                NEXT_PAGE = 0x00000080,
                PREFEED = 0x00000100,
                AUTO_ADVANCE = 0x00000200;
        }

        /// <summary>
        /// Bit flags of the document-handling status value; the ADF loop in Scan continues only
        /// while FEED_READY (1) is set.
        /// </summary>
        private class WIA_DPS_DOCUMENT_HANDLING_STATUS
        {
            public const uint
                FEED_READY = 0x00000001,
                FLAT_READY = 0x00000002,
                DUP_READY = 0x00000004,
                FLAT_COVER_UP = 0x00000008,
                PATH_COVER_UP = 0x00000010,
                PAPER_JAM = 0x00000020;
        }

        #endregion Constants

        /// <summary>
        /// Stores the caller's settings, then builds the controls before touching WIA, because
        /// selectedDevice (reached through TestOnScan) writes to lScannerName and lIsADF.
        /// wiaautdllTest runs first so deviceList and TestOnScan can create the COM class. When no
        /// scanner item is obtained, Scan and Settings are hidden and the error label is shown.
        /// </summary>
        public ScannerForm(SetRouteResolverResponseDelegate routeResolverResponseDelegate, string urlCallback, string path, int forcePdf, int color, int quality, int forceClose, SmartAgentCommonCore.SmartAgentUtils.LogType logType)
        {
            this.routeResolverResponseDelegate = routeResolverResponseDelegate;
            this.logType = logType;
            this.urlCallback = urlCallback;
            this.path = path;
            this.forcePdf = forcePdf;
            this.color = color;
            // A quality of 0 means "not given": for example 0 becomes 5, while 80 is kept as 80.
            this.quality = quality != 0 ? quality : DEFAULT_QUALITY;
            this.forceClose = forceClose == 1;

            InitializeComponent();

            wiaautdllTest();
            deviceList();
            var test = TestOnScan();
            if (test == null)
            {
                buttonScan.Visible = false;
                bSettings.Visible = false;
                lErrore.Visible = true;
                lErrore.Text = "Scanner non disponibile.";
            }
        }

        /// <summary>
        /// Standalone defaults: console logging, no callback URL and a folder path, so CloseForm
        /// writes files to c:\temp, as a PDF even for one page, in black and white.
        /// routeResolverResponseDelegate stays null here; FileSystemProcess calls it inside a try
        /// whose catch discards the exception.
        /// </summary>
        public ScannerForm()
        {
            logType = SmartAgentCommonCore.SmartAgentUtils.LogType.CONSOLE;
            urlCallback = null;
            path = @"c:\temp";
            forcePdf = 1;
            color = 0;
            quality = DEFAULT_QUALITY;
            forceClose = false;

            InitializeComponent();

            wiaautdllTest();
            deviceList();
            var test = TestOnScan();
            if (test == null)
            {
                buttonScan.Visible = false;
                bSettings.Visible = false;
                lErrore.Visible = true;
                lErrore.Text = "Scanner non disponibile.";
            }
        }

        /// <summary>
        /// Copies the fields into the controls when the form loads; setting txtQuality.Text and the
        /// Checked properties raises their change handlers, which write back into quality and
        /// color.
        /// </summary>
        private void OnLoad()
        {
            BringToFront();
            TopMost = true;
            lblInfo.Text = "";
            txtQuality.Text = quality.ToString();
            rbBW.Checked = color == 0;
            rbColor.Checked = color == 1;
            rbGrey.Checked = color == 2;
            this.WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// True while invokeSettingsClick has moved the preview down to expose the settings
        /// controls.
        /// </summary>
        private bool settingsOpen = false;

        /// <summary>
        /// The loop body scans one page and the finally block decides whether to take another. A
        /// second pass happens only when adfCapabilities is true, no exception has occurred, and
        /// the re-read select value has FEEDER set and the status has FEED_READY set. For example
        /// select 1 and status 1 scan again, status 0 stops, and select 2 (flatbed) gives one page.
        /// scanHaveError is never reset inside the loop, so the first failure ends it.
        /// </summary>
        private void Scan()
        {
            var scanIsDone = true;
            var scanHaveError = false;

            do
            {
                try
                {
                    // Stays null when there is no scanner item, in which case no page is added.
                    object result = null;
                    if (scannerItem != null)
                    {
                        var deviceManager = new WIA.DeviceManagerClass();
                        WIA.DeviceInfo deviceInfo = null;
                        foreach (WIA.DeviceInfo _deviceInfo in deviceManager.DeviceInfos)
                        {
                            if (_deviceInfo.DeviceID == deviceID)
                            {
                                deviceInfo = _deviceInfo;
                            }
                        }
                        var device = deviceInfo.Connect();

                        // WIA automation collections start at index 1, so this is the device's
                        // first item.
                        scannerItem = device.Items[1] as WIA.Item;

                        var scannerCommonDialog = new WIA.CommonDialogClass();
                        // Settings go on the freshly obtained item before the transfer; failures
                        // inside are logged by AdjustScannerSettings and the transfer still runs.
                        AdjustScannerSettings(scannerItem, DEFAULT_DPI, color);
                        // Writes 1, the FEEDER flag, to property 3088 (document handling select)
                        // while the feeder holds pages (3087 FEED_READY), else 2, the FLATBED flag.
                        SetDeviceIntProperty(ref device, 0x0C10, (GetDeviceIntProperty(ref device, 0x0C0F) & 1) != 0 ? 1 : 2);

                        // The GUID passed here is the WIA format ID requested from the transfer;
                        // the page is re-encoded as JPEG afterwards by SaveImageToByteArray
                        // regardless of it.
                        result = scannerCommonDialog.ShowTransfer(scannerItem, "{B96B3CAF-0728-11D3-9D7B-0000F81EF32E}", false);
                    }

                    if (result != null)
                    {
                        var image = (WIA.ImageFile)result;
                        // Re-encoding uses the current quality field, so a change in txtQuality
                        // applies from the next page on.
                        imageBuffer = SaveImageToByteArray(image, quality);
                        Image scannedImage = Image.FromStream(new MemoryStream(imageBuffer));
                        pictureBoxScannedImage.Image = scannedImage;
                        pictureBoxScannedImage.SizeMode = PictureBoxSizeMode.StretchImage;
                        data.Add(imageBuffer);
                        lblInfo.Text = "Pagine: " + data.Count;
                    }
                }
                catch (Exception ex)
                {
                    // Marks the error so the finally block below will not request another ADF
                    // page.
                    SmartAgentUtils.Instance.WriteLog("ScannerForm - SCAN - Eccezione: " + ex.Message, logType);
                    scanHaveError = true;
                }
                finally
                {
                    //rileggo lo stato di ADF, WIA_DPS_DOCUMENT_HANDLING_STATUS
                    var deviceManager = new WIA.DeviceManagerClass();
                    // The finally block runs after success or failure, reconnecting by deviceID
                    // and refreshing scannerItem before reading the feeder state.
                    WIA.Device device = null;
                    foreach (WIA.DeviceInfo _deviceInfo in deviceManager.DeviceInfos)
                    {
                        if (_deviceInfo.DeviceID == deviceID)
                        {
                            _ = _deviceInfo.Properties;
                            device = _deviceInfo.Connect();
                            scannerItem = device.Items[1] as WIA.Item;
                            break;
                        }
                    }
                    //ADF già selezionato, vedere se ci sono documenti ancora sul caricatore
                    WIA.Property WIA_DPS_DOCUMENT_HANDLING_SELECT = null, WIA_DPS_DOCUMENT_HANDLING_STATUS = null;
                    if (device != null)
                    {
                        foreach (WIA.Property prop in device.Properties)
                        {
                            if (prop.PropertyID == ScannerForm.WIA_PROPERTIES.WIA_DPS_DOCUMENT_HANDLING_SELECT)
                            {
                                WIA_DPS_DOCUMENT_HANDLING_SELECT = prop;
                            }
                            if (prop.PropertyID == ScannerForm.WIA_PROPERTIES.WIA_DPS_DOCUMENT_HANDLING_STATUS)
                            {
                                WIA_DPS_DOCUMENT_HANDLING_STATUS = prop;
                            }
                        }
                    }
                    // Defaults to stopping: a device not found or a missing select property ends
                    // the loop.
                    scanIsDone = false;
                    if (WIA_DPS_DOCUMENT_HANDLING_SELECT != null && !scanHaveError && ((Convert.ToUInt32(WIA_DPS_DOCUMENT_HANDLING_SELECT.Value) & ScannerForm.WIA_DPS_DOCUMENT_HANDLING_SELECT.FEEDER) != 0))
                    {
                        // scansione da ADF
                        scanIsDone = (Convert.ToUInt32(WIA_DPS_DOCUMENT_HANDLING_STATUS.Value) & ScannerForm.WIA_DPS_DOCUMENT_HANDLING_STATUS.FEED_READY) != 0;
                    }
                }
            } while (adfCapabilities && scanIsDone);

            // Reached only after the ADF loop ends, so every page of a feeder batch is collected
            // before output is produced.
            if (forceClose)
            {
                CloseForm();
            }
        }

        /// <summary>
        /// With no pages collected nothing is written or posted and the delegate is not called; the
        /// form closes either way. Exceptions from CallServer or FileSystemProcess propagate to the
        /// caller before Close runs.
        /// </summary>
        private void CloseForm()
        {
            if (data.Count != 0)
            {
                if (string.IsNullOrEmpty(path))
                {
                    CallServer();
                }
                else
                {
                    FileSystemProcess();
                }
            }
            Close();
        }

        /// <summary>
        /// Scales an A4 extent defined at 300 DPI to the requested resolution and writes it with
        /// intent, resolution, origin, brightness and contrast to the item.
        /// </summary>
        private void AdjustScannerSettings(WIA.IItem item, int scanResolutionDPI, int color)
        {
            try
            {
                // Multiplying before dividing keeps integer precision: at 300 DPI the width is
                // 2480*300/300 = 2480, at 150 DPI 1240, at 600 DPI 4960.
                int Width = Convert.ToInt32(2480 * scanResolutionDPI / DEFAULT_DPI);
                int Height = Convert.ToInt32(3508 * scanResolutionDPI / DEFAULT_DPI);

                //Color
                //1 = Colour
                //2 = Grey
                //4 = Monochrome
                color = color == 0 ? 4 : color;
                // Only the local parameter is remapped (0 becomes 4; 1 and 2 pass through), so the
                // color field keeps its 0/1/2 meaning.
                SetWIAProperty(item.Properties, "6146", color);

                //The Horizontal Resolution(Not Horizontal extent i.e.Width) of the scan to be done
                SetWIAProperty(item.Properties, "6147", scanResolutionDPI);
                //The Vertical Resolution(Not Vertical extent i.e.Height) of the scan to be done
                SetWIAProperty(item.Properties, "6148", scanResolutionDPI);
                //The Horizontal Starting Position for the scan to be done. 	//Preferably ‘Zero’ or more i.e.from Left Edge
                SetWIAProperty(item.Properties, "6149", 0);
                //The Vertical Staring Position for the scan to be done. 	//Preferably ‘Zero’ or more i.e.from Top Edge
                SetWIAProperty(item.Properties, "6150", 0);
                //The Horizontal extent (width) of the scan to be done
                SetWIAProperty(item.Properties, "6151", Width);
                //The Vertical extent (height) of the scan to be done
                SetWIAProperty(item.Properties, "6152", Height);

                //Brightness
                SetWIAProperty(item.Properties, "6154", 0);
                //Contrast
                SetWIAProperty(item.Properties, "6155", 0);
            }
            catch (Exception ex)
            {
                // All property writes share one try, so the first failing write skips every later
                // one.
                SmartAgentUtils.Instance.WriteLog("ScannerForm - AdjustScannerSettings - Eccezione: " + ex.Message, logType);
            }
        }

        /// <summary>
        /// Returns the first matching property's value, or -1 when the device has no such property.
        /// The unboxing cast requires the value to be a boxed int. In Scan a missing status
        /// property gives -1, whose lowest bit is set, so 1 (FEEDER) is written.
        /// </summary>
        private int GetDeviceIntProperty(ref WIA.Device device, int propertyID)
        {
            int retVal = -1;
            foreach (WIA.Property prop in device.Properties)
            {
                if (prop.PropertyID == propertyID)
                {
                    retVal = (int)prop.Value;
                    break;
                }
            }
            return retVal;
        }



        /// <summary>
        /// Any exception, including the NullReferenceException from SelectFirstDevice when no
        /// device exists, turns into a null result without a message box; the message box appears
        /// only when SelectFirstDevice itself returns null.
        /// </summary>
        private WIA.Item TestOnScan()
        {
            WIA.Item result = null;
            try
            {
                result = SelectFirstDevice();
                if (result == null)
                {
                    MessageBox.Show("Non è stato selezionato nessuno scanner.", "Smartagent");
                }
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Acts only when the ID is present in devicesProperties; otherwise the label and
        /// adfCapabilities keep their previous values. ADF capability is decided by the presence of
        /// the select (3088) and status (3087) properties, not by their values.
        /// </summary>
        private void selectedDevice(string scannerUniqueDeviceID)
        {
            foreach (DeviceProperties d in devicesProperties)
            {
                if (d.deviceId.Equals(scannerUniqueDeviceID))
                {
                    lScannerName.Text = d.manufacturer + " " + d.description;
                    //trovare se ADF
                    var deviceManager = new WIA.DeviceManagerClass();
                    WIA.Device device = null;
                    foreach (WIA.DeviceInfo _deviceInfo in deviceManager.DeviceInfos)
                    {
                        if (_deviceInfo.DeviceID == scannerUniqueDeviceID)
                        {
                            _ = _deviceInfo.Properties;
                            device = _deviceInfo.Connect();
                            var s1 = GetDeviceIntProperty(ref device, 0x0C10);
                            var s2 = GetDeviceIntProperty(ref device, 0x0C0F);
                            bool WIA_DPS_DOCUMENT_HANDLING_SELECT = false, WIA_DPS_DOCUMENT_HANDLING_STATUS = false;
                            foreach (WIA.Property prop in device.Properties)
                            {
                                if (prop.PropertyID == WIA_PROPERTIES.WIA_DPS_DOCUMENT_HANDLING_SELECT)
                                {
                                    WIA_DPS_DOCUMENT_HANDLING_SELECT = true;
                                }
                                if (prop.PropertyID == WIA_PROPERTIES.WIA_DPS_DOCUMENT_HANDLING_STATUS)
                                {
                                    WIA_DPS_DOCUMENT_HANDLING_STATUS = true;
                                }
                            }
                            adfCapabilities = WIA_DPS_DOCUMENT_HANDLING_SELECT && WIA_DPS_DOCUMENT_HANDLING_STATUS;
                            this.lIsADF.Text = adfCapabilities ? "SI" : "NO";
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creating DeviceManagerClass fails when the WIA automation library is not registered; the
        /// fallback runs regsvr32 silently on lib\wiaaut.dll, a path relative to the current
        /// directory, waits, and logs the exit code. No retry happens here; deviceList makes the
        /// next attempt.
        /// </summary>
        private void wiaautdllTest()
        {
            try
            {
                var CommonTest = new WIA.DeviceManagerClass();
            }
            catch (Exception ex)
            {
                SmartAgentUtils.Instance.WriteLog("ScannerForm - wiaautdllTest - Eccezione: " + ex.Message, logType);
                var registration = Process.Start("regsvr32", @"lib\wiaaut.dll /s");
                SmartAgentUtils.Instance.WriteLog("ScannerForm - wiaautdllTest - Tentativo di registrazione di wiaaut.dll.", logType);
                registration.WaitForExit();
                SmartAgentUtils.Instance.WriteLog("ScannerForm - wiaautdllTest - esito: " + registration.ExitCode, logType);
            }

        }
        /// <summary>
        /// Only devices of scanner type are recorded, each added even when some of the three
        /// properties are missing. An exception part way through is logged and leaves the entries
        /// added so far.
        /// </summary>
        private void deviceList()
        {
            try
            {
                var devices = new WIA.DeviceManagerClass();
                var deviceinfos = devices.DeviceInfos;

                foreach (WIA.DeviceInfo device in deviceinfos)
                {
                    if (device.Type == WIA.WiaDeviceType.ScannerDeviceType)
                    {
                        DeviceProperties p = new DeviceProperties();
                        foreach (WIA.Property prop in device.Properties)
                        {
                            if (prop.Name == "Description")
                            {
                                p.description = prop.Value.ToString();
                            }
                            else if (prop.Name == "Unique Device ID")
                            {
                                p.deviceId = prop.Value.ToString();
                            }
                            else if (prop.Name == "Manufacturer")
                            {
                                p.manufacturer = prop.Value.ToString();
                            }
                        }
                        devicesProperties.Add(p);
                        //trovare se ADF
                        //fatto selezionando il device
                    }
                }
                if (devicesProperties.Count == 0)
                {
                    SmartAgentUtils.Instance.WriteLog("ScannerForm - Devicelist - nessuno scanner trovato", logType);
                }
            }
            catch (Exception ex)
            {
                SmartAgentUtils.Instance.WriteLog("ScannerForm - Devicelist - Eccezione: " + ex.Message, logType);
            }
        }

        /// <summary>
        /// Toggles a 100-pixel gap above the preview: opening moves its top from the designer's 35
        /// to 135 and shrinks its height by 70, from 389 to 319, and closing reverses this. With
        /// toClose true the branch only ever closes: an open panel is closed, a closed panel is
        /// left alone.
        /// </summary>
        private void invokeSettingsClick(bool toClose = false)
        {
            int incr = 100;
            if (!settingsOpen && !toClose)
            {
                pictureBoxScannedImage.Top += incr;
                pictureBoxScannedImage.Height -= (incr - 30);
                bSettings.Text = "Impostazioni - Chiudi";
                settingsOpen = true;
            }
            else
            {
                if (!(!settingsOpen & toClose))
                {
                    pictureBoxScannedImage.Top -= incr;
                    pictureBoxScannedImage.Height += (incr - 30);
                    bSettings.Text = "Impostazioni";
                    settingsOpen = false;
                }
            }
        }

        /// <summary>
        /// Takes the first DeviceInfo without checking its type. With no devices dev stays null and
        /// Connect throws, which TestOnScan catches; deviceID is set only after selectedDevice has
        /// run.
        /// </summary>
        private WIA.Item SelectFirstDevice()
        {
            WIA.DeviceManagerClass manager = new WIA.DeviceManagerClass();
            WIA.DeviceInfo dev = null;
            foreach (WIA.DeviceInfo info in manager.DeviceInfos)
            {
                dev = info;
                break;
            }

            var device = dev.Connect();
            scannerItem = device.Items[1] as WIA.Item;
            this.selectedDevice(dev.DeviceID);
            this.deviceID = dev.DeviceID;
            return scannerItem;
        }

        /// <summary>
        /// Lets the user pick a scanner; when the dialog yields no device the current scannerItem
        /// and deviceID stay as they were and the old item is returned.
        /// </summary>
        private WIA.Item selectDevice()
        {
            var commonDialog = new WIA.CommonDialogClass();

            WIA.Device device = commonDialog.ShowSelectDevice(WIA.WiaDeviceType.ScannerDeviceType, true, false);

            if (device != null)
            {
                scannerItem = device.Items[1] as WIA.Item;
                selectedDevice(device.DeviceID);
                this.deviceID = device.DeviceID;
            }
            return scannerItem;
        }

        #region Event Handlers

        /// <summary>
        /// Text that does not parse, including an empty box, leaves quality unchanged; the
        /// designer's MaxLength of 3 caps it at 999 and no range check is made here.
        /// </summary>
        private void txtQuality_TextChanged(object sender, EventArgs e)
        {
            int value;
            if (int.TryParse(this.txtQuality.Text, out value))
            {
                this.quality = value;
            }
        }

        private void rbBW_CheckedChanged(object sender, EventArgs e)
        {
            this.color = 0;
        }

        private void rbColor_CheckedChanged(object sender, EventArgs e)
        {
            this.color = 1;
        }
        private void rbGrey_CheckedChanged(object sender, EventArgs e)
        {
            this.color = 2;
        }

        /// <summary>
        /// Closes the settings panel first so the preview is back at full size, then scans on the
        /// UI thread.
        /// </summary>
        private void buttonScan_Click(object sender, EventArgs e)
        {
            invokeSettingsClick(true);
            Scan();
        }
        /// <summary>
        /// Produces the output for collected pages before closing.
        /// </summary>
        private void Close_Click(object sender, EventArgs e)
        {
            CloseForm();
        }

        private void ScannerForm_Load(object sender, EventArgs e)
        {
            OnLoad();
        }

        private void bSettings_Click(object sender, EventArgs e)
        {
            invokeSettingsClick(false);
        }

        private void bChangeScanner_Click(object sender, EventArgs e)
        {
            selectDevice();
        }

        #endregion Event Handlers

        /// <summary>
        /// Builds the whole multipart body in a MemoryStream: a descrizione field, an estensione
        /// field ("png" for one page, "pdf" otherwise), then an attachment part, then the closing
        /// boundary. Exceptions from the request or the response propagate to CloseForm.
        /// </summary>
        private void CallServer()
        {
            string transactionResult = String.Empty;

            // The attachment name is the local time as HHmmss, e.g. 14:05:09 gives "140509", with
            // no extension.
            string nomefile = String.Format("{0:HHmmss}", DateTime.Now);
            HttpWebRequest theRequest = (HttpWebRequest)WebRequest.Create(urlCallback);
            // The boundary ends with the current tick count in hex, making a collision with the
            // binary payload unlikely.
            string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
            theRequest.Method = "POST";
            theRequest.ContentType = "multipart/form-data; boundary=" + boundary;
            theRequest.KeepAlive = true;
            theRequest.Credentials = CredentialCache.DefaultCredentials;
            MemoryStream memStream = new MemoryStream();
            StreamWriter requestWriter = new StreamWriter(memStream);
            requestWriter.Write("\r\n--" + boundary + "\r\n");
            requestWriter.Write("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", "descrizione", "Immagine scansionata");
            requestWriter.Write("\r\n--" + boundary + "\r\n");
            requestWriter.Write(

                "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", "estensione",
                1 == data.Count ? "png" : "pdf");

            requestWriter.Write("\r\n--" + boundary + "\r\n");
            requestWriter.Write("Content-Disposition: form-data;name=\"{0}\";filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n",
              "attachment",
              nomefile,
              "application/octet-stream");
            // StreamWriter buffers text, so it must be flushed before raw bytes go to memStream or
            // the headers would land after the image data.
            requestWriter.Flush();

            if (1 == data.Count)
            {
                memStream.Write(imageBuffer, 0, imageBuffer.Length);
            }
            else
            {
                var pdf = PdfManager.createPdfFromImages(data);
                memStream.Write(pdf, 0, pdf.Length);
            }

            requestWriter.Write("\r\n--" + boundary + "--\r\n");
            requestWriter.Flush();

            // Content length has to be set before GetRequestStream opens the request.
            theRequest.ContentLength = memStream.Length;
            using (Stream requestStream = theRequest.GetRequestStream())
            {
                memStream.WriteTo(requestStream);
            }

            memStream.Close();

            transactionResult = new StreamReader(theRequest.GetResponse().GetResponseStream()).ReadToEnd();

            var response = new RouteResolverResponse();
            response.Status = 200;
            // Serializing a string produces a quoted, escaped JSON string, e.g. the reply ok
            // becomes "ok" with quotes; status is reported as 200 without reading the HTTP status.
            response.Message = JsonConvert.SerializeObject(transactionResult);
            routeResolverResponseDelegate(response);
        }

        /// <summary>
        /// Names the file path + separator + HHmmss, e.g. c:\temp at 09:30:15 gives
        /// c:\temp\093015.jpg for one JPEG page or c:\temp\093015.pdf.
        /// </summary>
        private void FileSystemProcess()
        {
            string fileName = path + Path.DirectorySeparatorChar + String.Format("{0:HHmmss}", DateTime.Now);
            if (1 == data.Count)
            {
                if (this.forcePdf == 0)
                {
                    fileName += ".jpg";
                    File.WriteAllBytes(fileName, imageBuffer);
                }
                else
                {
                    fileName += ".pdf";
                    var pdf = PdfManager.createPdfFromImages(data);
                    File.WriteAllBytes(fileName, pdf);
                }
            }
            else
            {
                fileName += ".pdf";
                var pdf = PdfManager.createPdfFromImages(data);
                File.WriteAllBytes(fileName, pdf);
            }

            // The message carries the full file name as a JSON string; an exception thrown by the
            // delegate call is discarded.
            try
            {
                var response = new RouteResolverResponse();
                response.Status = 200;
                response.Message = JsonConvert.SerializeObject(fileName);
                routeResolverResponseDelegate(response);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The transferred page re-encoded as JPEG at the given quality (0-100).
        /// </summary>
        private byte[] SaveImageToByteArray(WIA.ImageFile image, int quality)
        {
            // Decodes the file bytes WIA returned with System.Drawing, finds the JPEG encoder
            // among the installed encoders (First throws if none matches), and saves with a single
            // Quality parameter, which the encoder takes as a long.
            using (Image page = Image.FromStream(new MemoryStream((byte[])image.FileData.get_BinaryData())))
            using (MemoryStream output = new MemoryStream())
            {
                System.Drawing.Imaging.ImageCodecInfo jpeg = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders()
                    .First(codec => codec.FormatID == System.Drawing.Imaging.ImageFormat.Jpeg.Guid);
                System.Drawing.Imaging.EncoderParameters parameters = new System.Drawing.Imaging.EncoderParameters(1);
                parameters.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
                page.Save(output, jpeg, parameters);
                return output.ToArray();
            }
        }

        /// <summary>
        /// The property key arrives as an object, here the numeric ID written as a string such as
        /// "6146", and both key and value go to the COM calls by reference; exceptions reach
        /// AdjustScannerSettings's catch.
        /// </summary>
        private void SetWIAProperty(WIA.Properties properties, object propName, object propValue)
        {
            WIA.Property property = properties.get_Item(ref propName);
            property.set_Value(ref propValue);
        }

        /// <summary>
        /// Writes the value to every property with a matching ID, without stopping at the first;
        /// when none matches nothing is written and no error is raised.
        /// </summary>
        private void SetDeviceIntProperty(ref WIA.Device device, int propertyID, int value)
        {
            foreach (WIA.Property prop in device.Properties)
            {
                if (prop.PropertyID == propertyID)
                {
                    object propValue = value;
                    prop.set_Value(ref propValue);
                }
            }
        }
    }
}
