/*
 * Holds one shared settings object that can be written to and read back from XML on a stream. Load
 * swaps in the object it reads, and LoadDefaults swaps in a fresh one. Save and Load both report
 * failures through Log instead of throwing.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Branonia.Framework.Utilities
{
    public class Settings
    {
        static Settings _instance = new Settings();
        public Platform Platform { get; set; }

        public bool PlayMusic { get; set; }

        public static Settings Default
        {
            get
            {
                // Load can leave _instance null when the XML does not hold a Settings, so the
                // getter rebuilds the defaults here.
                if (_instance == null)
                    _instance = new Settings();

                return _instance;
            }
        }

        public static void Save(Stream stream)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(Settings));
                serializer.Serialize(stream, Default);
            }
            catch (System.Exception e)
            {
                Log.Instance.Exception(e);
            }
        }

        public static void Load(Stream stream)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(Settings));
                // DTDs are rejected, and no external resources are resolved while reading.
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (var reader = XmlReader.Create(stream, readerSettings))
                    _instance = serializer.Deserialize(reader) as Settings;
            }
            catch (System.Exception e)
            {
                Log.Instance.Exception(e);
            }
        }

        Settings()
        {
            PlayMusic = true;
            Platform = Platform.None;
        }

        public static void LoadDefaults()
        {
            _instance = new Settings();
        }
    }
}
