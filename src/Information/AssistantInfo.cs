/*
 * What the setup information XML tells the assistant: the setup packages for 32-bit and 64-bit
 * systems, the language pack, the advertisement images with their text overlays, the licence and
 * privacy statement, and a message from the server. Each part keeps its defaults when the XML
 * lacks it: empty locations, an unknown size (-1) and no message.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace InstallationAssistant.Information
{
    public class AssistantInfo
    {
        public SetupFileInfo Setup32File = new SetupFileInfo();
        public SetupFileInfo Setup64File = new SetupFileInfo();
        public FileInfo LanguagePackFile = new FileInfo();
        public List<ImageInfo> Images = new List<ImageInfo>();
        public FileInfo LicenseAgreement = new FileInfo();
        public FileInfo PrivacyStatement = new FileInfo();
        public MessageInfo Message = new MessageInfo();

        /// <summary>
        /// The setup package that matches the bitness of the operating system.
        /// </summary>
        public SetupFileInfo SetupFile
        {
            get { return Environment.Is64BitOperatingSystem ? Setup64File : Setup32File; }
        }

        public class LocationInfo
        {
            public string Server = "";
            public string Local = "";
        }

        public class FileInfo
        {
            public LocationInfo Location = new LocationInfo();
        }

        public class SetupFileInfo
        {
            public string Server = "";
            public string Local = "";
            /// <summary>
            /// -1 when the size is not known.
            /// </summary>
            public double SizeInBytes = -1;
        }

        public class ImageInfo
        {
            public LocationInfo Location = new LocationInfo();
            public string Language;
            public List<TextInfo> Texts = new List<TextInfo>();

            public ImageInfo(string server, string local, string language)
            {
                Location.Server = server;
                Location.Local = local;
                Language = language;
            }

            /// <summary>
            /// Takes the attribute strings as they stand in the XML. A missing or unreadable
            /// position centres the text (-1), a missing size is 30 points and a missing colour
            /// is the colour of the default advertisement text.
            /// </summary>
            public void AddText(string text, string x, string y, string fontSize, string color)
            {
                TextInfo textInfo = new TextInfo();
                textInfo.Text = text;
                textInfo.X = ToFloat(x, -1f);
                textInfo.Y = ToFloat(y, -1f);
                textInfo.FontSize = ToFloat(fontSize, 30f);

                try
                {
                    textInfo.Color = ColorTranslator.FromHtml(color);
                }
                catch
                {
                }

                if (textInfo.Color.IsEmpty)
                    textInfo.Color = ColorTranslator.FromHtml("#871799");

                Texts.Add(textInfo);
            }

            private static float ToFloat(string value, float defaultValue)
            {
                float result;
                if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                    return result;

                return defaultValue;
            }
        }

        public class TextInfo
        {
            public string Text = "";
            public float X = -1f;
            public float Y = -1f;
            public float FontSize = 30f;
            public Color Color = Color.Empty;
        }

        public class MessageInfo
        {
            public enum MessageTypes
            {
                Info,
                Fatal
            }

            /// <summary>
            /// Empty when the server sent no message.
            /// </summary>
            public string Text = "";
            public MessageTypes DialogType = MessageTypes.Info;
        }
    }
}
