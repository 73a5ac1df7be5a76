// Stand-in for Windows' security layer under Mono: the machine's account database.
namespace WindowsSecurityStandIn
{
    using System;
    using System.Security.Cryptography;
    using System.Security.Principal;
    using System.Text;
    using Mono.Unix.Native;

    /// <summary>
    /// Maps this machine's Unix users and groups to accounts of a machine domain: user uid to RID
    /// 1000 + 2*uid, group gid to RID 1001 + 2*gid, with the built-in Administrator (500) and
    /// Guest (501).
    /// </summary>
    internal static class Accounts
    {
        /// <summary>
        /// S-1-5-21-a-b-c, with a, b and c taken from a hash of the machine name, so that it stays
        /// the same on every run.
        /// </summary>
        public static readonly SecurityIdentifier DomainSid = MachineDomainSid();

        public static SecurityIdentifier CurrentUserSid
        {
            get { return UserSid(Syscall.getuid()); }
        }

        public static SecurityIdentifier UserSid(uint uid)
        {
            return Account(1000 + 2L * uid);
        }

        public static SecurityIdentifier GroupSid(uint gid)
        {
            return Account(1001 + 2L * gid);
        }

        /// <summary>
        /// The SID of "name" or "MACHINE\name", or null when no such account is here.
        /// </summary>
        public static SecurityIdentifier FindSid(string name)
        {
            string prefix = Environment.MachineName + "\\";

            if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                name = name.Substring(prefix.Length);
            }

            if (string.Equals(name, "Administrator", StringComparison.OrdinalIgnoreCase)) return Account(500);
            if (string.Equals(name, "Guest", StringComparison.OrdinalIgnoreCase)) return Account(501);

            Passwd user = Syscall.getpwnam(name);
            if (user != null) return UserSid(user.pw_uid);

            Group group = Syscall.getgrnam(name);
            return group == null ? null : GroupSid(group.gr_gid);
        }

        /// <summary>
        /// "MACHINE\name" of a machine account's SID, or null when the SID names none.
        /// </summary>
        public static string FindName(SecurityIdentifier sid)
        {
            if (sid.AccountDomainSid != DomainSid) return null;

            string value = sid.Value;
            long rid = long.Parse(value.Substring(value.LastIndexOf('-') + 1));
            string name = null;

            if (rid == 500)
            {
                name = "Administrator";
            }
            else if (rid == 501)
            {
                name = "Guest";
            }
            else if (rid >= 1000 && rid % 2 == 0)
            {
                Passwd user = Syscall.getpwuid((uint)((rid - 1000) / 2));
                if (user != null) name = user.pw_name;
            }
            else if (rid >= 1001)
            {
                Group group = Syscall.getgrgid((uint)((rid - 1001) / 2));
                if (group != null) name = group.gr_name;
            }

            return name == null ? null : Environment.MachineName + "\\" + name;
        }

        private static SecurityIdentifier MachineDomainSid()
        {
            byte[] hash;

            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
            }

            return new SecurityIdentifier(string.Format("S-1-5-21-{0}-{1}-{2}",
                BitConverter.ToUInt32(hash, 0), BitConverter.ToUInt32(hash, 4), BitConverter.ToUInt32(hash, 8)));
        }

        private static SecurityIdentifier Account(long rid)
        {
            return new SecurityIdentifier(DomainSid.Value + "-" + rid);
        }
    }
}
