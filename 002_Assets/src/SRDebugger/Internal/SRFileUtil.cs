/*
 * Static file helpers: one deletes a directory tree and retries once if an IOException occurs, and
 * the other formats a signed byte count as a short string with a binary-unit suffix.
 */
using System;
using System.IO;
using System.Threading;

namespace SRDebugger.Internal
{
    public static class SRFileUtil
    {
        public static void DeleteDirectory(string path)
        {
            try
            {
                Directory.Delete(path, true);
            }
            catch (IOException)
            {
                // This is a crappy fix that im not sure why works...
                Thread.Sleep(0);
                // The second attempt runs after yielding the thread's time slice, and if it throws
                // too, the IOException reaches the caller.
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Format Bytes as human-readable strings
        /// Based on this: http://stackoverflow.com/questions/281640/how-do-i-get-a-human-readable-file-size-in-bytes-abbreviation-using-net
        /// </summary>
        public static string GetBytesReadable(long i)
        {
            string sign = (i < 0 ? "-" : "");
            long absolute = (i < 0 ? -i : i);
            double readable = absolute;
            string suffix;
            // Thresholds run from 2^60 down to 2^10. Each branch shifts by ten bits fewer than its
            // unit, which leaves a value 1024 times too large for the division below.
            if (absolute >= 0x1000000000000000) // Exabyte
            {
                suffix = "EB";
                readable = (absolute >> 50);
            }
            else if (absolute >= 0x4000000000000) // Petabyte
            {
                suffix = "PB";
                readable = (absolute >> 40);
            }
            else if (absolute >= 0x10000000000) // Terabyte
            {
                suffix = "TB";
                readable = (absolute >> 30);
            }
            else if (absolute >= 0x40000000) // Gigabyte
            {
                suffix = "GB";
                readable = (absolute >> 20);
            }
            else if (absolute >= 0x100000) // Megabyte
            {
                suffix = "MB";
                readable = (absolute >> 10);
            }
            else if (absolute >= 0x400) // Kilobyte
            {
                suffix = "KB";
                readable = absolute;
            }
            else
            {
                // Values under 1024 print whole with their own sign, so -12 gives -12 B.
                return i.ToString("0 B"); // Byte
            }
            // A final division instead of a full shift keeps up to three decimals: 1536 takes the
            // KB branch and gives 1.5, printed as 1.5 KB.
            readable = (readable / 1024);

            return sign + readable.ToString("0.### ") + suffix;
        }
    }
}
