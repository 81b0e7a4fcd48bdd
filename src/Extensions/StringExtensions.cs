/*
 * Extension methods that check whether a file name contains forbidden characters and strip the
 * extension from a full path. Missing, directory-less or unparsable paths come back as an empty
 * string.
 */
using System;
using System.IO;

namespace BrimerelFisher.Xcalibur.Gateshead.Extensions
{
    internal static class StringExtensions
    {
        public static bool IsFileNameValid(this string fileName)
        {
            var invalidChar = new[] { '/', ':', '*', '?', '"', '<', '>', '|', '.', ' ' };
            // Besides the single characters, this rejects the literal text of two backslashes
            // followed by r or n, matched case-insensitively; a single backslash alone is still
            // allowed.
            return fileName.IndexOfAny(invalidChar) < 0 && fileName.IndexOf("\\\\r", StringComparison.OrdinalIgnoreCase) < 0
                && fileName.IndexOf("\\\\n", StringComparison.OrdinalIgnoreCase) < 0;
        }

        public static bool IsFileNameValidIncludeBackslash(this string fileName)
        {
            var invalidChar = new[] { '/', ':', '*', '?', '"', '<', '>', '|', '.', ' ', '\\' };
            return fileName.IndexOfAny(invalidChar) < 0;
        }

        public static string ToFullFilePathWithoutExtensions(this string fullFilePath)
        {
            if (string.IsNullOrEmpty(fullFilePath))
                return string.Empty;
            try
            {
                string dir = Path.GetDirectoryName(fullFilePath);
                // A bare name has no directory part, so "Gradient.meth" yields empty, while
                // "C:\Methods\Gradient.meth" yields "C:\Methods\Gradient".
                return !string.IsNullOrWhiteSpace(dir) ? Path.Combine(dir, Path.GetFileNameWithoutExtension(fullFilePath)) : string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
