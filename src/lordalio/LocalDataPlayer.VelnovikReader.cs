/*
 * Reads recorded lidar data for local playback as a lazy iterator and picks one of two paths from
 * the extension of the FilePath field. For beltarix_pc files it seeks to a byte offset and walks
 * sub-frame headers (54 or 70 bytes) and their fixed-size items. Each item is unpacked into up to
 * four channels plus any extra returns, which go into the shared beltarix_cpoints array, and one
 * beltarix_cframe is yielded each time the frame index changes. For pcap input it takes byte
 * arrays from Pcap_GetBytesFromReadFiles, drops those before the frame index given by offset, and
 * holds packets of the two most recent frame indices in two queues so each frame's packets are
 * yielded together. The point array and frame header are reused between yields, so the caller must
 * use each yielded frame before advancing; decoding also reads playback speed and skip-timer state
 * from LocalDataController and LocalDataPlayer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Draverix;
using UnityEngine;
namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// Nothing runs until the caller starts enumerating. offset means a byte position in
        /// openfile for beltarix_pc and a minimum frame index for pcap; elements are
        /// beltarix_cframe objects in the first branch and packet byte arrays in the queued pcap
        /// path.
        /// </summary>
        IEnumerable<object> Getcframe_Velnovik(string openfile,long offset)//从本地记录文件中获取点云数据
        {
            // The branch is chosen from the text after the last dot of the FilePath field, not of
            // openfile; a name with no dot matches neither branch, so the iterator ends without
            // elements.
            var path = FilePath.Split('.');
            // Last frame index seen, compared with each header so the frame_id field advances once
            // per new frame index, which the playback decimation below relies on.
            var preFrame_id = 0;
            if (path[path.Length - 1] == "beltarix_pc")//从本地beltarix_pc文件中获取点云数据
            {
                // One frame object and one header are reused for every frame yielded; only their
                // fields change between yields.
                beltarix_cframe cframe = new beltarix_cframe();
                beltarix_cframe_header cframeheader = new beltarix_cframe_header();
                const int headerbytes = 54;
                // arrsize becomes 70 once an extended header is confirmed, and then governs every
                // later header read and the skip seek.
                int arrsize = headerbytes;
                using (FileStream fs=new FileStream(openfile,FileMode.Open,FileAccess.Read))
                {
                    // Magic value expected little-endian in the first two header bytes; any other
                    // value ends decoding with an error tip.
                    const ushort fixhead = 5994;
                    uint subframe_size = 0;
                    double ts_start_us = 0;
                    ulong frame_idx = 0;
                    uint sub_idx = 0;
                    ushort lidar_mode = 0;
                    bool is_reflec_mode = false;
                    byte confid_level = 0;
                    byte return_mode=0;
                    byte isLastFourChannel=0;
                    var headerbuffer = new byte[arrsize] ;
                    int frame = 0;
                    int subFrame = 0;
                    // Fixed header values; idx, the timestamps and item_number are filled per
                    // frame below.
                    cframeheader.version = 7;
                    cframeheader.flags = 0;
                    cframeheader.checksum = 0;
                    cframeheader.idx = 0;
                    cframeheader.sub_idx = 0;
                    cframeheader.sub_seq = 0;
                    cframeheader.ts_us_start = 0;
                    cframeheader.ts_us_end = 0;
                    cframeheader.type = 2;
                    cframeheader.topic = 0;
                    cframeheader.item_number = 0;
                    cframeheader.conf_level = 255;
                    cframeheader.source_id = 0;
                    short roi_h_angle=0;
                    short roi_v_angle=0;
                    ushort ts_10us=0;
                    ushort scan_idx=0;
                    ushort scan_id=0;
                    byte facet = 0;

                    byte in_roi = 0;
                    uint radius=0;
                    ushort refl=0;
                    byte type = 0;
                    byte elongation = 0;
                    byte is_2n_return = 0;

                    // Per-item scratch for the four channels: channel 0 takes the item's base
                    // angles, channels 1 to 3 add packed differences, and their vertical angles
                    // also add these fixed per-channel offsets.
                    short[] angle_h = new short[4];
                    short[] angle_v = new short[4];
                    short[] angle_v_offset = new short[4];
                    angle_v_offset[0] = 0;
                    angle_v_offset[1] = 196;
                    angle_v_offset[2] = 392;
                    angle_v_offset[3] = 588;
                    // When offset is not 0 the first frame found is treated as partial and is not
                    // yielded.
                    fs.Seek(offset, SeekOrigin.Begin);
                    bool currentcframe = true;
                    bool first_channel_angle_diff_valid = false;

                    while (true)
                    {
                        // Each pass reads one sub-frame header; a short read at end of file or a
                        // truncated header leaves the loop and falls through to the final flush.
                        while (fs.Read(headerbuffer, 0, arrsize) >= arrsize)
                        {
                            if ((ushort)(headerbuffer[0] | headerbuffer[1] << 8) == fixhead)
                            {
                                // When byte 2 is above 1, 16 more bytes are read; if bytes 68 and
                                // 69 are both zero the 70-byte size is kept for all later headers,
                                // otherwise the size goes back to 54 and the stream is rewound 16
                                // bytes. After such a revert arrsize is again not 70, so the check
                                // repeats on each later header with byte 2 above 1.
                                if (headerbuffer[2] > 1 && arrsize != 70)
                                {
                                    arrsize = 70;
                                    byte[] tempheaderbuffer = new byte[arrsize];
                                    Array.Copy(headerbuffer, 0, tempheaderbuffer, 0, 54);
                                    fs.Read(tempheaderbuffer, 54, 16);
                                    headerbuffer = tempheaderbuffer;
                                    if (headerbuffer[68] != 0 || headerbuffer[69] != 0)
                                    {
                                        arrsize = 54;
                                        fs.Seek(-16, SeekOrigin.Current);
                                    }
                                }
                                // Little-endian fields at fixed offsets: sub-frame size at 10,
                                // start time as a double in microseconds at 16.
                                subframe_size = (uint)(headerbuffer[10] | headerbuffer[11] << 8 | headerbuffer[12] << 16 |
                                                       headerbuffer[13] << 24);
                                ts_start_us = BitConverter.ToDouble(headerbuffer, 16);

                                lidar_mode = headerbuffer[24];
                                var lidar_status = headerbuffer[25];
                                // The frame index is assembled from a 32-bit low part at bytes 26
                                // to 29 plus two 16-bit parts shifted to bits 32 and 48, covering
                                // all eight bytes 26 to 33.
                                frame_idx = (uint)(headerbuffer[26] | headerbuffer[27] << 8 | headerbuffer[28] << 16 |
                                                   headerbuffer[29] << 24) | (ulong)(headerbuffer[30] | headerbuffer[31] << 8) << 32 | (ulong)(headerbuffer[32] | headerbuffer[33] << 8) << 48;
                                sub_idx = (uint)(headerbuffer[34] | headerbuffer[35] << 8 | headerbuffer[36] << 16 |
                                                 headerbuffer[37] << 24);
                                return_mode = headerbuffer[38];
                                // Byte 38 is both return_mode and the low byte of this 32-bit
                                // read; shifting right by 8 leaves the 24-bit item count from
                                // bytes 39 to 41. Example: bytes 38 to 41 = 02 10 00 00 gives
                                // 0x00001002 >> 8 = 16 items.
                                var item_number = (uint)(headerbuffer[38] | headerbuffer[39] << 8 |
                                    headerbuffer[40] << 16 | headerbuffer[41] << 24)>>8;
                                ushort item_size = (ushort)(headerbuffer[42] | headerbuffer[43] << 8);
                                // An item needs at least 33 bytes, 17 bytes of angles and time
                                // plus four 4-byte channel words; a smaller size is treated as
                                // corrupt: the UI shows an error and the points collected so far
                                // are yielded as a last frame before the iterator stops.
                                if (item_size < 33)
                                {
                                    MonoSingleton<LocalDataConverterUIController>.Instance.Error_BeltarixDatePacke_Tip(realFrameid);
                                    cframeheader.ts_us_end = ts_start_us;
                                    cframe.innocframeheaer = cframeheader;
                                    cframe.cpoints = beltarix_cpoints;
                                    yield return cframe;
                                    yield break;
                                }
                                ushort extra_returns=0;
                                // Allocated per sub-frame because item_size is read from each
                                // header.
                                byte[] itembuffer=new byte[item_size];
                                // Status word at bytes 48 and 49: bit 1 selects reflectance versus
                                // intensity, bits 5 and 6 give the confidence level, and bit 13
                                // clear makes radius_shift 1 (radii halved) while bit 13 set makes
                                // it 0.
                                var status = (ushort)(headerbuffer[48] | headerbuffer[49] << 8);
                                var isReflec = (status >> 1) & 1;
                                is_reflec_mode = isReflec == 1;
                                confid_level = (byte)((status >> 5) & 3);
                                int radius_shift = ((status >> 13) & 1) ^ 1;
                                var is_last_subframe = headerbuffer[50];
                                byte is_FogDetectEnable = headerbuffer[51];
                                var FogIntensityLevel = headerbuffer[52];
                                byte PktChkSumValid = headerbuffer[53];

                                // The frame_id field counts distinct frame indices seen by this
                                // iterator; the comparison uses the index truncated to int.
                                if (preFrame_id != (int) frame_idx)
                                {
                                    frame_id++;
                                    preFrame_id = (int) frame_idx;
                                }
                                // Runs whenever no sub-frame of the current frame has been decoded
                                // yet. On the very first header after a non-zero seek
                                // currentcframe becomes false, so that frame is dropped at its
                                // boundary; clearing offset makes every later pass set it true.
                                if (frame == 0)
                                {
                                    cframeheader.idx = frame_idx;
                                    cframeheader.ts_us_start = ts_start_us;
                                    currentcframe = offset == 0;
                                    // Only the first frame after a seek is partial.
                                    offset = 0;
                                }

                                // A change of frame index closes the frame being built: its end
                                // time is taken from the new sub-frame's start, and it is yielded
                                // unless it is the partial first frame after a seek, in which case
                                // only the flag is reset.
                                if (cframeheader.idx != frame_idx)
                                {
                                    cframeheader.ts_us_end = ts_start_us;
                                    cframe.innocframeheaer = cframeheader;
                                    cframe.cpoints = beltarix_cpoints;
                                    if (currentcframe)
                                    {
                                        yield return cframe;
                                    }
                                    else
                                    {
                                        currentcframe = true;
                                    }

                                    // This runs when the consumer resumes, so the points of the
                                    // frame just yielded are wiped here; callers must use or copy
                                    // them before asking for the next element. The counters and
                                    // header then restart for the new frame index.
                                    Array.Clear(beltarix_cpoints, 0, beltarix_cpoints.Length);
                                    //开始下一个新点云帧  更新帧头信息
                                    frame = 0;
                                    subFrame = 0;
                                    cframeheader.idx = frame_idx;
                                    cframeheader.ts_us_start = ts_start_us;
                                    cframeheader.item_number = 0;
                                }
                                // Playback decimation: with PlaySpeed N of 2 or more only frames
                                // whose frame_id is a multiple of N are decoded, e.g. N = 3 keeps
                                // frame_id 3, 6, 9. The seek skips subframe_size - arrsize bytes
                                // past the header, so subframe_size counts the header; frame is
                                // not incremented, so the next header is again treated as a frame
                                // start.
                                if (LocalDataController.Instance.PlaySpeed>=2&&frame_id % LocalDataController.Instance.PlaySpeed!= 0)
                                {
                                    fs.Seek(fs.Position+subframe_size - arrsize, SeekOrigin.Begin);
                                    continue;
                                }
                                // Counts decoded sub-frames of the current frame; the end-of-file
                                // flush yields only when more than one was decoded.
                                frame++;
                                if (!first_channel_angle_diff_valid && isLastFourChannel == 1)
                                {
                                    first_channel_angle_diff_valid = true;
                                    angle_v_offset[0] = 0;
                                    angle_v_offset[1] = 68;
                                    angle_v_offset[2] = 136;
                                    angle_v_offset[3] = 204;
                                }
                                // Items follow the header back to back, item_size bytes each,
                                // item_number of them.
                                for (uint i = 0; i < item_number; i++)
                                {
                                    fs.Read(itembuffer, 0, item_size);
                                    const int x = 0;
                                    // Item layout: bytes 0-1 base horizontal angle, 2-3 base
                                    // vertical angle, 4-5 time offset in 10 µs ticks, 6-7 scan
                                    // index, and the low 9 bits of bytes 8-9 the scan id.
                                    short h_angle = (short) (itembuffer[0] | itembuffer[1] << 8);
                                    short v_angle = (short) (itembuffer[2] | itembuffer[3] << 8);
                                    ts_10us = (ushort) (itembuffer[4] | itembuffer[5] << 8);
                                    scan_idx = (ushort) (itembuffer[6] | itembuffer[7] << 8);
                                    scan_id = (ushort) ((itembuffer[8] | itembuffer[9] << 8) & 0x01FF);
                                    // Bytes 9 to 16 form a 64-bit little-endian word of packed
                                    // fields; byte 9 is shared with the scan id, whose bit 8 is
                                    // bit 0 of this word, so the first field starts at bit 1.
                                    long angle = itembuffer[9] | itembuffer[10] << 8 | (long)itembuffer[11] << 16 |
                                                 (long)itembuffer[12] << 24 | (long)itembuffer[13] << 32 |
                                                 (long)itembuffer[14] << 40 | (long)itembuffer[15] << 48 | (long)itembuffer[16] << 56;
                                    // Fields in the word: horizontal differences of 9, 10 and 11
                                    // bits at bits 1, 10 and 20; vertical differences of 8, 9 and
                                    // 9 bits at bits 31, 39 and 48; then in_roi (2 bits at 57) and
                                    // facet (3 bits at 59).
                                    int h_angle_diff1 = (int)((angle >> 1) & 0x01FF); //h_angle
                                    int h_angle_diff2 = (int)((angle >> 10) & 0x03FF); //h_angle
                                    int h_angle_diff3 = (int)((angle >> 20) & 0x07FF); //h_angle
                                    int v_angle_diff1 = (int)(((angle >> 31) & 0x00FF)); //v_angle
                                    int v_angle_diff2 = (int)((angle >> 39) & 0x01FF); //v_angle
                                    int v_angle_diff3 = (int)((angle >> 48) & 0x01FF); //v_angle
                                    // Horizontal differences are two's complement: a value at or
                                    // above half its field range has the full range subtracted.
                                    // Example for the 9-bit field: 300 becomes 300 - 256 = 44,
                                    // then -256 + 44 = -212, which equals 300 - 512.
                                    if (h_angle_diff1 >= 256)
                                    {
                                        h_angle_diff1 = h_angle_diff1 - 256;
                                        h_angle_diff1 = -256 + h_angle_diff1;
                                    }

                                    if (h_angle_diff2 >= 512)
                                    {
                                        h_angle_diff2 = h_angle_diff2 - 512;
                                        h_angle_diff2 = -512 + h_angle_diff2;
                                    }

                                    if (h_angle_diff3 >= 1024)
                                    {
                                        h_angle_diff3 = h_angle_diff3 - 1024;
                                        h_angle_diff3 = -1024 + h_angle_diff3;
                                    }

                                    // Vertical differences are not sign-extended: a value at or
                                    // above half its field range is replaced by 0, so only
                                    // differences below that bound are applied.
                                    if (v_angle_diff1 >= 128)
                                    {
                                        v_angle_diff1 = 0;
                                    }

                                    if (v_angle_diff2 >= 256)
                                    {
                                        v_angle_diff2 = 0;
                                    }

                                    if (v_angle_diff3 >= 256)
                                    {
                                        v_angle_diff3 = 0;
                                    }
                                    // Example: with v_angle 1000 and v_angle_diff1 10, channel 1's
                                    // vertical angle is 1000 + 10 + 196 = 1206, stored below as
                                    // 1206 >> 2 = 301.
                                    angle_h[0] = h_angle;
                                    angle_h[1] = (short) (h_angle + h_angle_diff1);
                                    angle_h[2] = (short) (h_angle + h_angle_diff2);
                                    angle_h[3] = (short) (h_angle + h_angle_diff3);
                                    angle_v[0] = v_angle;
                                    angle_v[1] = (short) (v_angle + v_angle_diff1 + angle_v_offset[1]);
                                    angle_v[2] = (short) (v_angle + v_angle_diff2 + angle_v_offset[2]);
                                    angle_v[3] = (short) (v_angle + v_angle_diff3 + angle_v_offset[3]);
                                    in_roi = (byte) ((angle >> 57) & 0x03);
                                    facet = (byte) ((angle >> 59) & 0x07);
                                    // Each further 16 bytes past the first 33 hold another set of
                                    // four channel words, one extra return. Example: item_size 49
                                    // gives (49 - 33) / 16 = 1, so each channel is read at two
                                    // positions.
                                    extra_returns = (ushort) ((item_size - 33) / 16);
                                    for (uint cp = 0; cp < 4; cp++)
                                    {
                                        for (int s = 0; s <= extra_returns; s++)
                                        {
                                            // Channel words sit at 17 + 4*cp + 16*s; with
                                            // item_size 49, channel 2's second return is at 17 + 8
                                            // + 16 = 41, bytes 41 to 44.
                                            int h = (int) ((17 + (cp * 4)) + (s * 16));
                                            uint temppoint = (uint) (itembuffer[h] | itembuffer[h + 1] << 8 |
                                                                     itembuffer[h + 2] << 16 |
                                                                     itembuffer[h + 3] << 24);
                                            // Channel word fields: radius in bits 0-16,
                                            // reflectance or intensity in bits 17-24,
                                            // second-return flag at bit 25, type in bits 26-27,
                                            // elongation in bits 28-31.
                                            radius = (uint) (temppoint & 0x0001FFFF);
                                            refl = (ushort) ((temppoint >> 17) & 0x00FF);
                                            is_2n_return = (byte) ((temppoint >> 25) & 0x0001);
                                            type = (byte) ((temppoint >> 26) & 0x0003);
                                            elongation = (byte) ((temppoint >> 28) & 0x000F);
                                            // subFrame counts every channel slot, empty ones
                                            // included; slots with radius 0 store no point.
                                            subFrame++;
                                            if (radius > 0)
                                            {
                                                // Points are appended at item_number, the count
                                                // stored so far; points past the array's length are
                                                // dropped, and while SkipFrameTimer is at least 1
                                                // nothing is stored unless realFrameid has reached
                                                // MaxFrameCount - 1.
                                                var index = cframeheader.item_number;
                                                if ((long)index < beltarix_cpoints.LongLength &&
                                                    (!(LocalDataPlayer.Instance.SkipFrameTimer >= 1f) ||
                                                    realFrameid >= MaxFrameCount-1))
                                                {
                                                    beltarix_cpoints[index].radius = radius >> radius_shift;
                                                    // Stored angles are the channel angles shifted right
                                                    // by 2; the arithmetic shift keeps the sign.
                                                    beltarix_cpoints[index].h_angle = (short) (angle_h[cp] >> 2);
                                                    beltarix_cpoints[index].v_angle = (short) (angle_v[cp] >> 2);
                                                    // Time since the frame start in 100 µs units:
                                                    // ts_10us * 0.1 converts 10 µs ticks and the
                                                    // microsecond gap from frame start to this sub-frame
                                                    // is divided by 100. Example: ts_10us 250 in a
                                                    // sub-frame starting 5000 µs after the frame gives
                                                    // 25 + 50 = 75; the ushort cast drops any fraction.
                                                    beltarix_cpoints[index].ts_100us = (ushort) (ts_10us * 0.1 +
                                                        (ts_start_us - cframeheader.ts_us_start) * 0.01);
                                                    beltarix_cpoints[index].scan_id = scan_id;
                                                    beltarix_cpoints[index].scan_idx = scan_idx;
                                                    // flags starts as the channel number 0 to 3, and the
                                                    // multi-echo bit is added when in_roi equals
                                                    // roi_ground_and_wall.
                                                    beltarix_cpoints[index].flags = (byte) cp;
                                                    beltarix_cpoints[index].in_roi = in_roi;
                                                    if (in_roi == (int)BeltarixGroundMarkType.roi_ground_and_wall)
                                                    {
                                                        beltarix_cpoints[index].flags |= (byte)BeltarixFlags.FLAG_MULTI_ECHO;
                                                    }
                                                    // The same 8-bit value goes into refl or intensity
                                                    // according to status bit 1; the other field is left
                                                    // as it was.
                                                    if (is_reflec_mode)
                                                        beltarix_cpoints[index].refl = refl;
                                                    else
                                                        beltarix_cpoints[index].intensity = refl;

                                                    // Absolute time in seconds: microsecond start
                                                    // divided by 1,000,000 plus 10 µs ticks divided by
                                                    // 100,000. Example: ts_10us 250 adds 0.0025 s.
                                                    beltarix_cpoints[index].ts_us_start = ts_start_us / 1000000 + ts_10us / 100000.0;
                                                    beltarix_cpoints[index].facet = facet;
                                                    beltarix_cpoints[index].is_2nd_return = beltarix_cpoints[index].multi_return = is_2n_return;
                                                    beltarix_cpoints[index].confid_level = confid_level;
                                                    beltarix_cpoints[index].elongation = elongation;
                                                    beltarix_cpoints[index].type = type;
                                                    beltarix_cpoints[index].isLastFourChannel = isLastFourChannel;
                                                    cframeheader.item_number++;
                                                }
                                            }
                                        }
                                    }

                                    // The item buffer is zeroed before the next item is read into
                                    // it.
                                    Array.Clear(itembuffer, 0, itembuffer.Length);
                                }
                                itembuffer = null;
                                continue;
                            }
                            else
                            {
                                // A header without the magic value ends decoding: the UI shows an
                                // error and the points collected so far are yielded with the end
                                // time set to the last parsed sub-frame start.
                                MonoSingleton<LocalDataConverterUIController>.Instance.Error_BeltarixDatePacke_Tip(realFrameid);
                                cframeheader.ts_us_end = ts_start_us;
                                cframe.innocframeheaer = cframeheader;
                                cframe.cpoints = beltarix_cpoints;
                                yield return cframe;
                                yield break;
                            }
                        }
                        // At end of input the frame under construction is yielded only when more
                        // than one of its sub-frames was decoded; its end time is the start time
                        // from the last header parsed.
                        if (frame > 1)
                        {
                            cframeheader.ts_us_end = ts_start_us;
                            cframe.innocframeheaer = cframeheader;
                            cframe.cpoints = beltarix_cpoints;
                            yield return cframe;
                        }
                        // The outer loop runs once; this break ends the iterator after the flush.
                        break;
                    }
                }
            }
            else if (path[path.Length - 1] == "pcap")
            {
                // In this branch offset is a minimum frame index, not a byte position.
                beltarix_cframe innocframe = new beltarix_cframe();
                const int headerbytes = 54;
                int readpacketcount = 0;
                int cframecount = 0;
                ushort fixhead = 5994;
                uint subframe_size = 0;
                ushort lidar_mode = 0;
                byte lidar_status = 0;
                double ts_start_us = 0;
                ulong frame_idx = 0;
                ushort sub_idx = 0;
                byte data_type = 0;
                uint item_number = 0;
                ushort item_size = 0;
                bool is_reflec_mode = false;
                byte return_mode = 0;
                byte confid_level = 0;
                bool is_last_subframe = false;
                short roi_h_angle=0, roi_v_angle=0;//ROI角度
                byte[] data_header_buffer=new byte[headerbytes];
                int packetcount = 0;
                int channelpointcount = 0;
                beltarix_cframe_header cframeheader = new beltarix_cframe_header();
                cframeheader.version = 7;
                cframeheader.flags = 0;
                cframeheader.checksum = 0;
                cframeheader.idx = 0;
                cframeheader.sub_idx = 0;
                cframeheader.sub_seq = 0;
                cframeheader.ts_us_start = 0;
                cframeheader.ts_us_end = 0;
                cframeheader.type = 2;
                cframeheader.topic = 0;
                cframeheader.item_number = 0;
                cframeheader.conf_level = 255;
                cframeheader.source_id = 0;
                // The shared point array is cleared before any packet is read.
                Array.Clear(beltarix_cpoints, 0, beltarix_cpoints.Length);
            
                var Innodata_Buffer = new byte[49];
                short h_angle = 0;
                short v_angle = 0;
                ushort ts_10us = 0;
                ushort scan_idx = 0;
                ushort scan_id = 0;
                int h_angle_diff1 = 0; 
                int h_angle_diff2 = 0; 
                int h_angle_diff3 = 0; 
                int v_angle_diff1 = 0;
                int v_angle_diff2 = 0;
                int v_angle_diff3 = 0;
                byte in_roi = 0;
                byte facet = 0;
                uint radius = 0;
                ushort refl = 0;
                byte type = 0;
                byte elongation = 0;
                byte is_2n_return = 0;
                short[] angle_h = new short[4];
                short[] angle_v = new short[4];
                short[] angle_v_offset = new short[4];
                angle_v_offset[0] = 0;
                angle_v_offset[1] = 196;
                angle_v_offset[2] = 392;
                angle_v_offset[3] = 588;

                bool currentcframe = true;
                // pcapItemType is a field; reset here, it then holds the item type byte of the
                // latest packet carrying the magic value.
                pcapItemType = 0;

                // Two queues buffer packets of the two most recent frame indices; frame_idx0 and
                // frame_idx1 name the frame in each queue, and ulong.MaxValue means that queue has
                // no frame yet.
                var frameQueues = new List<Queue<byte[]>>();
                
                for (int i = 0; i < 2; i++)  frameQueues.Add(new Queue<byte[]>());//拆帧帧队列
                var  frame_idx0 = ulong.MaxValue;
                ulong frame_idx1 = ulong.MaxValue;
                byte[] tempInnodatapacketBytes = new byte[0];//处理比较后的pcap数据
                // Each element is one packet's bytes; a packet without the magic value in bytes
                // 0-1 ends the whole iterator.
                foreach (byte[] innodatapacketBytes in Pcap_GetBytesFromReadFiles(FilePath))
                {
                    readpacketcount = readpacketcount + 1;
                    ushort packethead;
                    // A packet shorter than two bytes throws here; its length is logged and the
                    // exception is rethrown to the caller.
                    try
                    {
                        packethead = (ushort) (innodatapacketBytes[0] | innodatapacketBytes[1] << 8);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(innodatapacketBytes.Length);
                        throw;
                    }
                    if (packethead == fixhead)
                    {
                        // Byte 38 holds the item type; only the listed point-cloud types are
                        // queued.
                        pcapItemType = innodatapacketBytes[38];
                        if (pcapItemType == (byte)ItemType.Cframe_Item || pcapItemType == (byte)ItemType.Cframe_ColorStream_Item || pcapItemType == (byte)ItemType.Cframe_GrayStream_Item ||pcapItemType == (byte)ItemType.Cframe_ColorStream_ZW_Item||pcapItemType == (byte)ItemType.Cframe_GrayStream_DW_Item||pcapItemType == (byte)ItemType.Cframe_ColorStream_DW_Item||pcapItemType == (byte)ItemType.Cframe_GrayStream_ZW_Item) //包含帧头的点云帧
                        {
                            // When byte 2 equals 10, every queued packet is yielded, queue 0
                            // first, then this packet, and the iterator ends.
                            if (innodatapacketBytes[2] == 10)
                            {
                                for (int l = 0; l < frameQueues.Count; l++)
                                {
                                    while (frameQueues[l].Count > 0)
                                    {
                                        yield return frameQueues[l].Dequeue();
                                    }
                                }

                                yield return innodatapacketBytes;
                                yield break;
                            }

                            // Same frame index layout as the file branch: bytes 26 to 33,
                            // little-endian.
                            frame_idx = (uint)(innodatapacketBytes[26] | innodatapacketBytes[27] << 8 | innodatapacketBytes[28] << 16 | innodatapacketBytes[29] << 24) | (ulong)(innodatapacketBytes[30] | innodatapacketBytes[31] << 8) << 32 | (ulong)(innodatapacketBytes[32] | innodatapacketBytes[33] << 8) << 48; //帧id
                            // Frames before the start frame (the frame index in offset) are skipped.
                            if (frame_idx < (ulong)offset)
                            {
                                continue;
                            }
                            // The first frame index fills queue 0 and a second distinct index
                            // fills queue 1; later packets with either index join their queue even
                            // when they arrive interleaved. A third index flushes queue 0 as byte
                            // arrays and makes the emptied queue hold the new index. Example:
                            // indices 5, 5, 6, 5, 6, 7 yield the three packets of frame 5 when 7
                            // arrives, leaving 6, 6 in queue 0 and 7 in queue 1.
                            if (frame_idx0 == ulong.MaxValue)
                            {
                                frameQueues[0].Enqueue(innodatapacketBytes);
                                frame_idx0 = frame_idx;
                            }
                            else
                            {
                                if (frame_idx0 == frame_idx)
                                {
                                    frameQueues[0].Enqueue(innodatapacketBytes);
                                }
                                else if (frame_idx0 != frame_idx && frame_idx1 == ulong.MaxValue)
                                {
                                    frameQueues[1].Enqueue(innodatapacketBytes);
                                    frame_idx1 = frame_idx;
                                }
                                else
                                {
                                    if (frame_idx1 == frame_idx)
                                    {
                                        frameQueues[1].Enqueue(innodatapacketBytes);
                                    }
                                    else
                                    {
                                        while (frameQueues[0].Count > 0)
                                        {
                                            yield return frameQueues[0].Dequeue();
                                        }
                                        // Moving the emptied queue to the end keeps exactly two
                                        // queues in the list, with the older frame always at
                                        // position 0.
                                        var tempqueue = frameQueues[0];
                                        frameQueues.RemoveAt(0);
                                        frameQueues.Add(tempqueue);
                                        frame_idx0 = frame_idx1;
                                        frame_idx1 = frame_idx;
                                        frameQueues[1].Enqueue(innodatapacketBytes);
                                    }
                                }
                            }
                            continue;
                        }
                        else if (pcapItemType == (byte)ItemType.Cframe_Item) //不包含帧头的点云帧
                        {
                            frame_idx = (uint)(innodatapacketBytes[26] | innodatapacketBytes[27] << 8 | innodatapacketBytes[28] << 16 | innodatapacketBytes[29] << 24) | (ulong)(innodatapacketBytes[30] | innodatapacketBytes[31] << 8) << 32 | (ulong)(innodatapacketBytes[32] | innodatapacketBytes[33] << 8) << 48; //帧id
                            if (frame_idx < (ulong)offset)
                            {
                                 continue;
                            }
                            if (innodatapacketBytes[2] == 10)
                            {
                                for (int l = 0; l < frameQueues.Count; l++)
                                {
                                    while (frameQueues[l].Count > 0)
                                    {
                                        tempInnodatapacketBytes = frameQueues[l].Dequeue();
                                        foreach (beltarix_cframe cframe2 in GetCframe())
                                        {
                                            yield return cframe2;
                                        }
                                    }
                                }
                                yield return innodatapacketBytes;
                            }

                            if (frame_idx0 == ulong.MaxValue)
                            {
                                frameQueues[0].Enqueue(innodatapacketBytes);
                                frame_idx0 = frame_idx;
                            }
                            else
                            {
                                if (frame_idx0 == frame_idx)
                                {
                                    frameQueues[0].Enqueue(innodatapacketBytes);
                                }
                                else if (frame_idx0 != frame_idx && frame_idx1 == ulong.MaxValue)
                                {
                                    frameQueues[1].Enqueue(innodatapacketBytes);
                                    frame_idx1 = frame_idx;
                                }
                                else
                                {
                                    if (frame_idx1 == frame_idx)
                                    {
                                        frameQueues[1].Enqueue(innodatapacketBytes);
                                    }
                                    else
                                    {
                                        while (frameQueues[0].Count > 0)
                                        {
                                            tempInnodatapacketBytes = frameQueues[0].Dequeue();
                                            foreach (beltarix_cframe cframe2 in GetCframe())
                                            {
                                                cframecount = cframecount + 1;
                                                yield return cframe2;
                                            }
                                        }
                                        var tempqueue = frameQueues[0];
                                        frameQueues.RemoveAt(0);
                                        frameQueues.Add(tempqueue);
                                        frame_idx0 = frame_idx1;
                                        frame_idx1 = frame_idx;
                                        frameQueues[1].Enqueue(innodatapacketBytes);
                                    }
                                }
                            }
                            continue;
                        }
 
                        // Packets with the magic value but any item type outside the listed set
                        // are passed over without being queued.
                        continue;
                    }
                    else
                        yield break;
                }
            }
        }
    }
}
