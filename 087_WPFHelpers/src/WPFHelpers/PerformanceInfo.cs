using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace WPFHelpers
{
    /// <summary>
    /// The figures the programs watch while they run: the CPU use of the process since the last
    /// reading, the share of physical memory in use and the share of a drive that is full.
    /// </summary>
    public static class PerformanceInfo
    {
        private static readonly object sync = new object();
        private static TimeSpan lastProcessorTime;
        private static DateTime lastReading;

        [StructLayout(LayoutKind.Sequential)]
        private struct MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX buffer);

        /// <summary>
        /// Starts the CPU reading: the next GetCpuUsage measures from here.
        /// </summary>
        public static void Initialize()
        {
            lock (sync)
            {
                using (Process process = Process.GetCurrentProcess())
                    lastProcessorTime = process.TotalProcessorTime;
                lastReading = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// The CPU use of this process, in percent of all processors, since the last reading.
        /// </summary>
        public static decimal GetCpuUsage()
        {
            lock (sync)
            {
                TimeSpan processorTime;
                using (Process process = Process.GetCurrentProcess())
                    processorTime = process.TotalProcessorTime;
                DateTime now = DateTime.UtcNow;
                if (lastReading == default)
                {
                    lastProcessorTime = processorTime;
                    lastReading = now;
                    return 0;
                }
                double elapsed = (now - lastReading).TotalMilliseconds * Environment.ProcessorCount;
                double used = (processorTime - lastProcessorTime).TotalMilliseconds;
                lastProcessorTime = processorTime;
                lastReading = now;
                if (elapsed <= 0)
                    return 0;
                return Math.Round((decimal)Math.Min(100.0, used * 100.0 / elapsed), 2);
            }
        }

        /// <summary>
        /// The share of physical memory in use, in percent.
        /// </summary>
        public static decimal GetMemoryOccupiedPercent()
        {
            if (OperatingSystem.IsWindows())
            {
                var status = new MEMORYSTATUSEX { dwLength = (uint)Marshal.SizeOf<MEMORYSTATUSEX>() };
                if (GlobalMemoryStatusEx(ref status) && status.ullTotalPhys > 0)
                    return Math.Round(100m * (status.ullTotalPhys - status.ullAvailPhys) / status.ullTotalPhys, 2);
                return 0;
            }
            // Elsewhere the kernel's figures: MemTotal and MemAvailable in /proc/meminfo (kB).
            try
            {
                var values = File.ReadAllLines("/proc/meminfo")
                    .Select(line => line.Split(':'))
                    .Where(parts => parts.Length == 2)
                    .ToDictionary(parts => parts[0].Trim(), parts => decimal.Parse(parts[1].Trim().Split(' ')[0]));
                decimal total = values["MemTotal"];
                decimal available = values["MemAvailable"];
                return total > 0 ? Math.Round(100m * (total - available) / total, 2) : 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// The share of the drive that is full, in percent.
        /// </summary>
        public static decimal GetDriverMemoryOccupiedPercent(DriveInfo driver)
        {
            if (driver == null || !driver.IsReady || driver.TotalSize <= 0)
                return 0;
            return Math.Round(100m * (driver.TotalSize - driver.TotalFreeSpace) / driver.TotalSize, 2);
        }
    }
}
