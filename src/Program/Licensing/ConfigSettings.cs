/*
 * Reads the license settings from the application's configuration file through AppSettingsReader:
 * the public key file pattern, the license key file pattern and the license directory. Each
 * property rereads the setting on every access and returns null when the key is missing or cannot
 * be read, and IsValid requires all three to be present.
 */
using System;
using System.IO;
using System.Configuration;

namespace Lanvonor.Program.Licensing
{
class ConfigSettings
{
    static string PublicKeyPattern_Key  = "PublicKeyFile";
    static string LicenseKeyPattern_Key = "LicenseKeyFile";
    static string LicenseDirectory_Key  = "LicenseDirectory";

    public static string FileName()
    {
        return (AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
    }
    public static bool FileIsPresent()
    {
        return (File.Exists(FileName()));
    }

    AppSettingsReader _reader = new AppSettingsReader();

    public ConfigSettings()
    {
    }

    /// <summary>
    ///  Check this to assure that all required values are present.
    /// </summary>
    public bool IsValid
    {
        get { return (PublicKeyPattern != null && LicenseKeyPattern != null && LicenseDirectory != null); }
    }


    public string PublicKeyPattern
    {
        get 
        {
            try
            {
                return ((string)_reader.GetValue(PublicKeyPattern_Key, typeof(string)));
            }
            catch
            {
                return (null);
            }
        }
    }

    public string LicenseKeyPattern
    {
        get
        {
            try
            {
                return ((string)_reader.GetValue(LicenseKeyPattern_Key, typeof(string)));
            }
            catch
            {
                return (null);
            }
        }
    }

    public string LicenseDirectory
    {
        get 
        {
            string dir = null;
            
            try
            {
                dir = ((string)_reader.GetValue(LicenseDirectory_Key, typeof(string)));
            }
            catch
            {
                return (null);
            }

            // Values beginning with a dot are taken relative to the application base folder, so
            // .\lic under C:\app\ gives C:\app\lic; if that resolution throws, the base folder
            // itself is returned.
            if (dir.StartsWith("."))
            {
                try
                {
                    return (Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dir)));
                }
                catch
                {
                    return (AppDomain.CurrentDomain.BaseDirectory);
                }
            }
            else
            {
                try
                {
                    // Other values resolve against the current directory, and a path that
                    // GetFullPath rejects gives null.
                    return (Path.GetFullPath(dir));
                }
                catch
                {
                    return (null);
                }
            }
        }
    }

}
}
