/*
 * Lazily loads key/value pairs from the appSettings section of an App.config file in the working
 * directory into one shared NameValueCollection. The first read of AppSettings calls
 * LoadConfiguration, which parses the file and passes the XDocument to ReadSettingsFromXml.
 * Callers may also call ReadSettingsFromXml directly to replace the settings.
 */
using System.Collections.Specialized;
using System.IO;
using System.Xml.Linq;

namespace MyPay.Core.API
{
    public static class ConfigurationManager
    {
        private static NameValueCollection _appSettings;

        public static NameValueCollection AppSettings
        {
            get
            {
                if (_appSettings != null)
                {
                    return _appSettings;
                }

                // When the file is absent, nothing is assigned, so this returns null and the file
                // check runs again on every later access.
                LoadConfiguration();
                return _appSettings;
            }
        }

        public const string AppConfigFileName = "App.config";

        private static void LoadConfiguration()
        {
            if (!File.Exists(AppConfigFileName))
            {
                return;
            }

            using (var stream = File.OpenRead(AppConfigFileName))
            {
                var doc = XDocument.Load(stream);
                ReadSettingsFromXml(doc);
            }
        }

        public static void ReadSettingsFromXml(XDocument doc)
        {
            _appSettings = new NameValueCollection();

            foreach (var node in doc.Element("configuration").Elements("appSettings").Elements("add"))
            {
                if (node.Name.LocalName != "add")
                {
                    continue;
                }

                var key = node.Attribute("key").Value;
                var value = node.Attribute("value").Value;

                // Set overwrites, so a repeated key keeps its last value.
                _appSettings.Set(key, value);
            }
        }
    }
}
