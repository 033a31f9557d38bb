/*
 * Reads an XML settings file into a Settings object and reports success as a bool, logging every
 * outcome; callers get a non-null result only when the method returns true.
 */
using System.IO;
using Logger;
using System.Xml.Serialization;

namespace CalvaTro.Services
{
    internal class DataLoaderService
    {
        public bool LoadData(string filePath, out Settings result)
        {
            LANDETROLog.LogInfo("Loading configuration file...");

            result = null;

            XmlSerializer x = new XmlSerializer(typeof(Settings));

            try
            {
                Settings loadedSettings;
                using (TextReader reader = new StreamReader(filePath))
                {
                    loadedSettings = (Settings)x.Deserialize(reader);
                }

                // A document that parses but lacks a Configuration element or its Pages list is
                // treated as invalid, so later code can rely on Pages being present.
                if (loadedSettings == null ||
                    loadedSettings.Configuration == null ||
                    loadedSettings.Configuration.Pages == null)
                {
                    LANDETROLog.LogError("The configuration file " + filePath + " is invalid.");

                    result = null;
                    return false;
                }

                result = loadedSettings;
            }
            catch (FileNotFoundException ex)
            {
                LANDETROLog.LogError("The " + filePath + " doesn't exist. Exception message: " + ex.Message);
                return false;
            }
            catch (System.Exception ex)
            {
                // Any other failure, such as malformed XML, lands here; result keeps the null it
                // was given before the try.
                LANDETROLog.LogError("Failed to load the configurations file. Exception message: " + ex.Message);
                return false;
            }

            LANDETROLog.LogInfo("The configuration file was loaded successfully.");
            return true;
        }
    }
}
