/*
 * Finds a replay start point inside an open pcap stream, and decodes a block-structured binary
 * recording into point-cloud frames. GotoJumpFrame jumps to a byte offset proportional to
 * realFrameid, then scans 12000-byte chunks in tempBytes for a two-byte marker and reads that
 * packet's frame id. It walks backward until it finds a packet whose id is below ReadFileOffset,
 * or until the read position is within 24000 bytes of the start. It leaves the stream just before
 * that packet and records the marker offset in index. GetCframeFromLocalDataFile_bin is an
 * iterator that reads 54-byte block headers and their items, fills the shared beltarix_cpoints
 * array, and yields one Cframe whenever the header frame index changes. ApolloBBOX only holds
 * data.
 */
using SharpPcap;
using PacketDotNet;
using UnityEngine;
using Draverix;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System;

namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// Plain record for one box: type, id, pose, size, color code, frame id and timestamp. It
        /// has no behavior here.
        /// </summary>
        public class ApolloBBOX
        {
            public int boxtype;
            public int boxid;
            public Vector3 position;
            public Vector3 size;
            public Quaternion rotation;
            public int color;
            public int frame_id;
            public double timeStamp;
        }

        /// <summary>
        /// Moves fs_ReadPcap to a packet boundary for the requested frame. It sets isVLAN,
        /// frameID_pcap and index as side effects, so callers that read index or the stream
        /// position must call this first.
        /// </summary>
        void GotoJumpFrame(ref PcapPlayerStruct playerStruct, ref ReadPcapStruct pcapInfo)
        {
            // Frame 1 needs no jump, so the stream stays where it is.
            if (realFrameid == 1)
                return;

            // The position is a linear estimate moved back by 10000 bytes. Example: realFrameid
            // 51, MaxFrameCount 100 and allLength 1,000,000 give 0.5 × 1,000,000 − 10000 = 490000.
            long pos = (long)((realFrameid - 1) * 1f / MaxFrameCount * allLength) - 10000;
            pos = Math.Clamp(pos, 0, allLength);
            // If 12000 bytes or fewer remain after pos, no seek happens and scanning starts from
            // the current stream position.
            if (allLength - pos > 12000)
                playerStruct.fs_ReadPcap.Seek(pos, SeekOrigin.Begin);

            int readNum;
            bool searchStatus = true;
            while (searchStatus)
            {
                // A read of 0 or 1 byte means end of file. The search then stops and leaves the
                // stream wherever the reads left it.
                readNum = playerStruct.fs_ReadPcap.Read(tempBytes, 0, 12000);
                if (readNum < 2)
                {
                    searchStatus = false;
                    break;
                }
                // Only link types 1 and 113 are scanned. For any other value every chunk is read
                // and skipped until end of file.
                if (pcapInfo.linkType == 1)
                {
                    // Starting at 42 keeps i − 34 non-negative. The upper bound keeps the 8-byte
                    // frame id at i + 26 inside the bytes actually read.
                    for (int i = 42; i < readNum - 34; i++)
                    {
                        // Every branch below breaks, so only the first marker in a chunk decides
                        // the outcome. A chunk with no marker lets the loop read the next chunk
                        // forward.
                        if (tempBytes[i] == 0x6a && tempBytes[i + 1] == 0x17)
                        {
                            // The two bytes at i − 34 and i − 33 select the VLAN layout, which
                            // sits four bytes further into the packet and changes the seek
                            // offsets.
                            isVLAN = tempBytes[i - 34] == 129 && tempBytes[i - 33] == 0;
                            frameID_pcap = Utils.Instance.Beltarix_BitConvertToUint64(tempBytes, i + 26);
                            if (isVLAN == false)
                            {
                                // A frame id at or past ReadFileOffset means the scan landed too
                                // late, so it must move backward unless it is already near the
                                // start.
                                if (frameID_pcap >= (ulong)ReadFileOffset)
                                {
                                    // Within 24000 bytes of the start, a full step back is
                                    // impossible, so this packet is accepted as the landing point.
                                    if (playerStruct.fs_ReadPcap.Position - 24000 <= 0)
                                    {
                                        // Position minus readNum is the start of this chunk.
                                        // Adding i minus 42 minus 16 puts the next read 58 bytes
                                        // before the marker. The VLAN branches back up four more
                                        // bytes, and the linkType 113 branches two more.
                                        playerStruct.fs_ReadPcap.Seek(playerStruct.fs_ReadPcap.Position - readNum + i - 42 - 16, SeekOrigin.Begin);
                                        searchStatus = false;
                                        Debug.Log(i + "********");
                                        index = i;
                                        break;
                                    }
                                    else
                                    {
                                        // Position is chunk start plus readNum, so subtracting
                                        // 24000 after a full 12000-byte read puts the next read
                                        // one chunk before this chunk's start. Example: a chunk
                                        // read from 480000 ends at 492000, and the next read
                                        // begins at 468000.
                                        playerStruct.fs_ReadPcap.Seek(playerStruct.fs_ReadPcap.Position - 24000, SeekOrigin.Begin);
                                        break;
                                    }
                                }
                                else
                                {
                                    // The first packet found with an id below ReadFileOffset ends
                                    // the search, and the stream is left just before it.
                                    playerStruct.fs_ReadPcap.Seek(playerStruct.fs_ReadPcap.Position - readNum + i - 42 - 16, SeekOrigin.Begin);
                                    searchStatus = false;
                                    index = i;
                                    break;
                                }
                            }
                            else
                            {
                                // Same decision as the non-VLAN case, using the VLAN seek offset.
                                if (frameID_pcap >= (ulong)ReadFileOffset)
                                {
                                    if (playerStruct.fs_ReadPcap.Position - 24000 <= 0)
                                    {
                                        playerStruct.fs_ReadPcap.Seek(playerStruct.fs_ReadPcap.Position - readNum + i - 46 - 16, SeekOrigin.Begin);
                                        searchStatus = false;
                                        Debug.Log(i + "********");
                                        index = i;
                                        break;
                                    }
                                    else
                                    {
                                        playerStruct.fs_ReadPcap.Seek(playerStruct.fs_ReadPcap.Position - 24000, SeekOrigin.Begin);
                                        break;
                                    }
                                }
                                else
                                {
                                    playerStruct.fs_ReadPcap.Seek(playerStruct.fs_ReadPcap.Position - readNum + i - 46 - 16, SeekOrigin.Begin);
                                    searchStatus = false;
                                    index = i;
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (pcapInfo.linkType == 113)
                {
                    // The bounds are shifted by the two extra header bytes of this link type,
                    // keeping i − 34, i − 19 and i + 33 inside the chunk.
                    for (int i = 48; i < readNum - 36; i++)
                    {
                        // This link type also requires the byte 19 before the marker to equal the
                        // UDP protocol value, so fewer non-packet matches are accepted.
                        if (tempBytes[i] == 0x6a && tempBytes[i + 1] == 0x17 && tempBytes[i - (16 + 3)] == (int)BeltarixPacketProtocol.UDP)
                        {
                            isVLAN = tempBytes[i - 34] == 129 && tempBytes[i - 33] == 0;
                            frameID_pcap = Utils.Instance.Beltarix_BitConvertToUint64(tempBytes, i + 26);
                            if (isVLAN == false)
                            {
                                if (frameID_pcap >= (ulong)ReadFileOffset)
                                {
                                    if (playerStruct.fs_ReadPcap.Position - 24000 <= 0)
                                    {
                                        playerStruct.fs_ReadPcap.Seek(playerStruct.fs_ReadPcap.Position - readNum + i - 42 - 2 - 16, SeekOrigin.Begin);
                                        searchStatus = false;
                                        Debug.Log(i + "********");
                                        index = i;
                                        break;
                                    }
                                    else
                                    {
                                        playerStruct.fs_ReadPcap.Seek(playerStruct.fs_ReadPcap.Position - 24000, SeekOrigin.Begin);
                                        break;
                                    }
                                }
                                else
                                {
                                    playerStruct.fs_ReadPcap.Seek(playerStruct.fs_ReadPcap.Position - readNum + i - 42 - 2 - 16, SeekOrigin.Begin);
                                    searchStatus = false;
                                    index = i;
                                    break;
                                }
                            }
                            else
                            {
                                if (frameID_pcap >= (ulong)ReadFileOffset)
                                {
                                    if (playerStruct.fs_ReadPcap.Position - 24000 <= 0)
                                    {
                                        playerStruct.fs_ReadPcap.Seek(playerStruct.fs_ReadPcap.Position - readNum + i - 46 - 2 - 16, SeekOrigin.Begin);
                                        searchStatus = false;
                                        Debug.Log(i + "********");
                                        index = i;
                                        break;
                                    }
                                    else
                                    {
                                        playerStruct.fs_ReadPcap.Seek(playerStruct.fs_ReadPcap.Position - 24000, SeekOrigin.Begin);
                                        break;
                                    }
                                }
                                else
                                {
                                    playerStruct.fs_ReadPcap.Seek(playerStruct.fs_ReadPcap.Position - readNum + i - 46 - 2 - 16, SeekOrigin.Begin);
                                    searchStatus = false;
                                    index = i;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lazily yields one Cframe per distinct frame index found in consecutive block headers. A
        /// new frame is flushed only when a later header carries a different index, or at end of
        /// file.
        /// </summary>
        IEnumerable<Cframe> GetCframeFromLocalDataFile_bin(string openfile)
        {
            int dataheaderSize = 54;
            int readNum = 0;
            using FileStream fileStream = new FileStream(openfile, FileMode.Open, FileAccess.Read);

            // Every block header must start with this value; the first header that does not ends
            // the enumeration.
            ushort magic_number = 5994;
            ulong ts_us_start = 0, frame_idx = 0;
            uint item_number = 0, data_size = 0;
            ushort item_size = 0;
            byte[] dataheader_bytes = new byte[dataheaderSize];
            int j = 0, blockCount = 0;
            Draverix.beltarix_cframe_header innocframeheader = new beltarix_cframe_header();
            innocframeheader.version = 7;
            innocframeheader.flags = 0;
            innocframeheader.checksum = 0;
            innocframeheader.idx = 0;
            innocframeheader.sub_idx = 0;
            innocframeheader.sub_seq = 0;
            innocframeheader.ts_us_start = 0;
            innocframeheader.ts_us_end = 0;
            innocframeheader.type = 2;
            innocframeheader.topic = 0;
            innocframeheader.item_number = 0;
            innocframeheader.conf_level = 0xff;
            innocframeheader.source_id = 0;
            // 33 bytes hold the 17-byte item head plus four 4-byte channel words.
            int itemBufferSize = 33;
            byte[] itemBuffer = new byte[itemBufferSize];
            short angle_h = 0, angle_v = 0;
            ushort ts_10us = 0, scan_idx = 0, scan_id = 0;
            byte in_roi = 0;
            uint chpoint = 0;
            ushort intensity = 0;
            uint distance = 0;
            // Each item carries four channels. Channel k's vertical angle adds k × 196 to the
            // reported difference.
            short[] h_angle = new short[4];
            short[] v_angle = new short[4];
            short[] v_angle_offset = new short[4];
            v_angle_offset[0] = 0;
            v_angle_offset[1] = 196;
            v_angle_offset[2] = 392;
            v_angle_offset[3] = 588;
            Cframe innocframe = new Cframe();
            {
                // The loop ends when fewer than 54 header bytes can be read, which is the end of
                // file. Control then reaches the final flush below.
                while ((readNum = fileStream.Read(dataheader_bytes, 0, dataheaderSize)) >= dataheaderSize)
                {
                    if (BitConverter.ToUInt16(dataheader_bytes, 0) == magic_number)
                    {
                        // BitConverter uses the machine byte order, so these offsets assume the
                        // file's byte order matches the host.
                        data_size = BitConverter.ToUInt32(dataheader_bytes, 10);
                        ts_us_start = BitConverter.ToUInt64(dataheader_bytes, 16);
                        byte lidar_mode = dataheader_bytes[24];
                        byte lidar_status = dataheader_bytes[25];
                        frame_idx = BitConverter.ToUInt64(dataheader_bytes, 26);
                        ushort sub_idx = BitConverter.ToUInt16(dataheader_bytes, 34);
                        byte data_type = dataheader_bytes[38];
                        // Shifting out the low byte keeps bytes 39 to 41 as a 24-bit count on a
                        // little-endian host.
                        item_number = BitConverter.ToUInt32(dataheader_bytes, 38) >> 8;
                        item_size = BitConverter.ToUInt16(dataheader_bytes, 42);
                        ushort status = BitConverter.ToUInt16(dataheader_bytes, 48);
                        ushort roi_h_angle = BitConverter.ToUInt16(dataheader_bytes, 50);
                        ushort roi_v_angle = BitConverter.ToUInt16(dataheader_bytes, 52);

                        // blockCount counts the blocks in the current frame. The first block of the
                        // file sets the frame id and start time.
                        if (blockCount == 0)
                        {
                            innocframeheader.idx = frame_idx;
                            innocframeheader.ts_us_start = ts_us_start;
                        }
                        // A changed frame index closes the current frame. Its end time is the
                        // start time of the first block of the next frame.
                        if (innocframeheader.idx != frame_idx)
                        {
                            innocframeheader.ts_us_end = ts_us_start;
                            innocframe.innocframeheaer = innocframeheader;
                            // The yielded frame points at the shared beltarix_cpoints array, not a
                            // copy. A consumer must use or copy the points before requesting the
                            // next frame, because the array is cleared as soon as iteration
                            // resumes.
                            innocframe.cpoints = beltarix_cpoints;
                            yield return innocframe;

                            Array.Clear(beltarix_cpoints, 0, beltarix_cpoints.Length);
                            blockCount = 0;
                            j = 0;
                            innocframeheader.idx = frame_idx;
                            innocframeheader.ts_us_start = ts_us_start;
                            innocframeheader.item_number = 0;
                        }

                        // 遍历所有数据块
                        blockCount++;
                        for (uint i = 0; i < item_number; i++)
                        {
                            // Items longer than 33 bytes have their tail skipped. Shorter items
                            // leave the rest of the buffer at zero, because the buffer is cleared
                            // after each item.
                            fileStream.Read(itemBuffer, 0, Math.Min(item_size, itemBufferSize));
                            if (item_size > itemBufferSize)
                                fileStream.Seek(item_size - itemBufferSize, SeekOrigin.Current);
                            angle_h = BitConverter.ToInt16(itemBuffer, 0);
                            angle_v = BitConverter.ToInt16(itemBuffer, 2);
                            ts_10us = BitConverter.ToUInt16(itemBuffer, 4);
                            scan_idx = BitConverter.ToUInt16(itemBuffer, 6);
                            scan_id = (ushort)(BitConverter.ToUInt16(itemBuffer, 8) & 0x1FF);
                            // This 64-bit read starts at byte 9 and overlaps the scan id field.
                            // Bits 1–30 hold three horizontal differences, bits 31–56 hold three
                            // vertical differences, and bits 57–58 hold the region flag.
                            long blockheadstatus = BitConverter.ToInt64(itemBuffer, 9);
                            ushort h_angle_diff1 = (ushort)((blockheadstatus >> 1) & 0x1FF);
                            ushort h_angle_diff2 = (ushort)((blockheadstatus >> 10) & 0x3FF);
                            ushort h_angle_diff3 = (ushort)((blockheadstatus >> 20) & 0x7FF);
                            ushort v_angle_diff1 = (ushort)((blockheadstatus >> 31) & 0xFF);
                            ushort v_angle_diff2 = (ushort)((blockheadstatus >> 39) & 0x1FF);
                            ushort v_angle_diff3 = (ushort)((blockheadstatus >> 48) & 0x1FF);

                            h_angle[0] = angle_h;
                            // Example: angle_h 1000 with h_angle_diff2 40 gives channel 2 a
                            // horizontal angle of 1040.
                            h_angle[1] = (short)(angle_h + h_angle_diff1);
                            h_angle[2] = (short)(angle_h + h_angle_diff2);
                            h_angle[3] = (short)(angle_h + h_angle_diff3);
                            v_angle[0] = angle_v;
                            // Example: angle_v 100 with v_angle_diff2 10 gives channel 2 a
                            // vertical angle of 100 + 10 + 392 = 502, which is stored as 502 >> 2
                            // = 125.
                            v_angle[1] = (short)(angle_v + v_angle_diff1 + v_angle_offset[1]);
                            v_angle[2] = (short)(angle_v + v_angle_diff2 + v_angle_offset[2]);
                            v_angle[3] = (short)(angle_v + v_angle_diff3 + v_angle_offset[3]);
                            in_roi = (byte)((blockheadstatus >> 57) & 0x03);

                            // 遍历每个到家数据
                            for (byte b = 0; b < 4; b++)
                            {
                                // Channel words sit at bytes 17, 21, 25 and 29, so the last one
                                // ends exactly at the buffer's 33-byte length.
                                int chpoint_start_pos = 17 + 4 * b;
                                chpoint = BitConverter.ToUInt32(itemBuffer, chpoint_start_pos);
                                // The low 17 bits are distance and the next 9 bits are intensity;
                                // j counts every channel slot, including empty ones.
                                distance = chpoint & 0x1FFFF;
                                intensity = (ushort)((chpoint >> 17) & 0x1FF);
                                j++;


                                // Zero-distance returns are skipped. Once the array is full,
                                // further points of the frame are dropped without error.
                                if (distance > 0 && innocframeheader.item_number < beltarix_cpoints.Length)
                                {
                                    uint idx = innocframeheader.item_number;

                                    // Radius is halved and the angles quartered. The arithmetic
                                    // shift keeps negative angles negative.
                                    beltarix_cpoints[idx].radius = distance >> 1;
                                    beltarix_cpoints[idx].h_angle = (short)(h_angle[b] >> 2);
                                    beltarix_cpoints[idx].v_angle = (short)(v_angle[b] >> 2);
                                    // Both terms are converted to 100 µs units and the result is
                                    // truncated to ushort. Example: ts_10us 50, in a block
                                    // starting 2000 µs after the frame, gives 5 + 20 = 25.
                                    beltarix_cpoints[idx].ts_100us = (ushort)(ts_10us * 0.1f + (ts_us_start - innocframeheader.ts_us_start) * 0.01f);
                                    beltarix_cpoints[idx].scan_id = scan_id;
                                    beltarix_cpoints[idx].scan_idx = scan_idx;
                                    // The low bits record which of the four channels produced the
                                    // point.
                                    beltarix_cpoints[idx].flags = (byte)b;

                                    if (in_roi == (int)BeltarixGroundMarkType.roi_ground_and_wall) //重点区域
                                        beltarix_cpoints[idx].flags |= (byte)BeltarixFlags.FLAG_MULTI_ECHO;
                                    beltarix_cpoints[idx].refl = intensity;

                                    innocframeheader.item_number++;
                                }
                            }
                            // Clearing keeps a short next item from reusing this item's bytes.
                            Array.Clear(itemBuffer, 0, itemBuffer.Length);
                        }
                    }
                    else
                    {
                        // A header whose first two bytes differ from magic_number ends the file
                        // here. Because this exits before the final flush, the frame still being
                        // built is not yielded.
                        fileStream.Close();
                        yield break;
                    }
                }
            }
            // The last frame is yielded only if it spans more than one block, so a trailing
            // single-block frame is never returned.
            if (blockCount > 1)
            {
                innocframeheader.ts_us_end = ts_us_start;
                innocframe.innocframeheaer = innocframeheader;
                innocframe.cpoints = beltarix_cpoints;
                yield return innocframe;
            }
            fileStream.Close();
        }
    }
}
