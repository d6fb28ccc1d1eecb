/*
 * Scans running processes for one of two Surveyor executables and reports whether either is
 * running.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Management;
using Microsoft.Win32;
using Seltenix.StarGate.SDK;

using NUnit.Framework;

namespace Seltenix.EcoTool
{
    static class VersionValidator
    {


        /// <summary>
        /// Determines if Surveyor Enterprise SuperDistribution
        /// Is Run at the same time as the professional edition.
        /// </summary>
         public static bool IsSurveyorEnterpriseRunning()
        {
            Process[] processes = Process.GetProcesses();

            foreach (Process process in processes)
            {
                bool binfilenameDone = false;
                // Matching on ProcessName is an ordinal, case-sensitive substring test.
                if (process.ProcessName.Contains("SurveyorSD"))
                {
                    
                    // Reading MainModule can itself throw for processes whose modules cannot be
                    // inspected.
                    if (process.MainModule.FileName.EndsWith("SurveyorSD.exe"))
                    {
                        return true;
                    }
                    binfilenameDone = true;
                }
                if (process.ProcessName.Contains("SurveyorSession"))
                {
                    
                    if (process.MainModule.FileName.EndsWith("SurveyorSession.exe"))
                    {
                        return true;
                    }
                    binfilenameDone = true;
                }
                // A name match whose file path does not end with the expected executable stops the
                // whole scan with an exception rather than returning false.
                if (binfilenameDone)
                {
                    throw new ApplicationException("somthing wrong with SurveyorSD.exe or SurveyorSession.exe file ? is it run from actual SurveyorSD.exe or SurveyorSession.exe?");
                }
            }
            return false;
        }

        
    }
}
