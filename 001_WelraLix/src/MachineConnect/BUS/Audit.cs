/*
 * Writes audit entries as indented JSON files under an audits folder in the application directory.
 * It also measures directory sizes, which AllenBradleyLegacy uses to decide whether audits may be
 * written at all.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace WelraLix.MachineConnect.BUS
{
    public static class Audit
    {
        public static void WriteAuditEntry(string entryMessage, long assetId, bool writeToDisk)
        {
            // The caller passes the on/off decision in, so nothing is created, not even the
            // folder, when it is false.
            if (!writeToDisk)
                return;

            //  Step 1:  Package the auditEntry
            var auditEntry = new AuditTrail()
            {
                Message = entryMessage,
                AuditDt = DateTime.UtcNow,
                AuditTypeID = 3,
                PageLink = "Machine Connect",
                AssetID = assetId
            };

            //  Step 2:  Write a json file of the auditEntry
            var fileName = $"audit_{DateTime.UtcNow.Ticks.ToString()}.json";

            if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + @"audits"))
                Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + @"audits");

            // The file name comes from UTC ticks and File.CreateText overwrites an existing file,
            // so two entries written in the same tick leave only the later one.
            using (StreamWriter sw = File.CreateText(AppDomain.CurrentDomain.BaseDirectory + @"audits\" + fileName))
            {
                sw.Write(JsonConvert.SerializeObject(auditEntry, Newtonsoft.Json.Formatting.Indented));
            }
        }

        //https://stackoverflow.com/questions/33534959/directory-size-in-editsettingsdirectorysizeinbytes-c-sharp-code
        public static long DirSize(DirectoryInfo d)
        {
            // Sums the byte lengths of all files, recursing into every subdirectory. An unreadable
            // folder makes GetFiles or GetDirectories throw.
            long size = 0;
            // Add file sizes.
            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis)
            {
                size += fi.Length;
            }
            // Add subdirectory sizes.
            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo di in dis)
            {
                size += DirSize(di);
            }
            return size;
        }
    }
}
