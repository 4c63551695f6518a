using System.Runtime.InteropServices;

namespace SFC
{
    /// <summary>
    /// The headers of an encrypted file: the encrypted hash of the whole file first, then one header before each chunk.
    /// </summary>
    public static class FileAESEnc
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct DecHashStruct
        {
            // Base64 of the encrypted SHA-512 hash: 108 characters.
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 112)]
            public string AllHashCode;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct EncStruct
        {
            // Base64 of the chunk's 16-byte salt: 24 characters.
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string Encsalt;
            public int EncLength;
        }
    }
}
