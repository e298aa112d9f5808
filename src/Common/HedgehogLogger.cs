/*
 * Appends timestamped, levelled lines to one log file and falls back to Unity's console only when
 * a write fails. The path is fixed once, in the static constructor, from the HEDGEHOG_LOG_PATH
 * environment variable or a relative default. All six public overloads funnel into one locked
 * writer, and the one-argument forms tag their lines with the module UNITY.
 */
using System;
using System.IO;
using UnityEngine;

namespace EVVOTIA.Common
{
    public static class HedgehogLogger
    {
        private static readonly object lockObj = new object();
        private static string logFilePath = null;

        static HedgehogLogger()
        {
            // Try env var first
            logFilePath = Environment.GetEnvironmentVariable("HEDGEHOG_LOG_PATH");
            if (string.IsNullOrEmpty(logFilePath))
            {
                
                // A relative name like this resolves against the process working directory.
                logFilePath = "HedgehogGaming.log";
            }
        }

        private static void WriteLog(string module, string level, string message)
        {
            // The lock serialises appends from threads in this process so that their lines do not
            // interleave.
            lock (lockObj)
            {
                try
                {
                    string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    // Each line ends with a bare "\n" on every platform, e.g. "2024-01-05 09:30:00
                    // [UNITY] INFO: started".
                    string logLine = timestamp + " [" + module + "] " + level + ": " + message + "\n";
                    // Each call opens, appends to and closes the file, so nothing is held open
                    // between calls.
                    File.AppendAllText(logFilePath, logLine, System.Text.Encoding.UTF8);
                }
                catch (Exception ex)
                {
                    Debug.LogError("Failed to write to log file: " + ex.Message);
                }
            }
        }

        public static void Info(string message)
        {
            WriteLog("UNITY", "INFO", message);
        }

        public static void Warn(string message)
        {
            WriteLog("UNITY", "WARN", message);
        }

        public static void Error(string message)
        {
            WriteLog("UNITY", "ERROR", message);
        }

        public static void Info(string module, string message)
        {
            WriteLog(module, "INFO", message);
        }

        public static void Warn(string module, string message)
        {
            WriteLog(module, "WARN", message);
        }

        public static void Error(string module, string message)
        {
            WriteLog(module, "ERROR", message);
        }
    }
}
