using System;
using System.IO;

namespace SmartAgentCommon
{
    public static class P7MUTils
    {
        /// <summary>
        /// Verifies a .p7m and writes its signed content beside it, under the same name without ".p7m".
        /// </summary>
        /// <returns>The path of the extracted content.</returns>
        public static string extractFileFromP7m(string p7mPath)
        {
            string extracted = p7mPath.EndsWith(".p7m", StringComparison.OrdinalIgnoreCase)
                ? p7mPath.Substring(0, p7mPath.Length - ".p7m".Length)
                : p7mPath + ".content";
            File.WriteAllBytes(extracted, PKNETUtils.verify(null, File.ReadAllBytes(p7mPath)));
            return extracted;
        }
    }
}
