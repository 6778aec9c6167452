/*
 * Declares an opaque 40-byte struct with sequential layout for interop.
 */
using System.Runtime.InteropServices;

namespace nviewLib
{
    [StructLayout(LayoutKind.Sequential, Size = 40)]
    internal struct NvSetWindowRectData
    {
        /// <summary>
        /// The single long field gives the whole struct 8-byte alignment.
        /// </summary>
        private long alignment;
    }
}
