using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Draverix;
using UnityEngine;

namespace lordalio
{
    /// <summary>
    /// Members the other pieces call on LocalDataPlayer and no piece defined: the resets of the
    /// shared pcap and bag buffers, the pcap link-type check, and the start positions that
    /// ChioseStartFrameByType turns realFrameid into for each format.
    /// </summary>
    public partial class LocalDataPlayer : MonoBehaviour
    {
        #region Pcap buffers

        /// <summary>Largest pcap record kept (tcpdump's default snapshot length).</summary>
        private const int PcapRecordBufferSize = 262144;

        /// <summary>Largest UDP datagram (the reassembly buffers hold one each).</summary>
        private const int PcapDatagramBufferSize = 65536;

        /// <summary>
        /// Makes the shared pcap state ready for a new pass over a capture: the 24-byte global
        /// header, the 16-byte record header, one record, the two reassembly buffers of
        /// Pcap_GetBytesFromReadFiles, the 12000-byte search chunk of GotoJumpFrame, and the
        /// counters ("no IP id yet" is -1).
        /// </summary>
        private void ResetPcap_GetBytesAttribute()
        {
            pcapHeader_24 = new byte[24];
            packetHeader_16Bytes = new byte[16];
            if (data_pcap == null || data_pcap.Length != PcapRecordBufferSize)
            {
                data_pcap = new byte[PcapRecordBufferSize];
            }
            else
            {
                Array.Clear(data_pcap, 0, data_pcap.Length);
            }
            usefullDataArrList = new List<byte[]> { new byte[PcapDatagramBufferSize], new byte[PcapDatagramBufferSize] };
            if (tempBytes == null || tempBytes.Length < 12000)
            {
                tempBytes = new byte[12000];
            }
            lineID_1 = -1;
            lineID_2 = -1;
            lineID = 0;
            line = 0;
            canRead = true;
            alreadyReadLength = 0;
            len_16 = 0;
            caplen = 0;
            index = 0;
            isVLAN = false;
            pcapReadPercent = 0;
        }

        /// <summary>
        /// Checks the pcap global header already read into pcapHeader_24 from
        /// <paramref name="fs"/> and gives its link type (1 Ethernet, 113 Linux cooked) in
        /// <paramref name="linkType"/>, read in the byte order the magic number shows (the
        /// caller reads it little-endian). A file that is no classic pcap (too short, or another
        /// magic such as pcapng) gives -1. The stream position is not changed.
        /// </summary>
        private void ReadLinkType(FileStream fs, ref int linkType)
        {
            if (fs == null || fs.Length < 24 || pcapHeader_24 == null || pcapHeader_24.Length < 24)
            {
                linkType = -1;
                this.linkType = linkType;
                return;
            }
            byte b0 = pcapHeader_24[0], b1 = pcapHeader_24[1], b2 = pcapHeader_24[2], b3 = pcapHeader_24[3];
            bool littleEndian = (b0 == 0xD4 && b1 == 0xC3 && b2 == 0xB2 && b3 == 0xA1) || (b0 == 0x4D && b1 == 0x3C && b2 == 0xB2 && b3 == 0xA1);
            bool bigEndian = (b0 == 0xA1 && b1 == 0xB2 && b2 == 0xC3 && b3 == 0xD4) || (b0 == 0xA1 && b1 == 0xB2 && b2 == 0x3C && b3 == 0x4D);
            if (littleEndian)
            {
                // The upper 16 bits of the field may carry FCS information; the link type is the
                // lower 16.
                linkType = Utils.Instance.Beltarix_BitConvertToint32(pcapHeader_24, 20) & 0xFFFF;
            }
            else if (bigEndian)
            {
                linkType = (pcapHeader_24[22] << 8) | pcapHeader_24[23];
            }
            else
            {
                linkType = -1;
            }
            this.linkType = linkType;
        }

        /// <summary>
        /// Would decode the spherical datagram held in Getcframe_Velnovik's local
        /// tempInnodatapacketBytes, which this method cannot see. It is reached only for item
        /// type 1 when that is not ItemType.Cframe_Item; as ItemType.Cframe_Item is 1, type-1
        /// datagrams go as raw packets to the SDK conversion instead, and this yields nothing.
        /// </summary>
        private IEnumerable<beltarix_cframe> GetCframe()
        {
            yield break;
        }

        #endregion

        #region ROS bag buffers

        /// <summary>
        /// Allocates the scratch arrays the bag readers fill (length prefixes of 4 bytes, the
        /// 12-byte index entries and PointCloud2 fields, the 16-byte std header) and forgets the
        /// reference frame ids, so the first message of this pass sets them again. The image
        /// size is forgotten too, so the first image of the pass makes a new texture and starts
        /// PlayBagImageMsg again (Play and Pause stop all coroutines).
        /// </summary>
        private void ResetBagMsgData()
        {
            headerLenArray = new byte[4];
            field_lenArray = new byte[4];
            field_name_valueArray = new byte[128];
            connectHeaderLenArray = new byte[4];
            conn_data_lenArray = new byte[4];
            lenArray = new byte[4];
            chunk_header_lenArray = new byte[4];
            message_lenArrayx = new byte[4];
            message_header_lenArray = new byte[4];
            index_data_lenArray = new byte[4];
            indexDataTimeArray = new byte[4];
            time_offset_Array = new byte[12];
            stdMsg_header_LenArray = new byte[4];
            stdmsg_Array = new byte[16];
            img_format_lenArr = new byte[4];
            img_formatArr = new byte[0];
            imgByteLenArr = new byte[4];
            pointCloudSizeArray = new byte[12];
            name_len_array = new byte[4];
            offset_len_array = new byte[4];
            datatype_len_array = new byte[1];
            datatype_len_count = new byte[4];
            is_bigendian_array = new byte[1];
            point_step_array = new byte[4];
            row_step_array = new byte[4];
            data_dense_array = new byte[4];

            frame_IDName = "";
            frame_IDName_pic = "";
            width = 0;
            height = 0;
        }

        #endregion

        #region Frame count of the readers that keep none

        /// <summary>
        /// For the readers that do not count the frames they read (PCD, CSV, pcap, the beltarix_pc
        /// types the SDK converts) or do not skip frames by speed (Apollo records):
        /// keeps frame_id at the number in the file of the frame passed on, counted from the start
        /// frame, and from 2x up passes on only the frames whose number is a multiple of the
        /// speed, as the counting readers (beltarix_pc_xyz, bag) do. Readfiles shows that number
        /// as progress from 2x up.
        /// </summary>
        private IEnumerable CountFrames(IEnumerable frames)
        {
            uint count = (uint)Math.Max(realFrameid - 1, 0);
            foreach (object frame in frames)
            {
                if (frame != null)
                {
                    frame_id = ++count;
                    if (LocalDataController.Instance.PlaySpeed >= 2 && count % LocalDataController.Instance.PlaySpeed != 0)
                    {
                        continue;
                    }
                }
                yield return frame;
            }
        }

        #endregion

        #region Start positions (ChioseStartFrameByType)

        /// <summary>Item types that start a point-cloud datagram in a capture.</summary>
        private static bool IsFrameStartItemType(byte itemType)
        {
            return itemType == (byte)ItemType.Cframe_Item || itemType == (byte)ItemType.Cframe_ColorStream_Item || itemType == (byte)ItemType.Cframe_GrayStream_Item || itemType == (byte)ItemType.Cframe_ColorStream_ZW_Item || itemType == (byte)ItemType.Cframe_GrayStream_DW_Item || itemType == (byte)ItemType.Cframe_ColorStream_DW_Item || itemType == (byte)ItemType.Cframe_GrayStream_ZW_Item;
        }

        /// <summary>
        /// PCD start for Getcframe_Pcd. ASCII data: the frame id to start at (the reader looks for
        /// the first row with that id). Binary data: the byte offset after the header of the first
        /// record of that frame. Frame n is the id first id + n - 1, as the probe counts them.
        /// Frame 1, a file without frame_id, and multi-file playback (one file per step) start
        /// at 0.
        /// </summary>
        private long GetIDPPCDStartIndex(string openfile, int frame, int maxFrame)
        {
            // Paused after the last frame, the next frame to read is past the end: the last
            // frame is read again.
            frame = maxFrame > 0 ? Math.Min(frame, maxFrame) : frame;
            if (frame <= 1 || LocalDataController.Instance.currentPlayingFilesType == PlayingFilesType.multiPcd || !File.Exists(openfile))
            {
                return 0;
            }
            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                // Header lines are read from the raw bytes so the data offset counts the line
                // endings exactly.
                string[] fields = null, sizes = null, types = null, counts = null;
                string dataType = "";
                long dataOffset = 0;
                StringBuilder lineText = new StringBuilder();
                int value;
                bool headerDone = false;
                while (!headerDone && (value = fs.ReadByte()) >= 0)
                {
                    dataOffset++;
                    if (value != '\n')
                    {
                        if (value != '\r')
                        {
                            lineText.Append((char)value);
                        }
                        continue;
                    }
                    string headerLine = lineText.ToString().Trim();
                    lineText.Clear();
                    string[] parts = headerLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 0 || headerLine.StartsWith("#"))
                    {
                        continue;
                    }
                    switch (parts[0].ToUpperInvariant())
                    {
                        case "FIELDS": fields = parts; break;
                        case "SIZE": sizes = parts; break;
                        case "TYPE": types = parts; break;
                        case "COUNT": counts = parts; break;
                        case "DATA":
                            dataType = parts.Length > 1 ? parts[1].ToLowerInvariant() : "";
                            headerDone = true;
                            break;
                    }
                }
                if (!headerDone || fields == null)
                {
                    return 0;
                }
                int frameIdColumn = Array.IndexOf(fields, "frame_id") - 1;
                if (frameIdColumn < 0)
                {
                    return 0;
                }

                if (dataType == "ascii")
                {
                    string firstRow;
                    using (StreamReader reader = new StreamReader(fs, Encoding.ASCII, false, 4096, true))
                    {
                        do
                        {
                            firstRow = reader.ReadLine();
                        }
                        while (firstRow != null && firstRow.Trim().Length == 0);
                    }
                    if (firstRow == null)
                    {
                        return 0;
                    }
                    string[] cells = firstRow.Split(new[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                    if (frameIdColumn >= cells.Length)
                    {
                        return 0;
                    }
                    return Utils.Instance.StringToUintNumber(cells[frameIdColumn]) + (long)frame - 1;
                }

                if (dataType != "binary" || sizes == null || types == null)
                {
                    return 0;
                }
                // Record layout: SIZE x COUNT bytes per field, in field order.
                int recordSize = 0;
                int frameIdOffset = 0;
                string frameIdKey = "";
                for (int i = 1; i < fields.Length && i < sizes.Length && i < types.Length; i++)
                {
                    int size = int.Parse(sizes[i], CultureInfo.InvariantCulture);
                    int count = counts != null && i < counts.Length ? int.Parse(counts[i], CultureInfo.InvariantCulture) : 1;
                    if (i - 1 == frameIdColumn)
                    {
                        frameIdOffset = recordSize;
                        frameIdKey = sizes[i] + types[i].ToUpperInvariant();
                    }
                    recordSize += size * count;
                }
                if (recordSize <= 0 || frameIdOffset + ReadPcdNumberSize(frameIdKey) > recordSize)
                {
                    return 0;
                }

                fs.Seek(dataOffset, SeekOrigin.Begin);
                byte[] block = new byte[recordSize * 4096];
                long recordIndex = 0;
                long target = -1;
                long previousId = long.MinValue;
                long lastFrameStart = 0;
                int read;
                while ((read = ReadFull(fs, block)) >= recordSize)
                {
                    int records = read / recordSize;
                    for (int r = 0; r < records; r++, recordIndex++)
                    {
                        long id = ReadPcdNumber(frameIdKey, block, r * recordSize + frameIdOffset);
                        if (target < 0)
                        {
                            target = id + frame - 1;
                        }
                        if (id != previousId)
                        {
                            lastFrameStart = recordIndex * recordSize;
                            previousId = id;
                            if (id >= target)
                            {
                                return lastFrameStart;
                            }
                        }
                    }
                    if (read < block.Length)
                    {
                        break;
                    }
                }
                return lastFrameStart;
            }
        }

        private static int ReadPcdNumberSize(string key)
        {
            switch (key)
            {
                case "1U": case "1I": return 1;
                case "2U": case "2I": return 2;
                case "4U": case "4I": case "4F": return 4;
                case "8U": case "8I": case "8F": case "8D": return 8;
                default: return int.MaxValue / 2;
            }
        }

        private static long ReadPcdNumber(string key, byte[] data, int offset)
        {
            Utils u = Utils.Instance;
            switch (key)
            {
                case "1U": return u.Beltarix_BitConvertToByte(data, offset);
                case "1I": return (sbyte)u.Beltarix_BitConvertToByte(data, offset);
                case "2U": return u.Beltarix_BitConvertToUint16(data, offset);
                case "2I": return u.Beltarix_BitConvertToInt16(data, offset);
                case "4U": return u.Beltarix_BitConvertToUint32(data, offset);
                case "4I": return u.Beltarix_BitConvertToint32(data, offset);
                case "4F": return (long)u.Beltarix_BitConvertToFloat(data, offset);
                case "8U": case "8I": return (long)u.Beltarix_BitConvertToUint64(data, offset);
                case "8F": case "8D": return (long)u.Beltarix_BitConvertToDouble(data, offset);
                default: return 0;
            }
        }

        /// <summary>Fills <paramref name="buffer"/> as far as the stream allows; returns the bytes read.</summary>
        private static int ReadFull(Stream stream, byte[] buffer)
        {
            int total = 0;
            int n;
            while (total < buffer.Length && (n = stream.Read(buffer, total, buffer.Length - total)) > 0)
            {
                total += n;
            }
            return total;
        }

        /// <summary>
        /// CSV start for Getcframe_CSV: the frame id to start at, first id (second line) +
        /// frame - 1. The reader looks for the first row whose frame_id text equals it.
        /// </summary>
        private long GetIDPCSVStartIndex(string openfile, int frame, int maxFrame)
        {
            frame = maxFrame > 0 ? Math.Min(frame, maxFrame) : frame;
            if (!File.Exists(openfile))
            {
                return 0;
            }
            using (StreamReader reader = new StreamReader(openfile))
            {
                string header = reader.ReadLine();
                if (header == null)
                {
                    return 0;
                }
                string[] columns = header.Split(',').Select(c => c.Trim()).ToArray();
                int frameIdColumn = Array.IndexOf(columns, "frame_id");
                string firstRow = reader.ReadLine();
                if (frameIdColumn < 0 || firstRow == null)
                {
                    return 0;
                }
                string[] cells = firstRow.TrimEnd().Split(',');
                if (frameIdColumn >= cells.Length)
                {
                    return 0;
                }
                return Utils.Instance.StringToIntNumber(cells[frameIdColumn]) + (long)Math.Max(frame, 1) - 1;
            }
        }

        /// <summary>
        /// Pcap start: the LiDAR frame index to start at, the first frame index in the capture +
        /// frame - 1 (the pcap reader and the step logic compare ReadFileOffset with the frame
        /// index of the packets).
        /// </summary>
        private long GetIDPPCAPStartIndex(string openfile, int frame, int maxFrame)
        {
            frame = maxFrame > 0 ? Math.Min(frame, maxFrame) : frame;
            if (!TryGetFirstPcapFrameId(openfile, out ulong firstId))
            {
                return 0;
            }
            return (long)firstId + Math.Max(frame, 1) - 1;
        }

        /// <summary>
        /// Frame index (packet offset 26) of the first point-cloud datagram in a capture: the
        /// first UDP packet (first fragment) whose payload starts with 6A 17, has a frame-start
        /// item type and a nonzero item count.
        /// </summary>
        private bool TryGetFirstPcapFrameId(string openfile, out ulong frameId)
        {
            frameId = 0;
            if (!File.Exists(openfile))
            {
                return false;
            }
            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                byte[] globalHeader = new byte[24];
                if (ReadFull(fs, globalHeader) < 24)
                {
                    return false;
                }
                bool bigEndian = globalHeader[0] == 0xA1 && globalHeader[1] == 0xB2;
                bool littleEndian = globalHeader[3] == 0xA1 && globalHeader[2] == 0xB2;
                if (!bigEndian && !littleEndian)
                {
                    return false;
                }
                int link = bigEndian ? (globalHeader[22] << 8) | globalHeader[23] : BitConverter.ToInt32(globalHeader, 20) & 0xFFFF;
                if (link != 1 && link != 113)
                {
                    return false;
                }
                byte[] recordHeader = new byte[16];
                byte[] record = new byte[PcapRecordBufferSize];
                while (ReadFull(fs, recordHeader) == 16)
                {
                    int capturedLength = bigEndian
                        ? (recordHeader[8] << 24) | (recordHeader[9] << 16) | (recordHeader[10] << 8) | recordHeader[11]
                        : BitConverter.ToInt32(recordHeader, 8);
                    if (capturedLength < 0 || capturedLength > record.Length)
                    {
                        return false;
                    }
                    if (fs.Read(record, 0, capturedLength) < capturedLength)
                    {
                        return false;
                    }
                    int typeOffset = link == 1 ? 12 : 14;
                    int ipStart = typeOffset + 2;
                    if ((record[typeOffset] == 0x81 && record[typeOffset + 1] == 0x00) || (record[typeOffset] == 0x88 && record[typeOffset + 1] == 0xA8))
                    {
                        typeOffset += 4;
                        ipStart += 4;
                    }
                    if (capturedLength < ipStart + 20 || record[typeOffset] != 0x08 || record[typeOffset + 1] != 0x00 || (record[ipStart] >> 4) != 4)
                    {
                        continue;
                    }
                    int fragmentOffset = ((record[ipStart + 6] << 8) | record[ipStart + 7]) & 0x1FFF;
                    if (record[ipStart + 9] != Ethernet.UDP || fragmentOffset != 0)
                    {
                        continue;
                    }
                    int payload = ipStart + (record[ipStart] & 0x0F) * 4 + 8;
                    if (capturedLength < payload + 42 || record[payload] != 0x6A || record[payload + 1] != 0x17)
                    {
                        continue;
                    }
                    uint itemCount = (uint)(record[payload + 39] | (record[payload + 40] << 8) | (record[payload + 41] << 16));
                    if (!IsFrameStartItemType(record[payload + 38]) || itemCount == 0)
                    {
                        continue;
                    }
                    frameId = Utils.Instance.Beltarix_BitConvertToUint64(record, payload + 26);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// beltarix_pc / beltarix_pc_xyz start: the byte offset the reader seeks to. Packets are
        /// read back to back (u32 length at 10 includes the header, frame index u64 at 26); angle
        /// tables (item type 100/101) are not frames, but the last one met is kept in
        /// anglehv_table for the Co reader that starts after it. Frame n is the frame index first
        /// index + n - 1, as the probe counts them. The En and Co readers start at the first packet
        /// of that frame. The xyz reader and the spherical (item type 1) reader drop the first
        /// frame they meet after a nonzero offset, so they get the last packet of the frame
        /// before. Frame 1 starts at 0.
        /// </summary>
        private long GetIDPStartIndex(string openfile, int frame, int maxFrame)
        {
            frame = maxFrame > 0 ? Math.Min(frame, maxFrame) : frame;
            if (frame <= 1 || !File.Exists(openfile))
            {
                return 0;
            }
            const int headerLength = 54;
            bool readerDropsFirstFrame = openfile.ToLower().EndsWith(".beltarix_pc_xyz");
            bool firstTypeKnown = false;
            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                byte[] header = new byte[headerLength];
                long position = 0;
                long previousPacket = -1;
                long lastFrameStart = 0;
                long packetBeforeLastFrame = 0;
                ulong previousIdx = 0;
                bool haveFrame = false;
                ulong target = 0;
                while (position + headerLength <= fs.Length)
                {
                    fs.Seek(position, SeekOrigin.Begin);
                    if (ReadFull(fs, header) < headerLength || Utils.Instance.Beltarix_BitConvertToUint16(header, 0) != 0x176A)
                    {
                        break;
                    }
                    uint length = Utils.Instance.Beltarix_BitConvertToUint32(header, 10);
                    if (length < headerLength || position + length > fs.Length)
                    {
                        break;
                    }
                    byte itemType = header[38];
                    if (itemType == 100 || itemType == 101)
                    {
                        byte[] table = new byte[length];
                        fs.Seek(position, SeekOrigin.Begin);
                        if (ReadFull(fs, table) == table.Length)
                        {
                            anglehv_table = table;
                        }
                        position += length;
                        continue;
                    }
                    if (!firstTypeKnown)
                    {
                        firstTypeKnown = true;
                        if (itemType == 1)
                        {
                            readerDropsFirstFrame = true;
                        }
                    }
                    ulong idx = Utils.Instance.Beltarix_BitConvertToUint64(header, 26);
                    if (!haveFrame || idx != previousIdx)
                    {
                        if (!haveFrame)
                        {
                            target = idx + (ulong)(frame - 1);
                        }
                        haveFrame = true;
                        previousIdx = idx;
                        packetBeforeLastFrame = previousPacket < 0 ? 0 : previousPacket;
                        lastFrameStart = position;
                        if (idx >= target)
                        {
                            break;
                        }
                    }
                    previousPacket = position;
                    position += length;
                }
                return readerDropsFirstFrame ? packetBeforeLastFrame : lastFrameStart;
            }
        }

        #endregion
    }
}
