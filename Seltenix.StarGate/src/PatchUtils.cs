/*
 * Decides whether a downloaded installer or patch file can be accepted. The path must end in .msi
 * or .msp. The signer certificate embedded in the file must pass chain verification, and the
 * file's Authenticode signature must pass WinVerifyTrust. Finally, the first part of the signer's
 * subject name must equal a fixed publisher string. WinVerifyTrust is reached through P/Invoke and
 * needs the two private structs laid out like the native WINTRUST_FILE_INFO and WINTRUST_DATA.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.IO;

namespace Seltenix.StarGate
{
    /// <summary>
    /// Utility methods for validating downloaded patch files.
    /// </summary>
    public class PatchUtils
    {
        /// <summary>
        /// Returns true only when every check passes, and false for a failed signature or another
        /// publisher; a missing path or wrong extension throws instead.
        /// </summary>
        public static bool ValidatePatch(string patchLocation)
        {
            if (string.IsNullOrEmpty(patchLocation))
                throw new Exception(
                    "No patch location was specified.  Cannot validate an unspecified patch."
                );

            // The extension test is case-sensitive, so a path ending in ".MSP" is rejected.
            if (!patchLocation.EndsWith(".msi") && !patchLocation.EndsWith(".msp"))
                throw new Exception("Patch file was neither a .msi or .msp");

            X509Certificate2 certificateObject = null;
            bool certificateIsGood = false;
            // Loading a certificate from a signed file gives its signer certificate, which names
            // the signer but says nothing about the file content; that is why FileSignatureIsValid
            // is also required.
            certificateObject = new X509Certificate2(patchLocation);
            // The && short-circuits, so WinVerifyTrust is skipped when the chain check already
            // fails.
            certificateIsGood = certificateObject.Verify() && FileSignatureIsValid(patchLocation);

            if (certificateIsGood)
            {
                // Example: the subject "CN=Name, O=Org" splits into "CN=Name", then into "CN" and
                // "Name", and the last piece is compared.
                string[] certificateIssuerInfo = certificateObject.SubjectName.Name.Split(',');
                string[] certificateIssuerName = certificateIssuerInfo[0].Split('=');

                if (certificateIssuerName.Length > 0 && certificateIssuerInfo.Length > 0)
                {
                    return certificateIssuerName[
                            certificateIssuerName.Length - 1
                        ] == "Seltenix Corporation";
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

        /// <summary>
        /// Checks the file's own Authenticode signature (its content against the signed hash) with WinVerifyTrust.
        /// </summary>
        private static bool FileSignatureIsValid(string patchLocation)
        {
            // The structure holding the file path is copied to unmanaged memory that WINTRUST_DATA
            // points to; the finally block releases the copied string, then the block itself.
            WinTrustFileInfo fileInfo = new WinTrustFileInfo();
            fileInfo.cbStruct = Marshal.SizeOf(typeof(WinTrustFileInfo));
            fileInfo.pcwszFilePath = patchLocation;
            WinTrustData data = new WinTrustData();
            data.cbStruct = Marshal.SizeOf(typeof(WinTrustData));
            data.dwUIChoice = 2;        // WTD_UI_NONE
            data.dwUnionChoice = 1;     // WTD_CHOICE_FILE
            data.pFile = Marshal.AllocHGlobal(fileInfo.cbStruct);
            Marshal.StructureToPtr(fileInfo, data.pFile, false);
            try
            {
                // A result of 0 means the signature is trusted; with no window handle and no UI,
                // the call never prompts.
                return WinVerifyTrust(IntPtr.Zero, WINTRUST_ACTION_GENERIC_VERIFY_V2, ref data) == 0;
            }
            finally
            {
                Marshal.DestroyStructure(data.pFile, typeof(WinTrustFileInfo));
                Marshal.FreeHGlobal(data.pFile);
            }
        }

        private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WinTrustData pWVTData);

        /// <summary>
        /// Sequential layout copies fields in declared order, so order and Unicode charset must
        /// match the native structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public int cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public int cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public int dwUIChoice;
            public int fdwRevocationChecks;
            public int dwUnionChoice;
            public IntPtr pFile;
            public int dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public int dwProvFlags;
            public int dwUIContext;
        }
    }
}
