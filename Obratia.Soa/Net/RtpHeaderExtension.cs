/*
 * Keeps a frame's header extension elements in the one-byte header form identified by 0xBEDE, in a
 * fixed 64 KB buffer, with length counting the bytes in use. Initialize copies the elements from
 * an incoming packet, AddExtension appends elements and GetExtension looks one up by identifier.
 * ExtendPacket then attaches the buffer to an outgoing packet. RtpFrame calls Initialize on a
 * frame's first packet and RemoveAllExtensions when the frame is released.
 */
using System;

namespace Obratia.Soa.Net
{
    [CLSCompliant(false)]
    public class RtpHeaderExtension
    {
        private byte[] buffer;
        private int length;

        public RtpHeaderExtension()
        {
            buffer = new byte[65536];
        }

        public void Initialize(RtpPacket packet)
        {
            // Resets first, so a packet without a usable 0xBEDE extension leaves the frame with
            // none.
            length = 0;

            if (!packet.IsExtended)
            {
                return;
            }

            if (packet.Extension.Identifier != 0xBEDE)
            {
                return;
            }

            int size = packet.Extension.Length;

            if (size < 0 || size > buffer.Length)
            {
                return;
            }

            length = size;

            Buffer.BlockCopy(packet.Extension.Buffer, packet.Extension.Offset, buffer, 0, length);
        }

        public void ExtendPacket(RtpPacket packet)
        {
            if (length > 0)
            {
                packet.IsExtended = true;
                packet.Extension.Identifier = 0xBEDE;
                // The packet refers to this buffer rather than a copy, so later changes here show
                // up in what the packet writes; SetExtension throws unless length is a multiple of
                // 4.
                packet.Extension.SetExtension(buffer, 0, length);
            }
        }

        public void RemoveAllExtensions()
        {
            length = 0;
        }

        public void AddExtension(byte[] data, int identifier)
        {
            int size = data.Length;
            int number = size % 4;
            // Pads so the header byte plus the data fill whole 32-bit words: 2 data bytes become
            // 1+2+1 = 4 bytes, and 4 data bytes become 1+4+3 = 8.
            size += 3 - number;
            // The high nibble holds the identifier and the low nibble the data length minus one,
            // so 2 bytes under identifier 3 give 0x31.
            buffer[length++] = (byte)((identifier << 4) | (data.Length - 1));
            Buffer.BlockCopy(data, 0, buffer, length, data.Length);
            // Zero-fills the padding, which GetExtension then skips as zero bytes.
            Array.Clear(buffer, length + data.Length, size - data.Length);
            length += size;
        }

        public byte[] GetExtension(int identifier)
        {
            int index = 0;

            while(index < length)
            {
                byte value = buffer[index++];

                // Zero bytes are padding between elements and are stepped over.
                if(value == 0x00)
                {
                    continue;
                }

                int size = (value & 0x0F) + 1;

                // Stops at an element that would run past the used length instead of reading
                // beyond it.
                if (index + size > length)
                {
                    break;
                }

                if (((value & 0xF0) >> 4) == identifier)
                {
                    byte[] extension = new byte[size];

                    Buffer.BlockCopy(buffer, index, extension, 0, size);

                    // Returns a copy of the first matching element's data; if nothing matches, the
                    // method returns null.
                    return extension;
                }

                index += size;
            }

            return null;
        }
    }
}
