/*
 * Checks a license key and hands it to the .NET component licensing framework. At design time
 * GetLicense reads a license file next to the component's assembly, decrypts it and checks it with
 * TestKey. For a trial key it also writes today's date into the key and re-encrypts it before
 * saving it in the LicenseContext. At run time it reads back the saved key, decrypts it and checks
 * it again, and there a trial key expires three days after its stamped date. BytesToString and
 * StringToBytes map each byte to one char and back so the key can travel as a string.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace FenviRia.TurboDB
{
    public class TurboDBLicenseProvider : LicenseProvider
    {
        private const int keyFactor1 = 3534;
        private const int keyFactor2 = -97809;
        
        // Only throws exception when the license key is invalid.
        protected bool TestKey(string key, LicenseUsageMode usageMode, Type type, Object instance)
        {
            // Returns true for a registered key and false for a valid trial key; every failure,
            // including parse errors from malformed text, comes out as a LicenseException.
            try
            {
                // The fixed length keeps every Substring below in range.
                if (key.Length != 256)
                {
                    throw new LicenseException(type, instance, "The license information for TurboDB for .NET is damaged (wrong length).");
                }

                if (key.Substring(63, 3) != "TN5")
                {
                    throw new LicenseException(type, instance, "The license is not valid for TurboDB 5 for .NET.");
                }

                string dates = key.Substring(68, 10);
                // Characters 68 to 77 hold a date with literal dots; ParseExact throws on any
                // other shape, and the general catch turns that into a damaged-license error.
                DateTime expires = DateTime.ParseExact(dates, "dd\\.MM\\.yyyy", null, DateTimeStyles.None); 
                // This exact date skips the range check; any other date must lie between 1 October
                // 2005 and the current moment.
                if (expires != new DateTime(1899, 12, 30))
                {
                    if ((expires > DateTime.Now) || (expires < new DateTime(2005, 10, 1)))
                    {
                        throw new LicenseException(type, instance, "The license information is damaged (invalid date).");
                    }
                }
                
                // Characters 80 to 84 are parsed as a number; a value that is not a ushort throws
                // and lands in the general catch, and only the two accepted license types pass the
                // switch.
                ushort edition = ushort.Parse(key.Substring(80, 5), NumberStyles.Number);
                switch (edition)
                {
                    case (ushort)TurboDBEngine.TLicenseType.ltTrialEdition:
                    case (ushort)TurboDBEngine.TLicenseType.ltRegisteredUser:
                    {
                        break;
                    }
                    default:
                    {
                        throw new LicenseException(type, instance, "The license information is damaged (invalid edition).");
                    }
                }

                if (usageMode == LicenseUsageMode.Runtime)
                {
                    if (edition == (ushort)TurboDBEngine.TLicenseType.ltTrialEdition)
                    {
                        // With a key stamped on day D, the application still runs through D+3 and
                        // fails from D+4 on.
                        if (DateTime.Today > expires.AddDays(3))
                        {
                            throw new LicenseException(type, instance, "This application uses the TRIAL EDITION of TurboDB for .NET and runs for three days starting at the time of program compilation. This period has now expired. Re-compile the program to make it work for another three days.");
                        }
                    }
                }

                return edition == (ushort)TurboDBEngine.TLicenseType.ltRegisteredUser;
            }
            catch (LicenseException)
            {
                // Rethrown unchanged so the specific message is not replaced by the general catch
                // below.
                throw;
            }
            catch (Exception)
            {
                throw new LicenseException(type, instance, "The license information is damaged (invalid data).");
            }
        }

        /// <summary>
        /// Returns null when there is no context, or when the key fails and allowExceptions is
        /// false; otherwise it returns a TurboDBLicense or rethrows the LicenseException.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            TurboDBLicense result = null;
            if (context == null)
            {
                return result;
            }
            
            try
            {
                if (context.UsageMode == LicenseUsageMode.Designtime)
                {
                    ITypeResolutionService typeResService = (ITypeResolutionService)context.GetService(typeof(ITypeResolutionService));
                    string assemblyPath = typeResService.GetPathOfAssembly(type.Assembly.GetName());
                    // The license file must sit in the folder of the component's assembly, as
                    // resolved by the designer's type resolution service.
                    string licPath = Path.GetDirectoryName(assemblyPath) + @"\FenviRia.TurboDB.lic";
                    
                    byte[] bytes;
                    try
                    {
                        FileStream fs = new FileStream(licPath, FileMode.Open);
                        BinaryReader br = new BinaryReader(fs, System.Text.Encoding.UTF8);
                        bytes = br.ReadBytes((int)fs.Length);
                        br.Close();
                        fs.Close();
                    }
                    catch (Exception)
                    {
                        // Any I/O failure becomes a LicenseException naming the path, so
                        // allowExceptions decides whether it propagates.
                        throw new LicenseException(type, instance, "The license information for TurboDB for .NET cannot be loaded from '" + licPath + "'.");
                    }
                    // Decrypts in place, using the same constant as every other encrypt and
                    // decrypt call here.
                    TurboDBEngine.TdbDecrypt(bytes, bytes.Length, -345657006);

                    string key = BytesToString(bytes);
                    // Only a trial key gets here with false, because invalid keys have already
                    // thrown.
                    if (!TestKey(key, context.UsageMode, type, instance))
                    {
                        // Trial license: stamp it with today's date.
                        string newDate = DateTime.Today.ToString("dd\\.MM\\.yyyy");
                        // Characters 68 to 77 are replaced with today's date, so the run-time
                        // three-day window starts at this design-time build; re-encrypting matches
                        // the decrypt step on the run-time path.
                        key = key.Substring(0, 68) + newDate + key.Substring(78);
                        bytes = StringToBytes(key);
                        TurboDBEngine.TdbEncrypt(bytes, bytes.Length, -345657006);
                        key = BytesToString(bytes);
                    }
                    
                    // Save the encrypted key in the object.
                    context.SetSavedLicenseKey(type, key);
                    
                    result = new TurboDBLicense(this, key);
                }
                else
                {
                    // Gets the key stored by SetSavedLicenseKey at design time; a missing key
                    // counts as a license error.
                    string key = context.GetSavedLicenseKey(type, null);

                    if (key == null)
                    {
                        throw new LicenseException(type, instance, "The license information for TurboDB for .NET is missing.");
                    }

                    byte[] bytes = StringToBytes(key);
                    TurboDBEngine.TdbDecrypt(bytes, bytes.Length, -345657006);
                    key = BytesToString(bytes);
                    
                    // Only the exceptions matter here; a trial key whose window has passed fails
                    // at this point.
                    TestKey(key, context.UsageMode, type, instance);
                    result = new TurboDBLicense(this, key);
                }
            }
            catch (LicenseException)
            {
                if (allowExceptions)
                {
                    throw;
                }
                else
                {
                    result = null;
                }
            }

            return result;
        }

        private string BytesToString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length);
            sb.Length = bytes.Length;
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each byte becomes the char with the same code (0 to 255), so the bytes survive
                // the trip through a string.
                sb[i] = (char)bytes[i];
            }
            return sb.ToString();
        }

        private byte[] StringToBytes(string s)
        {
            byte[] bytes = new byte[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                // The cast keeps the low 8 bits, which is exact for strings built by
                // BytesToString.
                bytes[i] = (byte)s[i];
            }
            return bytes;
        }
    }
}
