/*
 * Lets a type write its state to, and read it from, binary streams.
 */
using System.IO;

namespace eBay.Common.Shared.Interfaces
{
    public interface IBinarySerializable
    {
        void Write(BinaryWriter writer);
        void Read(BinaryReader reader);
    }
}
