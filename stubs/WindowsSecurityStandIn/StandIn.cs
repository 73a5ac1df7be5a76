// Stand-in for Windows' security layer under Mono: the patches that put it in Mono's place.
namespace WindowsSecurityStandIn
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using HarmonyLib;

    /// <summary>
    /// Patches the members of Mono that would reach Windows' security layer (the token, the account
    /// lookup, named objects' descriptors, SDDL's SIDs) and the shell's URL launch, so that this
    /// stand-in serves them in-process.
    /// </summary>
    public static class StandIn
    {
        private static readonly AccessTools.FieldRef<ObjectSecurity, CommonSecurityDescriptor> Descriptor =
            AccessTools.FieldRefAccess<ObjectSecurity, CommonSecurityDescriptor>("descriptor");
        private static readonly AccessTools.FieldRef<CommonSecurityDescriptor, ControlFlags> Flags =
            AccessTools.FieldRefAccess<CommonSecurityDescriptor, ControlFlags>("flags");

        private static bool installed;

        public static void Install()
        {
            if (installed) return;
            installed = true;

            Harmony harmony = new Harmony("WindowsSecurityStandIn");
            Patch(harmony, AccessTools.PropertyGetter(typeof(WindowsIdentity), "User"), "User");
            Patch(harmony, AccessTools.Method(typeof(NTAccount), "Translate"), "TranslateAccount");
            Patch(harmony, AccessTools.Method(typeof(SecurityIdentifier), "Translate"), "TranslateSid");
            Patch(harmony, AccessTools.Method(typeof(SecurityIdentifier), "ParseSddlForm",
                new[] { typeof(string), typeof(int).MakeByRefType() }), "ParseSddlForm");
            Type[] named = { typeof(string), typeof(AccessControlSections) };
            Patch(harmony, AccessTools.Method(typeof(NativeObjectSecurity), "InternalGet", named), "InternalGet");
            Patch(harmony, AccessTools.Method(typeof(NativeObjectSecurity), "InternalSet", named), "InternalSet");
            Patch(harmony, AccessTools.Method(typeof(Process), "Start", new[] { typeof(ProcessStartInfo) }), "Start");
            harmony.Patch(AccessTools.Method(typeof(ObjectSecurity), "CopySddlForm"),
                postfix: new HarmonyMethod(typeof(StandIn), "CopySddlForm"));
        }

        private static void Patch(Harmony harmony, MethodBase original, string prefix)
        {
            harmony.Patch(original, new HarmonyMethod(typeof(StandIn), prefix));
        }

        // Each prefix below returns false when it has done the work, and true to leave it to Mono.

        private static bool User(ref SecurityIdentifier __result)
        {
            __result = Accounts.CurrentUserSid;
            return false;
        }

        private static bool TranslateAccount(NTAccount __instance, Type targetType, ref IdentityReference __result)
        {
            SecurityIdentifier sid = targetType == typeof(SecurityIdentifier) ? Accounts.FindSid(__instance.Value) : null;
            if (sid == null) return true;

            __result = sid;
            return false;
        }

        private static bool TranslateSid(SecurityIdentifier __instance, Type targetType, ref IdentityReference __result)
        {
            string name = targetType == typeof(NTAccount) ? Accounts.FindName(__instance) : null;
            if (name == null) return true;

            __result = new NTAccount(name);
            return false;
        }

        /// <summary>
        /// Reads a numeric SID as "S-" and then digits and dashes only, up to the end of the text;
        /// aliases such as WD are left to Mono.
        /// </summary>
        private static bool ParseSddlForm(string sddlForm, ref int pos, ref SecurityIdentifier __result)
        {
            if (string.Compare(sddlForm, pos, "S-", 0, 2, StringComparison.OrdinalIgnoreCase) != 0) return true;

            int end = pos + 2;
            while (end < sddlForm.Length && (char.IsDigit(sddlForm[end]) || sddlForm[end] == '-')) end++;

            __result = new SecurityIdentifier(sddlForm.Substring(pos, end - pos));
            pos = end;
            return false;
        }

        private static bool InternalGet(NativeObjectSecurity __instance, string name, AccessControlSections includeSections, ref int __result)
        {
            __result = Descriptors.Get(__instance, name, includeSections);
            return false;
        }

        private static bool InternalSet(NativeObjectSecurity __instance, string name, AccessControlSections includeSections, ref int __result)
        {
            __result = Descriptors.Set(__instance, name, includeSections);
            return false;
        }

        /// <summary>
        /// Mono copies a descriptor's ACLs into a security object without their protection and
        /// auto-inheritance flags, which the system keeps (the P and AI of SDDL): they are copied
        /// here with the ACLs asked for.
        /// </summary>
        private static void CopySddlForm(ObjectSecurity __instance, CommonSecurityDescriptor sourceDescriptor, AccessControlSections includeSections)
        {
            ControlFlags copied = 0;
            if ((includeSections & AccessControlSections.Access) != 0) copied |= ControlFlags.DiscretionaryAclProtected | ControlFlags.DiscretionaryAclAutoInherited;
            if ((includeSections & AccessControlSections.Audit) != 0) copied |= ControlFlags.SystemAclProtected | ControlFlags.SystemAclAutoInherited;

            ref ControlFlags flags = ref Flags(Descriptor(__instance));
            flags = (flags & ~copied) | (Flags(sourceDescriptor) & copied);
        }

        /// <summary>
        /// Hands a URL that is to be shell-executed to xdg-open, the desktop's launcher.
        /// </summary>
        private static bool Start(ProcessStartInfo startInfo, ref Process __result)
        {
            Uri uri;
            if (!startInfo.UseShellExecute || !Uri.TryCreate(startInfo.FileName, UriKind.Absolute, out uri) || uri.IsFile) return true;

            __result = Process.Start(new ProcessStartInfo("xdg-open", startInfo.FileName) { UseShellExecute = false });
            return false;
        }
    }
}
