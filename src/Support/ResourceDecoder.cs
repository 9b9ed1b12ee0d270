// Stand-in: the program's string table and its decoder are not part of this source, and by the
// project's rule none is written, decoded or replaced by plain text. Decode therefore decodes
// nothing and throws, so every StringResources.GetString call fails (see README.md).
using System;
using System.IO;

namespace Support
{
    internal static class ResourceDecoder
    {
        internal static byte[] Decode(int key, Stream resource)
        {
            throw new NotSupportedException("The string table and its decoder are not part of this source.");
        }
    }
}
