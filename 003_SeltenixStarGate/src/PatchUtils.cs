using System;
using System.Security.Cryptography.X509Certificates;
using System.IO;

namespace Seltenix.StarGate
{
    /// <summary>
    /// Utility methods for validating downloaded patch files.
    /// </summary>
    public class PatchUtils
    {
        public static bool ValidatePatch(string patchLocation)
        {
            if (string.IsNullOrEmpty(patchLocation))
                throw new Exception(
                    "No patch location was specified.  Cannot validate an unspecified patch."
                );

            if (!patchLocation.EndsWith(".msi") && !patchLocation.EndsWith(".msp"))
                throw new Exception("Patch file was neither a .msi or .msp");

            X509Certificate2 certificateObject = null;
            bool certificateIsGood = false;
            certificateObject = new X509Certificate2(patchLocation);
            certificateIsGood = certificateObject.Verify();

            if (certificateIsGood)
            {
                string[] certificateIssuerInfo = certificateObject.SubjectName.Name.Split(',');
                string[] certificateIssuerName = certificateIssuerInfo[0].Split('=');

                if (certificateIssuerName.Length > 0 && certificateIssuerInfo.Length > 0)
                {
                    return certificateIssuerName[
                            certificateIssuerName.Length - 1
                        ].Contains("Seltenix Corporation");
                }
                else
                {
                    File.Delete(patchLocation);
                    throw new Exception(
                        "The certificate for "
                            + patchLocation
                            + " did not have appropriate certificate data.  It has been deleted."
                    );
                }
            }

            return false;
        }
    }
}
