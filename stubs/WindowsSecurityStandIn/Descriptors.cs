// Stand-in for Windows' security layer under Mono: the security descriptors of named objects.
namespace WindowsSecurityStandIn
{
    using System;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Text;
    using Mono.Unix.Native;

    /// <summary>
    /// Keeps each file's, folder's or registry key's descriptor as SDDL, one file an object, in the
    /// folder that WINDOWS_SECURITY_STORE names (by default ~/.windows-security-store). An object
    /// with nothing stored has a default descriptor made from what the system knows of it.
    /// </summary>
    internal static class Descriptors
    {
        private const int Done = 0;
        private const int FileNotFound = 2;

        /// <summary>
        /// Loads the sections asked of the object's descriptor into the security object.
        /// </summary>
        public static int Get(NativeObjectSecurity security, string name, AccessControlSections sections)
        {
            string sddl = Load(security, name);
            if (sddl == null) return FileNotFound;

            security.SetSecurityDescriptorSddlForm(sddl, sections);
            return Done;
        }

        /// <summary>
        /// Merges the sections asked of the security object into the object's descriptor, and
        /// stores the result.
        /// </summary>
        public static int Set(NativeObjectSecurity security, string name, AccessControlSections sections)
        {
            string sddl = Load(security, name);
            if (sddl == null) return FileNotFound;

            // A fresh object of the same kind holds the merge, so that the caller's object keeps
            // only what it was given.
            NativeObjectSecurity merged = (NativeObjectSecurity)Activator.CreateInstance(security.GetType());
            merged.SetSecurityDescriptorSddlForm(sddl);
            merged.SetSecurityDescriptorSddlForm(security.GetSecurityDescriptorSddlForm(sections), sections);

            Directory.CreateDirectory(StoreFolder);
            File.WriteAllText(StorePath(security, name), merged.GetSecurityDescriptorSddlForm(AccessControlSections.All));
            return Done;
        }

        private static string StoreFolder
        {
            get
            {
                return Environment.GetEnvironmentVariable("WINDOWS_SECURITY_STORE")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".windows-security-store");
            }
        }

        /// <summary>
        /// A file or folder is stored under its full path, so that a relative name and the full
        /// one reach the same descriptor.
        /// </summary>
        private static string StorePath(NativeObjectSecurity security, string name)
        {
            if (!(security is RegistrySecurity)) name = Path.GetFullPath(name);
            return Path.Combine(StoreFolder, Uri.EscapeDataString(name) + ".sddl");
        }

        /// <summary>
        /// The stored or the default SDDL of the object, or null for a file or folder that does
        /// not exist.
        /// </summary>
        private static string Load(NativeObjectSecurity security, string name)
        {
            if (!(security is RegistrySecurity) && !File.Exists(name) && !Directory.Exists(name)) return null;

            string stored = StorePath(security, name);
            if (File.Exists(stored)) return File.ReadAllText(stored);

            return security is RegistrySecurity ? RegistryKeyDefault() : FileDefault(name);
        }

        /// <summary>
        /// The current user owns the key; the user, SYSTEM and Administrators have inherited full
        /// control.
        /// </summary>
        private static string RegistryKeyDefault()
        {
            string user = Accounts.CurrentUserSid.Value;
            string fullControl = ((int)RegistryRights.FullControl).ToString("x");
            return string.Format("O:{0}D:(A;ID;0x{1};;;{0})(A;ID;0x{1};;;SY)(A;ID;0x{1};;;BA)", user, fullControl);
        }

        /// <summary>
        /// Owner and group from the file's Unix owner and group, and inherited entries for them and
        /// Everyone from its mode bits.
        /// </summary>
        private static string FileDefault(string path)
        {
            Stat stat;
            Syscall.stat(path, out stat);
            uint mode = (uint)stat.st_mode;
            SecurityIdentifier owner = Accounts.UserSid(stat.st_uid);
            SecurityIdentifier group = Accounts.GroupSid(stat.st_gid);

            StringBuilder sddl = new StringBuilder();
            sddl.AppendFormat("O:{0}G:{1}D:", owner.Value, group.Value);
            AppendModeEntry(sddl, owner, mode >> 6);
            AppendModeEntry(sddl, group, mode >> 3);
            AppendModeEntry(sddl, new SecurityIdentifier(WellKnownSidType.WorldSid, null), mode);
            return sddl.ToString();
        }

        /// <summary>
        /// Appends an allow entry for the r, w and x bits at the bottom of bits; none when all three
        /// are clear.
        /// </summary>
        private static void AppendModeEntry(StringBuilder sddl, SecurityIdentifier sid, uint bits)
        {
            FileSystemRights rights = 0;
            if ((bits & 4) != 0) rights |= FileSystemRights.Read;
            if ((bits & 2) != 0) rights |= FileSystemRights.Write;
            if ((bits & 1) != 0) rights |= FileSystemRights.ExecuteFile;

            if (rights != 0)
            {
                sddl.AppendFormat("(A;ID;0x{0:x};;;{1})", (int)rights, sid.Value);
            }
        }
    }
}
