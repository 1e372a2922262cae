/*
 * Declares the string constants used as archive header tags, and a long-backed enum of section
 * status codes.
 */
using System;

namespace OBRAZO.Archive
{
    internal static class ArchiveHeaderStrings
    {
        internal const String START = "OBRAZO1";
        internal const String LITTLE_ENDIAN = "LIEN";
        internal const String BIG_ENDIAN = "BIEN";
        internal const String UTF8 = "UTF8";
    }

    public enum SectionInfo : long
    {
        None = 0,
        InvalidSectionSize = 1
    }
}
