// Stand-in helper shared by the device stand-ins in this folder (not part of any outside library):
// a device keeps its tag values in devices/<name>.txt beside the program, one tag=value a line.
using System;
using System.IO;
using System.Linq;

namespace OutsideLibraries
{
    internal static class DeviceFile
    {
        internal static string PathOf(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices", name + ".txt");
        }

        /// <summary>A missing file is a device that can't be reached; a missing tag is a failed read.</summary>
        internal static string Read(string name, string tag)
        {
            string path = PathOf(name);
            if (!File.Exists(path))
                throw new IOException("Device " + name + " can't be reached.");

            foreach (string line in File.ReadAllLines(path).Where(l => l.Contains("=")))
            {
                int eq = line.IndexOf('=');
                if (line.Substring(0, eq).Trim() == tag)
                    return line.Substring(eq + 1).Trim();
            }

            throw new IOException("Tag " + tag + " could not be read from device " + name + ".");
        }
    }
}
