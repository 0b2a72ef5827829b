/*
 * Downloads the setup information XML into a new temporary folder on a BackgroundWorker, parses it
 * into AssistantInfo, and then downloads the licence and privacy texts that the XML points to.
 * Start wires up the worker. DoWork calls GetInfo, which downloads the file and runs the five
 * parsers, and then DownloadAgreements, while progress steps from 10 to 100 through
 * ProgressingEvent. Each parser catches its own exceptions, so a missing section leaves its
 * AssistantInfo part at its defaults without stopping the others. The State flags record how far
 * the work got. DoWork uses them to pick an error message, and DownloadSetupResourcesFinishedEvent
 * is raised at the end.
 */
using InstallationAssistant.Information;
using InstallationAssistant.Properties;
using InstallationAssistant.Tool;
using InstallationAssistant.Tool.Logging;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace InstallationAssistant.Steps.Download
{
    /// <summary>
    /// The main service of the Downloader.
    /// </summary>
    public class DownloadSetupResources : Downloader
    {
        #region De/Constructors

        /// <summary>
        /// The field initializers, including TEMP_GUID, run before this body, so the local path
        /// already contains this instance's folder. new Uri throws when the url and info settings
        /// do not form an absolute URI, so the constructor fails in that case.
        /// </summary>
        public DownloadSetupResources()
        {            
            // Stores the info file's server URI and local path in the inherited fields before any
            // download starts. GetInfo later checks the same local path with File.Exists.
            this._SourceURL = new Uri(this.XmlInfo_Server);
            this._DestinationFile = this.XmlInfo_Local;

            this.State.Reset();
        }

        #endregion

        /// <summary>
        /// Local download folder.
        /// </summary>
        /// <remarks>Each time create a new guid.</remarks>
        public string LocalDownloadFolder
        {
            get
            {
                // TEMP_GUID is fixed per instance, so every call returns the same folder: the temp
                // path plus a braced upper-case GUID.
                return Path.Combine(Path.GetTempPath(), this.TEMP_GUID);
            }
        }

        /// <summary>
        /// Set once when the object is created, so every file of one run lands in the same folder,
        /// and a new instance uses a different folder.
        /// </summary>
        public String TEMP_GUID = "{" + Guid.NewGuid().ToString().ToUpper() + "}";

        /// <summary>
        /// Filled by the Get* parsers, and read by DownloadAgreements for the agreement URLs.
        /// </summary>
        public AssistantInfo AssistantInfo = new AssistantInfo();

        /// <summary>
        /// Collected the full local name of the file.
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <returns></returns>
        private String GetFullLocalName(String serverUrl)
        {
            Log.WriteInfo ( "DownloadSetupResources.GetFullLocalName: '{0}'", serverUrl);
            
            // Builds the local path from the URL's file name: a name "a.exe" gives
            // TEMP\{GUID}\a.exe. When no name is found it returns "", and callers store that "" as
            // the local location.
            String fileName = FileEx.GetUrlFileName(serverUrl);
            if (fileName != "")
            {
                return Path.Combine(this.LocalDownloadFolder, fileName);
            }

            Log.WriteWarning("No full local name: '{0}'", serverUrl);
            return "";
        }

        #region Result Data

        /// <summary>
        /// State is a field and not a property, so Reset and the flag assignments change this
        /// instance's copy directly and do not change a temporary copy of the struct.
        /// </summary>
        public States State;

        /// <summary>
        /// States of the download procedure.
        /// </summary>
        public struct States
        {
            /// <summary>
            /// True only after GetInfo finds the downloaded file, loads it, and runs all five
            /// parsers without an exception escaping.
            /// </summary>
            public bool InformationCollected;
            /// <summary>
            /// True once StartDownload has returned without throwing. The flag does not mean the
            /// file exists; GetInfo checks that separately.
            /// </summary>
            public bool InfoFileDownloaded;

            public void Reset()
            {
                InformationCollected = false;
                InfoFileDownloaded = false;
            }
        }

        #endregion

        #region Properties - Names and Locations

        private string XmlInfo_Name
        {
            get
            {
                return Configuration.GetAppSetting("info");
            }
        }

        private string XmlInfo_Server
        {
            get
            {
                // TrimEnd stops a doubled slash: with url "base/" and info "x.xml" the result is
                // "base/x.xml".
                return String.Format(
                    "{0}/{1}",
                    Configuration.GetAppSetting("url").TrimEnd('/'),
                    this.XmlInfo_Name);
            }
        }

        private string XmlInfo_Local
        {
            get
            {
                return Path.Combine(this.LocalDownloadFolder, this.XmlInfo_Name);
            }
        }

        #endregion

        private BackgroundWorker _worker = new BackgroundWorker();

        readonly String Eula_Name = "eula.rtf";
        readonly String PrivacyStatement_Name = "ps.rtf";

        public void Start()
        {
            _worker.WorkerReportsProgress = true;
            // BackgroundWorker raises ProgressChanged through the synchronization context that was
            // current when RunWorkerAsync was called. Starting from the UI thread therefore lets
            // subscribers update controls.
            _worker.ProgressChanged += delegate (object sender, ProgressChangedEventArgs eventargs)
            {
                OnProgressingEvent(eventargs.ProgressPercentage);
                Log.WriteInfo("DownloadSetupResources.ProgressChanged: '{0}'", eventargs.ProgressPercentage);
            };

            //thread
            _worker.DoWork += delegate (object sender, DoWorkEventArgs eventargs)
            {
                Log.WriteInfo ( "DownloadSetupResources.DoWork" );

                try
                {
                    // Any exception from GetInfo lands here. If StartDownload threw,
                    // InfoFileDownloaded is still false. If loading or parsing the XML threw, the
                    // file counts as downloaded but not collected, and the next branch shows the
                    // "invalid" message.
                    GetInfo();
                }
                catch (Exception ex)
                {
                    Log.WriteError(ex.Message);
                    this.State.InformationCollected = false;
                }

                // The order of the checks matters: a failed download is reported before a bad
                // file. Agreements are fetched only when both flags are true, and they are skipped
                // on either error.
                if (!this.State.InfoFileDownloaded)
                {
                    MessageBox.Show(Resources.String_InfoXml_DownloadError, Resources.String_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (!State.InformationCollected)
                {
                    MessageBox.Show(Resources.String_InfoXml_Invalid, Resources.String_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    // Ignore if failed
                    DownloadAgreements();
                }

                //let users see the last percent
                Thread.Sleep(new TimeSpan(0, 0, 1));
            };

            //thread finished
            _worker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs eventargs)
            {
                // DoWork never sets Cancel, so Cancelled is false here and the finished event is
                // raised after every run, including runs that showed an error message.
                Log.WriteInfo ( "DownloadSetupResources.RunWorkerCompleted. (Cancelled: '{0}')", eventargs.Cancelled );
                if (!eventargs.Cancelled)
                {
                    //let users see the last percent
                    Thread.Sleep(new TimeSpan(0, 0, 1));

                    Log.WriteInfo ( "Sending DownloadSetupResourcesFinishedEvent" );

                    OnDownloadSetupResourcesFinishedEvent();
                }
            };

            // Starts the worker. The handlers above must already be attached at this point.
            _worker.RunWorkerAsync();
        }

        #region XML Parsing

        private void GetSetupFiles(ref XDocument xdoc)
        {            
            try
            {
                // A missing "setupfiles" element or a missing "value" or "bytes" attribute throws
                // inside the loop. The catch below then ends parsing, and any entries already read
                // are kept. A later node with the same arch overwrites an earlier one.
                foreach (XElement node in xdoc.Root.Element("setupfiles").Elements("setupfile"))
                {
                    if (node.Attribute("arch") != null && node.Attribute("arch").Value != null)
                    {
                        if (node.Attribute("arch").Value == "32")
                        {
                            this.AssistantInfo.Setup32File.Server = node.Attribute("value").Value;
                            this.AssistantInfo.Setup32File.SizeInBytes = Convert.ToDouble(node.Attribute("bytes").Value);
                            this.AssistantInfo.Setup32File.Local = GetFullLocalName(this.AssistantInfo.Setup32File.Server);
                        }

                        if (node.Attribute("arch").Value == "64")
                        {
                            this.AssistantInfo.Setup64File.Server = node.Attribute("value").Value;
                            this.AssistantInfo.Setup64File.SizeInBytes = Convert.ToDouble(node.Attribute("bytes").Value);
                            this.AssistantInfo.Setup64File.Local = GetFullLocalName(this.AssistantInfo.Setup64File.Server);
                        }
                    }
                }

                // The checks compare against "" and so rely on AssistantInfo starting with empty
                // Server strings. Only having both empty counts as a failure.
                if (this.AssistantInfo.Setup32File.Server == "")
                {
                    Log.WriteError(@"The source location of the 32-bit version of information data file wasn't found.");
                }

                if (this.AssistantInfo.Setup64File.Server == "")
                {
                    Log.WriteError(@"The source location of the 64-bit version of information data file wasn't found.");
                }

                if (this.AssistantInfo.Setup32File.Server == "" &&
                    this.AssistantInfo.Setup64File.Server == "")
                {
                    // This exception is caught by the catch of this same method. It only routes
                    // the failure to the log and does not reach GetInfo, which still marks the
                    // information as collected.
                    throw new Exception();
                }
            }
            catch (Exception) 
            {
                Log.WriteError(@"Setup file information data file wasn't found.");
            }
        }

        private void GetLanguagePackFile(ref XDocument xdoc)
        {
            try
            {
                // The first languagepack whose language equals the OS language wins, and break
                // stops the search. With no match, or with a missing element or attribute, the
                // language pack location keeps its defaults.
                foreach (XElement node in xdoc.Root.Element("languagepacks").Elements("languagepack"))
                { 
                    String nodeLang = node.Attribute("language").Value;
                    if (nodeLang == Language.Convert.ToString(Language.OSLanguage))
                    {
                        this.AssistantInfo.LanguagePackFile.Location.Server = node.Attribute("value").Value;
                        this.AssistantInfo.LanguagePackFile.Location.Local = GetFullLocalName(this.AssistantInfo.LanguagePackFile.Location.Server);
                        break;
                    }
                }
            }
            catch (Exception) 
            {
                Log.WriteInfo(@"The EULA wasn't found on the server. Using the local version.");
            }
        }

        /// <summary>
        /// Parse Advertisements.
        /// </summary>
        /// <param name="xdoc"></param>
        private void GetImages(ref XDocument xdoc)
        {
            try
            {
                // Each image tagged with no language or with the OS language is added in document
                // order. Images for other languages are skipped, although GetFullLocalName runs
                // and logs for them too.
                foreach (XElement eImage in xdoc.Root.Element("advertisements").Elements("image"))
                {
                    string osLang = Language.Convert.ToString(Language.OSLanguage);

                    string imageServerLocation = XmlEx.GetAttributeSafe ( eImage, "value");
                    string imageLocalLocation = this.GetFullLocalName(imageServerLocation);
                    // ToLower is called on the result without a null check, so the code relies on
                    // GetAttributeSafe returning a string.
                    string imageLang = XmlEx.GetAttributeSafe(eImage, "language").ToLower();

                    if (imageLang == "" || imageLang == osLang)
                    {
                        AssistantInfo.ImageInfo imageInfo = new AssistantInfo.ImageInfo(imageServerLocation, imageLocalLocation, imageLang);

                        var texts = eImage.Elements ( "text" );
                        if (texts.Count() > 0)
                        {
                            foreach ( XElement eText in texts) {
                                // Only text overlays whose language equals the OS language are
                                // attached. The coordinates, size and colour are passed on as raw
                                // attribute strings.
                                if (XmlEx.GetAttributeSafe(eText, "language").ToLower() == osLang)
                                {
                                    string text = XmlEx.GetAttributeSafe(eText, "value");
                                    string locationX = XmlEx.GetAttributeSafe(eText, "locationX");
                                    string locationY = XmlEx.GetAttributeSafe(eText, "locationY");
                                    string fontSize = XmlEx.GetAttributeSafe(eText, "fontSize");
                                    string color = XmlEx.GetAttributeSafe(eText, "color");

                                    imageInfo.AddText(text, locationX, locationY, fontSize, color);
                                }
                            }
                        }

                        // An exception part way through leaves the images already added in the
                        // list, because the catch is outside the loop.
                        AssistantInfo.Images.Add(imageInfo);
                    }
                }
            }
            catch (Exception) 
            {
                Log.WriteInfo(@"Advertisements weren't found on the server. Using the local version.");
            }
        }
        
        private void GetAgreements(ref XDocument xdoc)
        {
            String lang = Language.Convert.ToString(Language.OSLanguage);
            try
            {                
                // The EULA and privacy lookups sit in separate try blocks, so a missing "eulas"
                // section does not stop the privacy statement from being found.
                foreach (XElement node in xdoc.Root.Element("agreements").Element("eulas").Elements("eula"))
                { 
                    if ( node.Attribute("language").Value == lang)
                    {
                        this.AssistantInfo.LicenseAgreement.Location.Server = node.Attribute("value").Value;
                        // The local path uses the fixed name eula.rtf, not the file name in the
                        // URL.
                        this.AssistantInfo.LicenseAgreement.Location.Local = Path.Combine ( this.LocalDownloadFolder, Eula_Name);
                        break;
                    }
                }
            }
            catch (Exception) 
            {
                Log.WriteInfo(@"The EULA wasn't found on the server. Using the local version.");
            }

            try
            {
                foreach (XElement node in xdoc.Root.Element("agreements").Element("privacy_statements").Elements("privacy_statement"))
                { 
                    if ( node.Attribute("language").Value == lang)
                    {
                        this.AssistantInfo.PrivacyStatement.Location.Server = node.Attribute("value").Value;
                        // Also a fixed name, ps.rtf, in the same download folder.
                        this.AssistantInfo.PrivacyStatement.Location.Local = Path.Combine ( this.LocalDownloadFolder, PrivacyStatement_Name);
                        break;
                    }
                }
            }
            catch (Exception) 
            {
                Log.WriteInfo(@"The PS wasn't found on the server. Using the local version.");
            }
        }

        private void GetMessages(ref XDocument doc)
        {
            String lang = Language.Convert.ToString(Language.OSLanguage);
            try
            {
                foreach (XElement node in doc.Root.Element("messages").Elements("message"))
                {
                    String lang_att = XmlEx.GetAttributeSafe(node, "language");
                    String type_att = XmlEx.GetAttributeSafe(node, "type");

                    // The first message that matches wins, and a message with no language counts
                    // as a match. So an untagged message placed before a tagged one is the one
                    // chosen.
                    if ( lang_att == lang || lang_att == "")
                    {
                        this.AssistantInfo.Message.Text = XmlEx.GetAttributeSafe(node, "text");
                        // Only the type "stop" is treated as fatal. Any other type, including a
                        // missing one, becomes Info.
                        this.AssistantInfo.Message.DialogType = type_att == "stop" ? AssistantInfo.MessageInfo.MessageTypes.Fatal : AssistantInfo.MessageInfo.MessageTypes.Info;
                        break;
                    }
                }
            }
            catch (Exception) 
            {
                Log.WriteInfo("Message wasn't found on the server.");
            }
        }

        #endregion

        /// <summary>
        /// Reading an XML file in order to collect the path of the others.
        /// </summary>
        private bool GetInfo()
        {            
            Log.WriteInfo ( "DownloadPreviousFiles.GetInfo" );

            Log.WriteInfo("Downloading the setup information file.");

            // Reset the results.
            this.State.Reset();

            this._worker.ReportProgress(10);
            // If StartDownload throws, the line that sets InfoFileDownloaded is skipped, and the
            // exception goes up to DoWork's catch.
            this.StartDownload();
            this._worker.ReportProgress(20);
            this.State.InfoFileDownloaded = true;
                       
            // Parsing the file...
            if (File.Exists(this.XmlInfo_Local))
            {
                Log.WriteInfo("The setup information file was downloaded.");
                
                XDocument doc;
                // DTDs are ignored and the null resolver fetches no external resources, so only
                // the downloaded file itself is read.
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(this.XmlInfo_Local, settings))
                {
                    // A malformed file throws here and goes up to DoWork. InformationCollected
                    // then stays false and the "invalid" message is shown.
                    doc = XDocument.Load(reader);
                }

                // Setup files
                GetSetupFiles(ref doc);
                this._worker.ReportProgress(23);

                //Language Pack
                GetLanguagePackFile(ref doc);
                this._worker.ReportProgress(27);

                // Images
                GetImages(ref doc);
                this._worker.ReportProgress(30);
                
                // Eula
                GetAgreements(ref doc);
                this._worker.ReportProgress(33);

                // Message
                GetMessages(ref doc);
                this._worker.ReportProgress(35);
                
                this.State.InformationCollected = true;
            }
            else
            {
                Log.WriteError(@"Unable to download the setup information file.");
            }

            // DoWork ignores this return value and reads State instead.
            return this.State.InformationCollected;
        }

        private void DownloadAgreements()
        {
            try
            {
                // An empty Server string means no EULA matched, so that download is skipped. An
                // unreachable server or a failed download is only logged, and progress continues
                // to 70.
                if (this.AssistantInfo.LicenseAgreement.Location.Server != "")
                {
                    if (!Network.IsServerAlive(this.AssistantInfo.LicenseAgreement.Location.Server))
                    {
                        throw new Exception( string.Format ( "The agreement server is not available. ({0})", this.AssistantInfo.LicenseAgreement.Location.Server ) );
                    }

                    this._worker.ReportProgress(40);

                    // downloading the actual files...
                    this.DownloadFile(
                        new Uri(this.AssistantInfo.LicenseAgreement.Location.Server),
                        this.AssistantInfo.LicenseAgreement.Location.Local);
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message);
            }

            this._worker.ReportProgress(70);

            try
            {
                // The same handling as the EULA, independent of it. Whatever happens to either
                // file, progress ends at 100.
                if (this.AssistantInfo.PrivacyStatement.Location.Server != "")
                {
                    if (!Network.IsServerAlive(this.AssistantInfo.PrivacyStatement.Location.Server))
                    {
                        throw new Exception(string.Format( "The PS server is not available. ({0})", this.AssistantInfo.PrivacyStatement.Location.Server ) );
                    }

                    this._worker.ReportProgress(75);

                    // downloading the actual files...
                    this.DownloadFile(
                        new Uri(this.AssistantInfo.PrivacyStatement.Location.Server),
                        this.AssistantInfo.PrivacyStatement.Location.Local);
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.Message);
            }

            this._worker.ReportProgress(100);

        }
                
        #region Events

        public delegate void ProgressingDelegate(object sender, ProgressingEventArgs e);
        public event ProgressingDelegate ProgressingEvent;

        /// <summary>
        /// Raised from the worker's ProgressChanged handler with values from 10 to 100. Nothing is
        /// sent when there are no subscribers.
        /// </summary>
        public virtual void OnProgressingEvent(int progress)
        {
            if (ProgressingEvent != null)
            {
                ProgressingEvent(this, new ProgressingEventArgs(progress));
            }
        }


        public delegate void DownloadSetupResourcesFinishedDelegate(object sender, EventArgs e);
        public event DownloadSetupResourcesFinishedDelegate DownloadSetupResourcesFinishedEvent;

        /// <summary>
        /// Called once per run from RunWorkerCompleted, after a one-second pause on the thread that
        /// runs that handler.
        /// </summary>
        public virtual void OnDownloadSetupResourcesFinishedEvent()
        {
            if (DownloadSetupResourcesFinishedEvent != null)
            {
                DownloadSetupResourcesFinishedEvent(this, new EventArgs());
            }
        }
        #endregion

        #region Events-Args

            public class ProgressingEventArgs : EventArgs
            {
                /// <summary>
                /// The percentage from 0 to 100 that was passed to ReportProgress.
                /// </summary>
                public int Progress;

                public ProgressingEventArgs(int progress)
                {
                    Progress = progress;
                }
            }

        #endregion
    }
}
