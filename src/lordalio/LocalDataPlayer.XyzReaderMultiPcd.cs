/*
 * Reads recorded lidar point-cloud data and plays it back in the scene. GetcframeXYZ walks one
 * binary file packet by packet, decodes each packet's points into a shared array and yields one
 * frame each time the frame index in the packet headers changes. Readfile_MultiPcd_ is a coroutine
 * that steps through a list of files, one slider position per file, and paces the frames from
 * Getcframe_Pcd by their timestamps. It then splits the points into one or two sets and hands each
 * set to the point-cloud mesh loader. Both read the shared playback state: PlaySpeed, realFrameid,
 * MaxFrameCount, SkipFrameTimer, Pause and StepByStepFrame.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using Draverix;

namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// Emptied each time Readfile_MultiPcd_ starts.
        /// </summary>
        private List<beltarix_cframe_pcd> innopc_cframeList = new List<beltarix_cframe_pcd>();

        /// <summary>
        /// Counts changes of frame index seen by GetcframeXYZ and decides which frames are skipped
        /// at high play speeds. GetcframeXYZ only increments it and never resets it, so the count
        /// carries over from one call and one file to the next.
        /// </summary>
        public uint frame_id = 0;

        /// <summary>
        /// Lazily yields frames from openfile, starting at byte offset. The first 40 bytes at the
        /// start of the file are read to choose the point layout. The data is then read as packets,
        /// each a header followed by item_number points of item_size bytes. Every yielded frame's
        /// points field refers to the same array, which is cleared once the caller asks for the
        /// next frame. A caller must therefore use or copy the points before it advances the
        /// iteration.
        /// </summary>
        public IEnumerable<CframeXyz> GetcframeXYZ(string openfile, long offset)
        {
            CframeXyz gframe = default;
            // 70 is kept when byte 38 names no known type; in that case neither reading branch
            // below runs and the sequence ends without a frame.
            int packetHeaderLength = 70;
            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                BeltarixXyzPoint tempcpoint = default;
                byte[] xyzpoint = new byte[30];
                byte[] firstHeader = new byte[40];
                // The type byte is always taken from the start of the file, even when offset
                // points further in, so every packet in the file is read with that one layout.
                fs.Read(firstHeader, 0, 40);
                // The five cartesian types all use a 70-byte header and read up to 30 bytes per
                // point. Spherical uses a 54-byte header and reads up to 26 bytes per point.
                switch (firstHeader[38])
                {
                    case (byte)PointItemType.beltarix_pc_item_type_cartesian:
                        packetHeaderLength = 70;
                        xyzpoint = new byte[30];
                        break;
                    case (byte)PointItemType.beltarix_pc_item_type_cartesian_ex:
                        packetHeaderLength = 70;
                        xyzpoint = new byte[30];
                        break;
                    case (byte)PointItemType.beltarix_pc_item_type_cartesian_extend:
                        packetHeaderLength = 70;
                        xyzpoint = new byte[30];
                        break;
                    case (byte)PointItemType.beltarix_pc_item_type_cartesian_extend_xyz:
                        packetHeaderLength = 70;
                        xyzpoint = new byte[30];
                        break;
                    case (byte)PointItemType.beltarix_pc_item_type_cartesian_extend_xyz_color:
                        packetHeaderLength = 70;
                        xyzpoint = new byte[30];
                        break;
                    case (byte)PointItemType.beltarix_pc_item_type_spherical:
                        packetHeaderLength = 54;
                        xyzpoint = new byte[26];
                        break;
                }
                int preFrame_id = 0;
                // Packets whose first two bytes, read little-endian, do not give this value end
                // the reading.
                ushort magicnumber = 5994;
                uint subframe_size = 0;
                double ts_start_us = 0;
                ulong frame_idx = 0;
                uint item_number = 0;
                ushort item_size = 0;
                ushort error_cause = 0;
                byte conf_level = 0;
                byte isLastFourChannel = 0;
                ushort hesitation_point = 0;
                bool is_reflec_mode = false;
                byte[] innodatapacketheader = new byte[packetHeaderLength];
                int read_num;
                int framePacketCount = 0;
                int frameByteCount = 0;
                beltarix_cframe_header gframeheader = new beltarix_cframe_header
                {
                    version = 7,
                    flags = 0,
                    checksum = 0,
                    idx = 0,
                    sub_idx = 0,
                    sub_seq = 0,
                    ts_us_start = 0,
                    ts_us_end = 0,
                    type = 2,
                    topic = 0,
                    item_number = 0,
                    conf_level = 0xff,
                    source_id = 0
                };
                // Holds up to MAXPOINTS points for the frame being built; points past that
                // capacity are dropped.
                beltarix_point[] beltarix_points = new beltarix_point[SysConfig.Instance.MAXPOINTS];
                // Reading moves to offset only after the type byte has been taken from the file
                // start.
                fs.Seek(offset, SeekOrigin.Begin);               
                // False while the first, partial frame after a nonzero offset is being read, so
                // that frame is dropped rather than yielded.
                bool currentcframe = true;
                if (firstHeader[38] == (byte)PointItemType.beltarix_pc_item_type_spherical)
                {
                    while (true)
                    {
                        // The header buffer is cleared before each read so that a short read
                        // leaves zeros rather than bytes from the last packet.
                        Array.Clear(innodatapacketheader, 0, 54);
                        read_num = fs.Read(innodatapacketheader, 0, packetHeaderLength);
                        frameByteCount += packetHeaderLength;
                        if (read_num < packetHeaderLength)
                        {
                            // framePacketCount counts packets read into the current frame, so the
                            // tail frame at end of file is yielded only when it came from at least
                            // two such packets.
                            if (framePacketCount > 1)
                            {
                                gframeheader.ts_us_end = ts_start_us;
                                gframe.innocframeheaer = gframeheader;
                                gframe.points = beltarix_points;
                                yield return gframe;
                                yield break;
                            }                            
                            yield break;
                        }
                        // Fields are little-endian throughout, so bytes 0x6A 0x17 give 0x176A,
                        // which is 5994.
                        if ((ushort)(innodatapacketheader[0] | (innodatapacketheader[1] << 8)) != magicnumber)
                        {
                            break;
                        }
                        // The packet's total size, a 32-bit value from bytes 10 to 13. It is only
                        // used to skip the packet at high play speeds.
                        subframe_size = (uint)(innodatapacketheader[10] | (innodatapacketheader[11] << 8) | ((innodatapacketheader[12] | (innodatapacketheader[13] << 8)) << 16));
                        ts_start_us = BitConverter.ToDouble(innodatapacketheader, 16);
                        error_cause = (ushort)(innodatapacketheader[24] | (innodatapacketheader[25] << 8));
                        // The frame index is built from four 16-bit little-endian words at bytes
                        // 26, 28, 30 and 32, which are shifted by 0, 16, 32 and 48 bits.
                        frame_idx = (uint)(innodatapacketheader[26] | (innodatapacketheader[27] << 8) | ((innodatapacketheader[28] | (innodatapacketheader[29] << 8)) << 16)) | ((ulong)(innodatapacketheader[30] | (innodatapacketheader[31] << 8)) << 32) | ((ulong)(innodatapacketheader[32] | (innodatapacketheader[33] << 8)) << 48); //长度为16bits
                        hesitation_point = (ushort)(innodatapacketheader[34] | (innodatapacketheader[35] << 8));
                        byte topic = innodatapacketheader[38];
                        // The point count is a 24-bit little-endian value. For example, bytes
                        // 0x10, 0x02, 0x00 at 39 to 41 give 0x0210, which is 528 points.
                        item_number = (uint)(innodatapacketheader[41] << 16 | innodatapacketheader[40] << 8 | innodatapacketheader[39]);
                        item_size = (ushort)(innodatapacketheader[42] | innodatapacketheader[43] << 8);
                        // Bit 1 chooses whether the 9-bit return value is stored as reflectance or
                        // as intensity. Bits 5 and 6 give the confidence level. Bit 12 shifts the
                        // 2-bit channel numbers up by four.
                        ushort reflec_mode = (ushort)(innodatapacketheader[48] | innodatapacketheader[49] << 8);
                        is_reflec_mode = ((reflec_mode >> 1) & 1) == 1;
                        conf_level = (byte)((reflec_mode >> 5) & 3);
                        gframeheader.conf_level = conf_level;
                        isLastFourChannel = (byte)((reflec_mode >> 12) & 1);
                        ushort noise_level = (ushort)(innodatapacketheader[50] | (innodatapacketheader[51] << 8));
                        ushort Ambient_noiseLevel = (ushort)(innodatapacketheader[52] | (innodatapacketheader[53] << 8));

                        // preFrame_id starts at 0 on each call, so the first packet whose frame
                        // index is not 0 also counts as a change.
                        if (preFrame_id != (int)frame_idx)
                        {
                            frame_id++;
                            preFrame_id = (int)frame_idx;
                        }
                        if (framePacketCount == 0)
                        {
                            gframeheader.idx = frame_idx;
                            gframeheader.ts_us_start = ts_start_us;
                            // After a seek to a nonzero offset, the first frame met is taken as
                            // partial and is dropped at its boundary rather than yielded. The
                            // offset is then cleared, so frames after it are kept.
                            if (offset == 0)
                            {
                                currentcframe = true;
                            }
                            else
                            {
                                currentcframe = false;
                                offset = 0;
                            }
                        }
                        else
                        {
                            // A packet with a new frame index closes the frame being built. That
                            // packet's start time becomes the closed frame's end time, and the
                            // same packet then opens the next frame.
                            if (gframeheader.idx != frame_idx)
                            {
                                gframeheader.ts_us_end = ts_start_us;
                                gframe.innocframeheaer = gframeheader;
                                gframe.points = beltarix_points;
                                if (currentcframe)
                                {
                                    yield return gframe;
                                }
                                else
                                {
                                    currentcframe = true;
                                }
                                // This runs only after the caller resumes, so the frame it was
                                // given has already been used. Clearing here empties the shared
                                // array for the next frame.
                                Array.Clear(beltarix_points, 0, beltarix_points.Length);
                                framePacketCount = 0;
                                gframeheader.idx = frame_idx;
                                gframeheader.ts_us_start = ts_start_us;
                                gframeheader.item_number = 0;
                                frameByteCount = 0;
                            }
                        }

                        // With PlaySpeed 3, only frames whose frame_id is 3, 6, 9 and so on are
                        // decoded, and the others are passed over packet by packet.
                        if (LocalDataController.Instance.PlaySpeed >= 2)
                        {
                            if (frame_id % LocalDataController.Instance.PlaySpeed != 0)
                            {
                                // subframe_size includes the header just read, so the header
                                // length is taken off. For example, subframe_size 1354 with a
                                // 54-byte header skips the 1300 bytes of points. Skipped packets
                                // leave framePacketCount at zero, so the boundary branch above
                                // never yields a skipped frame.
                                fs.Seek(fs.Position + subframe_size - 54, SeekOrigin.Begin);
                                continue;
                            }
                        }
                        // Counts only decoded packets. A file that ends with one decoded packet in
                        // the open frame does not yield that frame.
                        framePacketCount++;
                        for (uint i = 0; i < item_number; i++)
                        {
                            // Each point takes item_size bytes in the file. When item_size is
                            // larger than the buffer, the extra bytes are skipped. When it is
                            // smaller, only item_size bytes are read and the rest of the buffer is
                            // left as it was.
                            int read_len = Math.Min(item_size, xyzpoint.Length);
                            fs.Read(xyzpoint, 0, read_len);
                            if (item_size > read_len)
                            {
                                fs.Seek(item_size - read_len, SeekOrigin.Current);
                            }
                            frameByteCount += item_size;
                            // In this layout the point holds x, y, z and radius as floats at bytes
                            // 0 to 15, and a 16-bit time in units of 10 microseconds at bytes 16
                            // and 17.
                            tempcpoint.x = BitConverter.ToSingle(xyzpoint, 0);
                            tempcpoint.y = BitConverter.ToSingle(xyzpoint, 4);
                            tempcpoint.z = BitConverter.ToSingle(xyzpoint, 8);
                            tempcpoint.radius = BitConverter.ToSingle(xyzpoint, 12);
                            tempcpoint.ts_10us = (ushort)(xyzpoint[16] | xyzpoint[17] << 8);
                            // In bytes 18 and 19, the low 9 bits hold scan_id, the next 2 bits
                            // hold the ROI mark and the next 3 bits hold the facet.
                            ushort scanIdBits = (ushort)(xyzpoint[18] | xyzpoint[19] << 8);
                            tempcpoint.scan_id = (ushort)(scanIdBits & 511);
                            tempcpoint.in_roi = (byte)((scanIdBits >> 9) & 3);
                            tempcpoint.facet = (byte)((scanIdBits >> 11) & 7);
                            // In the 32-bit word at bytes 20 to 23: bit 0 is the second-return
                            // flag, bits 1 to 14 are scan_idx, bits 15 to 23 are the return value,
                            // bits 24 and 25 are the type, bits 26 to 29 are the elongation and
                            // bits 30 and 31 are the channel.
                            uint pointBits = (uint)(xyzpoint[20] | xyzpoint[21] << 8 | xyzpoint[22] << 16 | xyzpoint[23] << 24);
                            tempcpoint.is_2nd_return = (pointBits & 1);
                            tempcpoint.scan_idx = (pointBits >> 1) & 16383;
                            tempcpoint.refl = (ushort)(pointBits >> 15 & 511);
                            tempcpoint.type = (byte)(pointBits >> 24 & 3);
                            tempcpoint.elongation = (byte)(pointBits >> 26 & 15);
                            // For example, channel bits of 2 with the shift flag set give channel
                            // 6.
                            tempcpoint.channel = (byte)((int)(pointBits >> 30 & 3) + isLastFourChannel * 4);
                            // ring_id is read only when a point is at least 26 bytes long, because
                            // only then does the buffer hold bytes 24 and 25 from this point.
                            if (item_size >= 26)
                            {
                                tempcpoint.ring_id = Utils.Instance.Beltarix_BitConvertToUint16(xyzpoint, 24);
                            }                          
                            // Points with a radius of zero or less are not stored and do not count
                            // toward the frame's item_number.
                            if (tempcpoint.radius > 0)
                            {
                                uint index = gframeheader.item_number;
                                // Points are stored only while SkipFrameTimer is below 1, or once
                                // playback is at or near the last file. With MaxFrameCount 9,
                                // files 8 and 9 always keep their points. Otherwise frames are
                                // still yielded, but with item_number 0.
                                if (index < beltarix_points.Length && (Instance.SkipFrameTimer < 1.0f || realFrameid >= MaxFrameCount - 1))
                                {
                                    beltarix_points[index].radius = tempcpoint.radius;
                                    beltarix_points[index].x = tempcpoint.x;
                                    beltarix_points[index].y = tempcpoint.y;
                                    beltarix_points[index].z = tempcpoint.z;
                                    beltarix_points[index].radius = tempcpoint.radius;
                                    // The point time relative to the frame start, in units of 100
                                    // microseconds. For example, ts_10us 50 in a packet starting
                                    // 2000 us after the frame gives 5 + 20 = 25.
                                    beltarix_points[index].ts_100us = (uint)(tempcpoint.ts_10us * 0.1f + (ts_start_us - gframeheader.ts_us_start) * 0.01f);
                                    // Absolute point time in seconds. For example, a packet start
                                    // of 3,000,000 us with ts_10us 50 gives 3 + 0.0005 = 3.0005.
                                    beltarix_points[index].ts_us_start = ts_start_us / 1000000 + (double)tempcpoint.ts_10us / 100000;
                                    beltarix_points[index].scan_id = tempcpoint.scan_id;
                                    beltarix_points[index].scan_idx = tempcpoint.scan_idx;
                                    // flags starts as the channel number, and the multi-echo bit
                                    // is added on top when the ROI mark is ground and wall.
                                    beltarix_points[index].flags = tempcpoint.channel;
                                    beltarix_points[index].channel = tempcpoint.channel;
                                    beltarix_points[index].facet = tempcpoint.facet;
                                    beltarix_points[index].multi_return = beltarix_points[index].is_2nd_return = (byte)tempcpoint.is_2nd_return;
                                    beltarix_points[index].elongation = tempcpoint.elongation;
                                    beltarix_points[index].in_roi = tempcpoint.in_roi;
                                    if (tempcpoint.in_roi == (int)BeltarixGroundMarkType.roi_ground_and_wall)
                                    {
                                        beltarix_points[index].flags |= (uint)BeltarixFlags.FLAG_MULTI_ECHO;
                                    }

                                    // The header bit decides which single field receives the 9-bit
                                    // value. The other field keeps whatever the cleared or reused
                                    // slot held.
                                    if (is_reflec_mode)
                                    {
                                        beltarix_points[index].refl = tempcpoint.refl;
                                    }
                                    else
                                    {
                                        beltarix_points[index].intensity = tempcpoint.refl;
                                    }
                                    gframeheader.item_number++;
                                    // The buffer is cleared only after a point is stored. A point
                                    // that is not stored leaves its bytes in the buffer for the
                                    // next read.
                                    Array.Clear(xyzpoint, 0, xyzpoint.Length);
                                }
                            }
                        }                      
                    }
                    // Reached only when a packet fails the magic check. The error tip is shown for
                    // the current file position, and the frame built so far is yielded as the last
                    // one, even if it was the partial first frame.
                    MonoSingleton<LocalDataConverterUIController>.Instance.Error_BeltarixDatePacke_Tip(realFrameid);
                    gframeheader.ts_us_end = ts_start_us;
                    gframe.innocframeheaer = gframeheader;
                    gframe.points = beltarix_points;
                    yield return gframe;
                }
                else if (firstHeader[38] == (byte)PointItemType.beltarix_pc_item_type_cartesian ||
                         firstHeader[38] == (byte)PointItemType.beltarix_pc_item_type_cartesian_ex ||
                         firstHeader[38] == (byte)PointItemType.beltarix_pc_item_type_cartesian_extend ||
                         firstHeader[38] == (byte)PointItemType.beltarix_pc_item_type_cartesian_extend_xyz ||
                         firstHeader[38] == (byte)PointItemType.beltarix_pc_item_type_cartesian_extend_xyz_color)
                {
                    while (true)
                    {
                        // Cartesian branch: packet handling, frame boundaries and skipping work as
                        // in the spherical branch above, with a 70-byte header.
                        Array.Clear(innodatapacketheader, 0, 70);
                        read_num = fs.Read(innodatapacketheader, 0, packetHeaderLength);
                        frameByteCount += packetHeaderLength;
                        // At end of file, the tail frame is yielded only if at least two decoded
                        // packets went into it.
                        if (read_num < packetHeaderLength)
                        {
                            if (framePacketCount > 1)
                            {
                                gframeheader.ts_us_end = ts_start_us;
                                gframe.innocframeheaer = gframeheader;
                                gframe.points = beltarix_points;
                                yield return gframe;
                                yield break;
                            }                            
                            yield break;
                        }
                        if ((ushort)(innodatapacketheader[0] | (innodatapacketheader[1] << 8)) != magicnumber)
                        {
                            break;
                        }

                        subframe_size = (uint)(innodatapacketheader[10] | (innodatapacketheader[11] << 8) | ((innodatapacketheader[12] | (innodatapacketheader[13] << 8)) << 16));
                        ts_start_us = BitConverter.ToDouble(innodatapacketheader, 16);
                        error_cause = (ushort)(innodatapacketheader[24] | (innodatapacketheader[25] << 8));
                        frame_idx = (uint)(innodatapacketheader[26] | (innodatapacketheader[27] << 8) | ((innodatapacketheader[28] | (innodatapacketheader[29] << 8)) << 16)) | ((ulong)(innodatapacketheader[30] | (innodatapacketheader[31] << 8)) << 32) | ((ulong)(innodatapacketheader[32] | (innodatapacketheader[33] << 8)) << 48); //长度为16bits
                        hesitation_point = (ushort)(innodatapacketheader[34] | (innodatapacketheader[35] << 8));
                        byte topic = innodatapacketheader[38];
                        item_number = (uint)(innodatapacketheader[41] << 16 | innodatapacketheader[40] << 8 | innodatapacketheader[39]);
                        item_size = (ushort)(innodatapacketheader[42] | innodatapacketheader[43] << 8);
                        ushort reflec_mode = (ushort)(innodatapacketheader[48] | innodatapacketheader[49] << 8);
                        is_reflec_mode = ((reflec_mode >> 1) & 1) == 1;
                        conf_level = (byte)((reflec_mode >> 5) & 3);
                        gframeheader.conf_level = conf_level;
                        isLastFourChannel = (byte)((reflec_mode >> 12) & 1);
                        ushort noise_level = (ushort)(innodatapacketheader[50] | (innodatapacketheader[51] << 8));
                        ushort Ambient_noiseLevel = (ushort)(innodatapacketheader[52] | (innodatapacketheader[53] << 8));

                        if (preFrame_id != (int)frame_idx)
                        {
                            frame_id++;
                            preFrame_id = (int)frame_idx;
                        }
                        if (framePacketCount == 0)
                        {
                            gframeheader.idx = frame_idx;
                            gframeheader.ts_us_start = ts_start_us;
                            if (offset == 0)
                            {
                                currentcframe = true;
                            }
                            else
                            {
                                currentcframe = false;
                                offset = 0;
                            }
                        }
                        else
                        {
                            if (gframeheader.idx != frame_idx)
                            {
                                gframeheader.ts_us_end = ts_start_us;
                                gframe.innocframeheaer = gframeheader;
                                gframe.points = beltarix_points;
                                if (currentcframe)
                                {
                                    yield return gframe;
                                }
                                else
                                {
                                    currentcframe = true;
                                }
                                Array.Clear(beltarix_points, 0, beltarix_points.Length);
                                framePacketCount = 0;
                                gframeheader.idx = frame_idx;
                                gframeheader.ts_us_start = ts_start_us;
                                gframeheader.item_number = 0;
                                frameByteCount = 0;
                            }
                        }

                        if (LocalDataController.Instance.PlaySpeed >= 2)
                        {
                            if (frame_id % LocalDataController.Instance.PlaySpeed != 0)
                            {
                                // For example, a subframe_size of 1070 with the 70-byte header
                                // skips 1000 bytes of points.
                                fs.Seek(fs.Position + subframe_size - 70, SeekOrigin.Begin);
                                continue;
                            }
                        }
                        framePacketCount++;
                        for (uint i = 0; i < item_number; i++)
                        {
                            int read_len = Math.Min(item_size, xyzpoint.Length);
                            fs.Read(xyzpoint, 0, read_len);
                            if (item_size > read_len)
                            {
                                fs.Seek(item_size - read_len, SeekOrigin.Current);
                            }
                            frameByteCount += item_size;
                            tempcpoint.x = BitConverter.ToSingle(xyzpoint, 0);
                            tempcpoint.y = BitConverter.ToSingle(xyzpoint, 4);
                            tempcpoint.z = BitConverter.ToSingle(xyzpoint, 8);
                            tempcpoint.radius = BitConverter.ToSingle(xyzpoint, 12);
                            tempcpoint.ts_10us = (ushort)(xyzpoint[16] | xyzpoint[17] << 8);
                            // In this layout the low 10 bits of bytes 18 and 19 hold scan_id, then
                            // 2 bits of ROI mark and 3 bits of facet. The top bit of byte 19 is
                            // read as multi_return.
                            ushort scanIdBits = (ushort)(xyzpoint[18] | xyzpoint[19] << 8);
                            tempcpoint.scan_id = (ushort)(scanIdBits & 1023);
                            tempcpoint.in_roi = (byte)((scanIdBits >> 10) & 3);
                            tempcpoint.facet = (byte)((scanIdBits >> 12) & 7);
                            tempcpoint.multi_return = (byte)(xyzpoint[19] >> 7 & 1);
                            // In bytes 20 and 21, the low 14 bits hold scan_idx and the top 2 bits
                            // hold the type.
                            uint scan_idx = (uint)((xyzpoint[20] | (xyzpoint[21] << 8)));
                            tempcpoint.scan_idx = scan_idx & 16383;
                            tempcpoint.type = (byte)(scan_idx >> 14 & 3);
                            // Reflectance and intensity have separate 16-bit fields at bytes 22
                            // and 24. Byte 26 holds the 7-bit elongation with the second-return
                            // flag on top. The low 2 bits of byte 27 hold the channel, and ring_id
                            // is at bytes 28 and 29.
                            tempcpoint.refl = Utils.Instance.Beltarix_BitConvertToUint16(xyzpoint, 22);
                            tempcpoint.intensity = Utils.Instance.Beltarix_BitConvertToUint16(xyzpoint, 24);
                            tempcpoint.elongation = (byte)(xyzpoint[26] & 127);
                            tempcpoint.is_2nd_return = (byte)(xyzpoint[26] >> 7);
                            tempcpoint.channel = (byte)((xyzpoint[27] & 3) + isLastFourChannel * 4);
                            tempcpoint.ring_id = Utils.Instance.Beltarix_BitConvertToUint16(xyzpoint, 28);
                            if (tempcpoint.radius > 0)
                            {
                                uint index = gframeheader.item_number;
                                if (index < beltarix_points.Length && (Instance.SkipFrameTimer < 1.0f || realFrameid >= MaxFrameCount - 1))
                                {
                                    beltarix_points[index].x = tempcpoint.x;
                                    beltarix_points[index].y = tempcpoint.y;
                                    beltarix_points[index].z = tempcpoint.z;
                                    beltarix_points[index].radius = tempcpoint.radius;
                                    beltarix_points[index].ts_100us = (uint)(tempcpoint.ts_10us * 0.1f + (ts_start_us - gframeheader.ts_us_start) * 0.01f);
                                    beltarix_points[index].ts_us_start = ts_start_us / 1000000 + (double)tempcpoint.ts_10us / 100000;
                                    beltarix_points[index].scan_id = tempcpoint.scan_id;
                                    beltarix_points[index].scan_idx = tempcpoint.scan_idx;
                                    beltarix_points[index].flags = tempcpoint.channel;
                                    beltarix_points[index].channel = tempcpoint.channel;
                                    beltarix_points[index].facet = tempcpoint.facet;
                                    beltarix_points[index].multi_return = beltarix_points[index].is_2nd_return = (byte)tempcpoint.is_2nd_return;
                                    beltarix_points[index].elongation = tempcpoint.elongation;
                                    beltarix_points[index].in_roi = tempcpoint.in_roi;
                                    if (tempcpoint.in_roi == (int)BeltarixGroundMarkType.roi_ground_and_wall)
                                    {
                                        beltarix_points[index].flags |= (uint)BeltarixFlags.FLAG_MULTI_ECHO;
                                    }

                                    // Both values come from their own fields, so the header's
                                    // reflectance bit is not used in this layout.
                                    beltarix_points[index].refl = tempcpoint.refl;
                                    beltarix_points[index].intensity = tempcpoint.intensity;
                                    gframeheader.item_number++;
                                    Array.Clear(xyzpoint, 0, xyzpoint.Length);
                                }
                            }
                        }                      
                    }
                    // Reached only when a packet fails the magic check, with the same error tip
                    // and final yield as in the spherical branch.
                    MonoSingleton<LocalDataConverterUIController>.Instance.Error_BeltarixDatePacke_Tip(realFrameid);
                    gframeheader.ts_us_end = ts_start_us;
                    gframe.innocframeheaer = gframeheader;
                    gframe.points = beltarix_points;
                    yield return gframe;
                }
            }
        }

        /// <summary>
        /// Coroutine that plays files in order, starting from the file at realFrameid. For each
        /// frame it waits so that the frame timestamps are kept at the current speed. It then sends
        /// the points to the point-cloud mesh. After each file it updates the slider and progress
        /// text and then stops on pause or single step. After the last file it calls Player_Play
        /// unless playback is paused.
        /// </summary>
        private IEnumerator Readfile_MultiPcd_(string[] files)
        {
            innopc_cframeList.Clear();
            // Slider positions are 1-based, and position i plays files[i - 1]. The list ends with
            // an empty entry (the path list ends in ';'), so 10 entries give positions 1 to 9.
            MaxFrameCount = files.Length - 1;
            Slider_DataPlayer.mainSlider.maxValue = MaxFrameCount;
            // A position of 0 is treated as the first file, because positions are 1-based.
            if (realFrameid == 0)
            {
                realFrameid = 1;
            }
            // The loop starts at realFrameid, and that value is set to each file's position as the
            // file finishes. A run stopped by a pause therefore starts again at the same file when
            // the coroutine is run later.
            for (int i = realFrameid; i <= MaxFrameCount; i++)
            {
                FilePath = files[i - 1];
                // Each file is read from ReadFileOffset, and each frame it yields is shown in
                // turn.
                foreach (beltarix_cframe_pcd frame in Getcframe_Pcd(FilePath, ReadFileOffset))
                {
                    // The frame shown is kept for the single-frame export.
                    beltarix_cframe_pcd shown = frame;
                    // currentLocalFilesFrame gets a points array cut to exactly item_number
                    // entries.
                    shown.pcd_cpoints = new beltarix_point_pcd[frame.item_number];
                    Array.Copy(frame.pcd_cpoints, shown.pcd_cpoints, frame.item_number);
                    currentLocalFilesFrame = shown;
                    PointAttributes pointAttributes_IN = new PointAttributes(SysConfig.Instance.MAXPOINTS);
                    int item_number = (int)(frame.item_number);
                    // messages holds 16 bytes per point. Each point uses float slots n to n+2 of
                    // its converter, where n is four times the point's index in its own set. Each
                    // point also uses four ints of the matching channel array.
                    byte[] messages = new byte[item_number * 16];
                    byte[] messages1 = null;
                    reflectance_POINTs = new int[item_number];
                    int[] viewer_XYZ_CustomChanel = new int[item_number * 4];
                    int[] viewer_XYZ_CustomChanel1 = null;
                    int[] reflectance_POINTs1 = null;
                    PointAttributes pointAttributes_IN1 = null;
                    // In ROI mode a second set of buffers is made, and points with a nonzero roi
                    // go there instead of into the first set.
                    if (falcon_roi_mode)
                    {
                        messages1 = new byte[item_number * 16];
                        viewer_XYZ_CustomChanel1 = new int[item_number * 4];
                        reflectance_POINTs1 = new int[item_number];
                        pointAttributes_IN1 = new PointAttributes(item_number);
                    }
                    ConverterByteFloat conver_bytes = new ConverterByteFloat
                    {
                        mybytes = messages
                    };
                    ConverterByteFloat conver_bytes1 = new ConverterByteFloat
                    {
                        mybytes = messages1
                    };
                    int target_idx_0 = 0;
                    int target_idx_1 = 0;

                    // Frame times are compared to the last frame's time. The first frame only
                    // records its time and does not change Beltarix_ts_Delta.
                    if (Beltarix_ts_Old == 0)
                    {
                        Beltarix_ts_Old = Beltarix_ts_Now = frame.ts_us_start;
                    }
                    else
                    {
                        Beltarix_ts_Now = frame.ts_us_start;
                        Beltarix_ts_Delta = Beltarix_ts_Now - Beltarix_ts_Old;
                        // A jump of more than 5 between frames is replaced by a gap of 0.1. For
                        // example, going from 10.1 to 100 would otherwise mean a wait of 89.9. A
                        // backward step gives a negative gap, and no wait follows it.
                        if (Beltarix_ts_Delta > 5)    //lidar主机重启情况
                        {
                            Beltarix_ts_Old = Beltarix_ts_Now = frame.ts_us_start;
                            Beltarix_ts_Delta = 0.1;
                        }
                        else { Beltarix_ts_Old = Beltarix_ts_Now = frame.ts_us_start; }
                    }

                    // A zero gap restarts the wall-clock reference, so no wait is made for this
                    // frame.
                    if (Beltarix_ts_Delta == 0)
                    {
                        Unity_ts_Old = Unity_ts_Now = DateTime.Now.Ticks;
                    }
                    else
                    {
                        Unity_ts_Now = (DateTime.Now.Ticks);
                        // The time already spent since the last frame was sent to the mesh is
                        // subtracted from the wait. For example, a 0.1 gap at speed 1 with 0.03
                        // already passed waits 0.07.
                        Unity_ts_Delta = (Unity_ts_Now - Unity_ts_Old) / TimeSpan.TicksPerSecond;
                        // The speed scales the wait; for example, a 0.1 gap at speed 0.5 waits
                        // 0.2 and at speed 2 waits 0.05.
                        if (LocalDataController.Instance.PlaySpeed < 1.0f)
                        {
                            Beltarix_Unity_Delta = Beltarix_ts_Delta / LocalDataController.Instance.PlaySpeed - Unity_ts_Delta;
                        }
                        else
                        {
                            Beltarix_Unity_Delta = Beltarix_ts_Delta / LocalDataController.Instance.PlaySpeed - Unity_ts_Delta;
                        }
                        // A negative or zero result means playback is already behind, so the frame
                        // is sent at once.
                        if (Beltarix_Unity_Delta > 0)
                        {
                            WFS = new WaitForSeconds((float)Beltarix_Unity_Delta);
                            yield return WFS;
                        }
                    }

                    for (int k = 0; k < item_number; k++)
                    {
                        int channel_ = frame.pcd_cpoints[k].channel;
                        int roi = frame.pcd_cpoints[k].roi;
                        int scan_idx_ = frame.pcd_cpoints[k].scan_idx;
                        int scan_id_ = frame.pcd_cpoints[k].scan_id;
                        ConverterByteFloat CBF;
                        int n;
                        int[] viewer_XYZ_C;
                        int[] reflectance_C;
                        PointAttributes pointAttributes_C;
                        // Each set keeps its own running index, so both sets are packed from slot
                        // 0 without gaps.
                        if (falcon_roi_mode && roi != 0)
                        {
                            CBF = conver_bytes1;
                            n = target_idx_1 * 4;
                            target_idx_1++;
                            viewer_XYZ_C = viewer_XYZ_CustomChanel1;
                            reflectance_C = reflectance_POINTs1;
                            pointAttributes_C = pointAttributes_IN1;
                        }
                        else
                        {
                            CBF = conver_bytes;
                            n = target_idx_0 * 4;
                            target_idx_0++;
                            viewer_XYZ_C = viewer_XYZ_CustomChanel;
                            reflectance_C = reflectance_POINTs;
                            pointAttributes_C = pointAttributes_IN;
                        }
                        float x_ = frame.pcd_cpoints[k].x;
                        float y_ = frame.pcd_cpoints[k].y;
                        float z_ = frame.pcd_cpoints[k].z;
                        // Reflectance and attributes sit at the point's index in its own set, as
                        // its position does.
                        pointAttributes_C.byteAttributeDic["facet"][n / 4] = frame.pcd_cpoints[k].facet;
                        pointAttributes_C.intAttributeDic["intensity"][n / 4] = frame.pcd_cpoints[k].intensity;
                        pointAttributes_C.intAttributeDic["is_2nd_return"][n / 4] = frame.pcd_cpoints[k].is_2nd_return;
                        reflectance_C[n / 4] = frame.pcd_cpoints[k].refl;
                        CBF.myfloats[n] = x_;
                        CBF.myfloats[n + 1] = y_;
                        CBF.myfloats[n + 2] = z_;
                        // The four ints for each point hold channel, scan_id, scan_idx and roi, in
                        // that order.
                        viewer_XYZ_C[n] = channel_;
                        viewer_XYZ_C[n + 1] = scan_id_;
                        viewer_XYZ_C[n + 2] = scan_idx_;
                        viewer_XYZ_C[n + 3] = roi;
                    }
                    // Each set is sent only if it got points. The byte count and int count passed
                    // are 16 and 4 per point, and the sixth argument is 0 for the first set and 1
                    // for the ROI set.
                    if (target_idx_0 > 0)
                    {
                        pointAttributes_IN.timestamp = frame.ts_us_start;
                        PointCloud.Instance.LoadMeshFromWSWithTopic(messages, target_idx_0 * 16, viewer_XYZ_CustomChanel, target_idx_0 * 4, 0, 0, (int)frame.frame_id, reflectance_POINTs, true, pointAttributes_IN, 0);
                    }
                    if (target_idx_1 > 0)
                    {
                        pointAttributes_IN1.timestamp = frame.ts_us_start;
                        PointCloud.Instance.LoadMeshFromWSWithTopic(messages1, target_idx_1 * 16, viewer_XYZ_CustomChanel1, target_idx_1 * 4, 0, 1, (int)frame.frame_id, reflectance_POINTs1, true, pointAttributes_IN1, 0);
                    }
                    // Records when this frame was sent, so the next frame's wait can subtract the
                    // time since then.
                    Unity_ts_Old = DateTime.Now.Ticks;
                    messages1 = null;
                    viewer_XYZ_CustomChanel1 = null;
                }
                LocalDataController.Instance.Tip_FileName_Player.text = Path.GetFileName(files[i - 1]);
                // The finished file's position is saved before any stop, so a later run resumes
                // from this file.
                realFrameid = i;
                Slider_DataPlayer.mainSlider.value = i;
                FrameIndex_ForRecord = (int)Slider_DataPlayer.mainSlider.value;
                LocalDataController.Instance.Tip_PlayProgress.text = "[ " + i.ToString() + " / " + MaxFrameCount.ToString() + " ]";
                // On pause the coroutine ends after the current file. Otherwise it yields one
                // frame, and a pending single step then pauses the player and ends.
                if (Pause)
                {
                    yield break;
                }
                else
                {
                    yield return null;
                    if (StepByStepFrame)
                    {
                        StepByStepFrame = false;
                        Player_Pause();
                        yield break;
                    }
                }                              
            }
            // After the last file, Player_Play is called unless playback has been paused.
            if (!Pause)
            {
                Player_Play();
            }
        }
    }
}
