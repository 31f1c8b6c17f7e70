/*
 * Reads version resource fields from the file of the assembly holding this code, not the caller's,
 * on every property access.
 */
using System;
using System.Reflection;
using System.Diagnostics;

namespace Lily.Extensions
{
    public static class ProductVersion
    {
        public static string FullDescription
        {
            get
            {
                Assembly a = Assembly.GetExecutingAssembly();
                FileVersionInfo v = FileVersionInfo.GetVersionInfo(a.Location);
                return v.FileDescription + " build " + v.ProductVersion + " " + v.LegalCopyright;
            }
        }

        public static string Version
        {
            get
            {
                Assembly a = Assembly.GetExecutingAssembly();
                FileVersionInfo v = FileVersionInfo.GetVersionInfo(a.Location);
                return v.ProductVersion;
            }
        }

    }
}
