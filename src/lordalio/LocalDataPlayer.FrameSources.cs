/*
 * Plays recorded point-cloud files as a lazily produced sequence of beltarix_cframe_pcd frames,
 * and SwitchFrameType chooses the reader from the file extension. Most formats go to other
 * readers. The rectangular and spherical readers copy ready-made frames into the shared
 * innocframepcd field. The spherical reader and PlayBeltarix_PC also rebuild frames from raw
 * packets: each packet is converted into a byte buffer, its decoded points are appended to the
 * shared pcd_cpoints_pcap_innopc_bag buffer, and the frame is emitted when a packet with a
 * different frame ID arrives. ReadFileOffset, preFrameID, StepByStepFrame, IsPrevious and
 * IsDraging decide which frames the spherical reader yields and when it warns about missing
 * frames.
 */
using LeTai.Asset.TranslucentImage;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Draverix;

namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// Picks a reader from the file extension and re-yields every item that reader produces.
        /// For beltarix_pc files it first reads the header to choose a player and only then starts
        /// playback. Every path ends by yielding a null, except a beltarix_pc file shorter than its
        /// header, which yields one null and stops.
        /// </summary>
        public IEnumerable SwitchFrameType()
        {
            // The extension is the text after the last dot, lowercased on the next lines. For
            // example, "run.scan.PCAP" gives "pcap". A path with no dot gives the whole path,
            // which then falls to the default case.
            var pathSplits = FilePath.Split('.');
            // frame_id is cleared before any reader runs, so a value left from earlier playback
            // does not carry into this file.
            frame_id = 0;
            var type = pathSplits[pathSplits.Length - 1].ToLower();
            switch (type)
            {
                // The pcd, csv and pcap readers and the Apollo reader pass through CountFrames.
                // The bag and beltarix_pc_xyz readers and the Default beltarix_pc path are yielded
                // directly.
                case "pcd":
                    foreach(var c in CountFrames(Getcframe_Pcd(FilePath, ReadFileOffset)))
                    {
                        yield return c;
                    }
                    break;
                case "csv":
                    foreach (var c in CountFrames(Getcframe_CSV(FilePath)))
                    {
                        yield return c;
                    }
                    break;
                case "bag":
                    // Like the pcd reader, the bag reader gets ReadFileOffset as its starting
                    // point.
                    foreach (var c in Getcframe_Bag(FilePath, ReadFileOffset, false))
                    {
                        yield return c;
                    }
                    break;
                case "beltarix_pc":
                    // Only the fixed-size header is read in this block, and the stream is closed
                    // when the block ends. The matching player opens the file again in the second
                    // switch below.
                    using (FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                    {
                        byte[] headerBytes = new byte[54];
                        // A file too short to hold the 54-byte header yields a single null and
                        // ends the enumeration, so no player is started.
                        if (fs.Read(headerBytes, 0, 54) < 54) { yield return null; yield break; }
                        // The first 16-bit word must equal 0x176A, and byte 38 is the item type
                        // that selects the player. If the marker differs or the type is not
                        // listed, beltarix_pc_Type keeps whatever value it already held.
                        if (Utils.Instance.Beltarix_BitConvertToUint16(headerBytes, 0) == 0x176A)
                        {
                            int item_type = headerBytes[38];
                            switch (item_type)
                            {
                                // Item types 5, 7, 9, 11 and 14 are played by PlayBeltarix_PC.
                                case 5:
                                case 7:
                                case 9:
                                case 11:
                                case 14:
                                    beltarix_pc_Type = Beltarix_pc_Type.En_beltarix_pc;
                                    break;
                                default:
                                    // Among the remaining types, 1 selects the spherical reader
                                    // and 13, 16, 100 and 101 select PlayCo_Beltarix_PC; any other
                                    // value leaves the type unchanged.
                                    switch (item_type)
                                    {
                                        case 1:
                                            beltarix_pc_Type = Beltarix_pc_Type.Default;
                                            break;
                                        case 13:
                                        case 100:
                                        case 16:
                                        case 101:
                                            beltarix_pc_Type = Beltarix_pc_Type.Co_beltarix_pc;
                                            break;
                                    }
                                    break;

                            }

                        }
                    }
                    break;
                case "beltarix_pc_xyz":
                    // This reader copies each decoded XYZ frame into innocframepcd and is not
                    // passed through CountFrames.
                    foreach (var c in Set_Rectangular_CoordinateValue())
                    {
                        yield return c;
                    }
                    break;
                case "pcap":
                    // Raw pcap playback shares the spherical reader with Default beltarix_pc
                    // files, but only here is it wrapped in CountFrames.
                    foreach (var st in CountFrames(Set_Spherical_CoordinateValue()))
                    {
                        yield return st;
                    }
                    break;
                default:
                    // A file with any other extension is played only when JudgeFileIsApollo
                    // accepts it. GetFileMsg_Apollo runs before the reader is opened. Otherwise
                    // nothing is yielded except the trailing null.
                    if (JudgeFileIsApollo(FilePath))
                    {
                        GetFileMsg_Apollo(FilePath);
                        foreach (var c in CountFrames(OpenApolloFileAndRead()))
                        {
                            yield return c;
                        }
                    }
                    break;
            }
            // This second stage runs after the header stream has been closed and dispatches on the
            // type set from the header above.
            if (type == "beltarix_pc")
            {
                switch (beltarix_pc_Type)
                {
                    case Beltarix_pc_Type.Default:
                        foreach (var st in Set_Spherical_CoordinateValue())
                        {
                            yield return st;
                        }
                        break;
                    case Beltarix_pc_Type.En_beltarix_pc:
                        foreach (var c in CountFrames(PlayBeltarix_PC(FilePath)))
                        {
                            yield return c;
                        }
                        break;
                    case Beltarix_pc_Type.Co_beltarix_pc:
                        foreach (var c in CountFrames(PlayCo_Beltarix_PC(FilePath)))
                        {
                            yield return c;
                        }
                        break;
                }
            }
            // Every reader that finishes is followed by this null, so the consumer always sees one
            // last null item.
            yield return null;
        }
        /// <summary>
        /// Converts each frame from GetcframeXYZ, read from ReadFileOffset, into the pcd frame
        /// format. The same innocframepcd object is filled and yielded for every frame, so a
        /// consumer that keeps a reference sees its fields replaced on the next step.
        /// </summary>
        public IEnumerable Set_Rectangular_CoordinateValue()
        {
            foreach (CframeXyz c in GetcframeXYZ(FilePath, ReadFileOffset))
            {
                innocframepcd.item_number = c.innocframeheaer.item_number;
                innocframepcd.frame_id = (UInt32)c.innocframeheaer.idx;
                // The header timestamp is divided by one million; for example, 2,500,000 becomes
                // 2.5.
                innocframepcd.ts_us_start = c.innocframeheaer.ts_us_start / 1000000;
                // A fresh point array is allocated per frame and sized from the header's
                // item_number, so the loop assumes c.points holds at least that many entries.
                innocframepcd.pcd_cpoints = new Draverix.beltarix_point_pcd[innocframepcd.item_number];
                for (long i = 0; i < innocframepcd.item_number; i++)
                {
                    innocframepcd.pcd_cpoints[i].x = c.points[i].x;
                    innocframepcd.pcd_cpoints[i].y = c.points[i].y;
                    innocframepcd.pcd_cpoints[i].z = c.points[i].z;
                    innocframepcd.pcd_cpoints[i].radius = c.points[i].radius;
                    innocframepcd.pcd_cpoints[i].refl = c.points[i].refl;
                    innocframepcd.pcd_cpoints[i].intensity = c.points[i].intensity;
                    innocframepcd.pcd_cpoints[i].channel = c.points[i].channel;
                    innocframepcd.pcd_cpoints[i].roi = c.points[i].in_roi;
                    innocframepcd.pcd_cpoints[i].facet = c.points[i].facet;
                    innocframepcd.pcd_cpoints[i].is_2nd_return = c.points[i].is_2nd_return;
                    innocframepcd.pcd_cpoints[i].multi_return = c.points[i].multi_return;
                    // The confidence level comes from the frame header, so every point in one
                    // frame gets the same value.
                    innocframepcd.pcd_cpoints[i].confid_level = c.innocframeheaer.conf_level;
                    innocframepcd.pcd_cpoints[i].flag = (byte)c.points[i].flags;
                    innocframepcd.pcd_cpoints[i].elongation = c.points[i].elongation;
                    innocframepcd.pcd_cpoints[i].ts_us_start = c.points[i].ts_100us;
                    innocframepcd.pcd_cpoints[i].scan_id = c.points[i].scan_id;
                    innocframepcd.pcd_cpoints[i].scan_idx = (ushort)c.points[i].scan_idx;
                    innocframepcd.pcd_cpoints[i].frame_id = (UInt32)c.innocframeheaer.idx;
                    innocframepcd.pcd_cpoints[i].ts_us_start = c.points[i].ts_us_start;
                }

                // The yielded object is the shared field itself, not a copy.
                yield return innocframepcd;
            }
        }
        /// <summary>
        /// Reads the file at FilePath through Getcframe_Velnovik, which yields either decoded frame
        /// objects or raw byte packets. Frame objects are converted from polar to Cartesian points
        /// and emitted one by one. Packets are converted into dstBytes and accumulated until the
        /// frame ID changes. In both paths ReadFileOffset acts as a frame number. The step-by-step
        /// flags choose between yielding one target frame, skipping frames, and reporting gaps.
        /// </summary>
        public IEnumerable Set_Spherical_CoordinateValue()
        {
            // This buffer is reused for every packet; each converter call is told its full
            // 65535-byte length.
            var dstBytes = new byte[65535];
            var itemType = (byte)0;
            UInt32 newFrameID = 0;
            UInt32 item_number = 0;
            // Starting from a fresh frame whose frame_id is 0 means the first packet never
            // triggers an emit.
            innocframepcd = new beltarix_cframe_pcd();
            // The frame before the start frame, so only a real gap reads as missing data.
            preFrameID = ReadFileOffset - 1;
            // For .beltarix_pc files, every frame is yielded as it comes, with no step-mode
            // filtering and no gap warnings.
            bool fileIsBeltarixPC = FilePath.EndsWith(".beltarix_pc");
            // The generic angle table warning is shown at most once for each run of this
            // enumeration.
            bool GenericHVTableTip = true;
            foreach (var frameOrPacket in Getcframe_Velnovik(FilePath, ReadFileOffset))
            {
                // Decoded frames carry polar points that are converted in place; anything else is
                // treated as a raw packet byte array.
                if (frameOrPacket is Draverix.beltarix_cframe)
                {
                    var c = (Draverix.beltarix_cframe)frameOrPacket;
                    innocframepcd.item_number = c.innocframeheaer.item_number;
                    innocframepcd.frame_id = (UInt32)c.innocframeheaer.idx;
                    innocframepcd.ts_us_start = c.innocframeheaer.ts_us_start / 1000000;
                    innocframepcd.pcd_cpoints = new Draverix.beltarix_point_pcd[innocframepcd.item_number];
                    for (long i = 0; i < innocframepcd.item_number; i++)
                    {
                        var uiRadius = c.cpoints[i].radius;
                        int iHAngle = c.cpoints[i].h_angle;
                        int iVAngle = c.cpoints[i].v_angle;
                        // The radius is divided by 100, so a raw value of 1234 becomes 12.34. Each
                        // raw angle is multiplied by the constant to get the radian argument for
                        // Math.Sin and Math.Cos; for example, a raw 4096 gives about 1.5708.
                        float fRadius = uiRadius / 100.0f;
                        // z is taken from the vertical angle and the horizontal distance xy. That
                        // distance is then split into x and y by the horizontal angle. With radius
                        // 10 and both angles 0, this gives z = 0, x = 0 and y = 10.
                        float z = fRadius * (float)Math.Sin(iVAngle * 0.000383495197);
                        float xy = fRadius * (float)Math.Cos(iVAngle * 0.000383495197);
                        float x = xy * (float)Math.Sin(iHAngle * 0.000383495197);
                        float y = xy * (float)Math.Cos(iHAngle * 0.000383495197);
                        innocframepcd.pcd_cpoints[i].refl = c.cpoints[i].refl;
                        innocframepcd.pcd_cpoints[i].intensity = c.cpoints[i].intensity;
                        // The low two flag bits give the base channel, and isLastFourChannel adds
                        // 4 per unit. For example, flags 0x02 with isLastFourChannel 1 give
                        // channel 6.
                        innocframepcd.pcd_cpoints[i].channel = (byte)((c.cpoints[i].flags & 0x03) + (c.cpoints[i].isLastFourChannel * 4));
                        // The table indexes come from the angles divided by 512 and offset, then
                        // masked into 0..15 and 0..63. For example, a vertical angle of -1024
                        // gives -2 + 6 = 4, and a horizontal angle of 2048 gives 4 + 22 = 26.
                        int vertical_neighbor = iVAngle / 512;
                        int horizontal_neighbor = iHAngle / 512;
                        vertical_neighbor = (vertical_neighbor + 6);
                        horizontal_neighbor = (horizontal_neighbor + 22);
                        vertical_neighbor = vertical_neighbor & 15;
                        horizontal_neighbor = horizontal_neighbor & 63;
                        // The adjustment is looked up by neighbour cell and channel, always at
                        // last index 0. The channel must already be set on the point, which the
                        // line above ensures.
                        int delta_range = Utils.nps_adjustment_[vertical_neighbor, horizontal_neighbor, innocframepcd.pcd_cpoints[i].channel, 0];
                        int delta_range2 = delta_range + 1;
                        // Each step of the table value is 0.0025. A delta of 4 gives dz = 0.01,
                        // and the next step up gives dz2 = 0.0125.
                        float dz = (float)(delta_range * 0.0025);
                        float dz2 = (float)(delta_range2 * 0.0025);
                        // The axes are stored rotated: the computed z plus dz becomes x, the
                        // computed x becomes y, and the computed y plus dz2 becomes z. The earlier
                        // example point (0, 10, 0) is therefore stored as (dz, 0, 10 + dz2).
                        innocframepcd.pcd_cpoints[i].x = z + dz;
                        innocframepcd.pcd_cpoints[i].y = x;
                        innocframepcd.pcd_cpoints[i].z = y + dz2;
                        innocframepcd.pcd_cpoints[i].roi = c.cpoints[i].in_roi;
                        innocframepcd.pcd_cpoints[i].facet = c.cpoints[i].facet;
                        innocframepcd.pcd_cpoints[i].is_2nd_return = c.cpoints[i].is_2nd_return;
                        innocframepcd.pcd_cpoints[i].multi_return = c.cpoints[i].multi_return;
                        innocframepcd.pcd_cpoints[i].confid_level = c.cpoints[i].confid_level;
                        innocframepcd.pcd_cpoints[i].flag = c.cpoints[i].flags;
                        innocframepcd.pcd_cpoints[i].elongation = c.cpoints[i].elongation;
                        innocframepcd.pcd_cpoints[i].ts_us_start = c.cpoints[i].ts_100us;
                        innocframepcd.pcd_cpoints[i].scan_id = c.cpoints[i].scan_id;
                        innocframepcd.pcd_cpoints[i].scan_idx = c.cpoints[i].scan_idx;
                        innocframepcd.pcd_cpoints[i].frame_id = (UInt32)c.innocframeheaer.idx;
                        innocframepcd.pcd_cpoints[i].ts_us_start = c.cpoints[i].ts_us_start;
                    }
                    // .beltarix_pc files bypass every step and gap rule below.
                    if (fileIsBeltarixPC)
                    {
                        yield return innocframepcd;
                    }
                    else if (StepByStepFrame && IsPrevious)
                    {
                        // When stepping backwards, only the frame equal to ReadFileOffset is
                        // yielded, and it becomes preFrameID. Earlier frames fall through without
                        // being yielded.
                        if (innocframepcd.frame_id == ReadFileOffset)
                        {
                            preFrameID = innocframepcd.frame_id;
                            yield return innocframepcd;
                        }
                        else if (innocframepcd.frame_id > ReadFileOffset)
                        {
                            Debug.Log("文件有丢帧。。。上一帧中出现:" + innocframepcd.frame_id);
                            Global.Instance.Notifications("警告", "该文件在第" + innocframepcd.frame_id + "帧处存在数据缺失",
                         "Attention", "This file has missing data at frame " + innocframepcd.frame_id,
                         "경고", "이 파일은 " + innocframepcd.frame_id + " 프레임에서 데이터 누락이 있습니다.",
                         "警告", "このファイルは第" + innocframepcd.frame_id + "フレームでデータが欠落しています。", true);
                            // A frame beyond the target means the target is missing.
                            // ReadFileOffset moves to the frame that was found, and a null is
                            // yielded in place of a frame. The enumeration then keeps running.
                            ReadFileOffset = innocframepcd.frame_id;
                            yield return null;

                        }
                    }
                    else
                    {
                        // When stepping forward, the enumeration yields exactly one frame and
                        // stops.
                        if (StepByStepFrame && !IsPrevious)
                        {
                            if (innocframepcd.frame_id == ReadFileOffset)
                            {
                                preFrameID = innocframepcd.frame_id;
                                ReadFileOffset = innocframepcd.frame_id;
                                yield return innocframepcd;
                                // The break ends the foreach and therefore the whole enumeration,
                                // so a single MoveNext step reads one frame.
                                break;
                            }
                            else if (innocframepcd.frame_id > ReadFileOffset + 1)
                            {
                                // A frame more than one past ReadFileOffset is reported as a gap
                                // but still yielded as the result of the step. ReadFileOffset is
                                // not moved on this path.
                                Debug.Log("文件有丢帧。。。下一帧中出现:" + innocframepcd.frame_id);
                                Global.Instance.Notifications("警告", "该文件在第" + innocframepcd.frame_id + "帧处存在数据缺失",
                         "Attention", "This file has missing data at frame " + innocframepcd.frame_id,
                         "경고", "이 파일은 " + innocframepcd.frame_id + " 프레임에서 데이터 누락이 있습니다.",
                         "警告", "このファイルは第" + innocframepcd.frame_id + "フレームでデータが欠落しています。", true);
                                preFrameID = innocframepcd.frame_id;
                                yield return innocframepcd;
                                break;
                            }
                            else
                            {
                                // Frames at or below ReadFileOffset + 1 that are not the target
                                // are skipped silently.
                                continue;
                            }
                        }
                        else if (innocframepcd.frame_id > preFrameID + 1 && !IsDraging)
                        {
                            // During continuous playback, a jump in frame ID warns unless the user
                            // is dragging. For example, with preFrameID 41, frame 44 raises the
                            // notice but frame 42 does not.
                            Global.Instance.Notifications("警告", "该文件在第" + innocframepcd.frame_id + "帧处存在数据缺失",
                         "Attention", "This file has missing data at frame " + innocframepcd.frame_id,
                         "경고", "이 파일은 " + innocframepcd.frame_id + " 프레임에서 데이터 누락이 있습니다.",
                         "警告", "このファイルは第" + innocframepcd.frame_id + "フレームでデータが欠落しています。", true);
                        }
                        // preFrameID always tracks the last frame yielded in this mode, and the
                        // next gap check compares against it.
                        preFrameID = innocframepcd.frame_id;
                        yield return innocframepcd;
                    }
                }
                else
                {
                    // Raw packet path: the packet is converted into dstBytes, and its points are
                    // appended to the shared buffer under the current frame.
                    var srcBytes = (byte[])frameOrPacket;
                    // A 70-byte packet with 0x0A at byte 2 yields the points accumulated so far
                    // for the current frame. The packet then continues through the conversion
                    // below like any other.
                    if (srcBytes.Length == 70)
                    {
                        if (srcBytes[2] == 0x0A)
                        {
                            innocframepcd.item_number = item_number;
                            innocframepcd.pcd_cpoints = new beltarix_point_pcd[item_number];
                            Array.Copy(pcd_cpoints_pcap_innopc_bag, innocframepcd.pcd_cpoints, item_number);
                            yield return innocframepcd;
                        }

                    }
                    // Packets with the 0x176A marker and item type 13 are converted with the RW
                    // generic angle table, and type 16 with the REL table. All other packets use
                    // the converter that takes no table.
                    if (srcBytes[38] == 13 && Utils.Instance.Beltarix_BitConvertToUint16(srcBytes, 0) == 0x176A)
                    {
                        UDPClient.beltarix_lidar_convert_to_xyz_pointcloud2(srcBytes, dstBytes, dstBytes.Length, false, GenericHVTable_RW_Byte);
                        // The tip flag is shared by both table branches, so after either one has
                        // warned, the other stays silent too.
                        if (GenericHVTableTip)
                        {
                            Global.Instance.Notifications("重要提醒", "当前正在使用RW通用角度表，点云表现不代表最终点云精度",
                                                        "Important Reminder", "Using RW generic angle table, point cloud performance does not represent final accuracy.",
                                                        "중요한 알림", "현재 RW 일반 각도표를 사용 중이며, 점군 표현은 최종 점군 정확도를 나타내지 않습니다.",
                                                        "重要なお知らせ", "現在RW共通角度表を使用中で、点群の表現は最終的な点群精度を示すものではありません。", true);
                            GenericHVTableTip = false;
                        }
                    }
                    else if (srcBytes[38] == 16 && Utils.Instance.Beltarix_BitConvertToUint16(srcBytes, 0) == 0x176A)
                    {
                        UDPClient.beltarix_lidar_convert_to_xyz_pointcloud2(srcBytes, dstBytes, dstBytes.Length, false, GenericHVTable_REL_Byte);
                        if (GenericHVTableTip)
                        {
                            Global.Instance.Notifications("重要提醒", "当前正在使用RE通用角度表，点云表现不代表最终点云精度",
                                                        "Important Reminder", "Using RE generic angle table, point cloud performance does not represent final accuracy.",
                                                        "중요한 알림", "현재 RE 일반 각도표를 사용 중이며, 점군 표현은 최종 점군 정확도를 나타내지 않습니다.",
                                                        "重要なお知らせ", "現在RE共通角度表を使用中で、点群の表現は最終的な点群精度を示すものではありません。", true);
                            GenericHVTableTip = false;
                        }
                    }
                    else
                        UDPClient.beltarix_lidar_convert_to_xyz_pointcloud(srcBytes, dstBytes, dstBytes.Length, false);
                    _ = Utils.Instance.Beltarix_BitConvertToUint32(dstBytes, 0xa);
                    // Only converted output that begins with the marker adds points; anything else
                    // leaves the current frame unchanged.
                    if (Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, 0) == 0x176A)
                    {
                        var IsNewEn = true;
                        itemType = dstBytes[38];
                        // The frame ID is read as 64 bits at offset 26 and truncated to 32 bits.
                        newFrameID = (UInt32)Utils.Instance.Beltarix_BitConvertToUint64(dstBytes, 26);
                        // A new frame ID closes the frame being built. Its first item_number
                        // buffered points are copied into a new array and the frame is yielded
                        // before this packet is parsed. The frame_id check skips this on the very
                        // first packet.
                        if (newFrameID != innocframepcd.frame_id && innocframepcd.frame_id != 0)
                        {
                            innocframepcd.item_number = item_number;
                            innocframepcd.pcd_cpoints = new beltarix_point_pcd[item_number];
                            Array.Copy(pcd_cpoints_pcap_innopc_bag, innocframepcd.pcd_cpoints, item_number);
                            // The closed frame goes through the same filtering as the frame-object
                            // path, except that the continuous gap warning below ignores
                            // IsDraging.
                            if (fileIsBeltarixPC)
                            {
                                yield return innocframepcd;
                            }
                            else if (StepByStepFrame && IsPrevious)
                            {
                                if (innocframepcd.frame_id == ReadFileOffset)
                                {
                                    preFrameID = innocframepcd.frame_id;
                                    yield return innocframepcd;
                                }
                                else if (innocframepcd.frame_id > ReadFileOffset)
                                {
                                    Debug.Log("文件有丢帧。。。上一帧中出现:" + innocframepcd.frame_id);
                                    Global.Instance.Notifications("警告", "该文件在第" + innocframepcd.frame_id + "帧处存在数据缺失",
                                 "Attention", "This file has missing data at frame " + innocframepcd.frame_id,
                                 "경고", "이 파일은 " + innocframepcd.frame_id + " 프레임에서 데이터 누락이 있습니다.",
                                 "警告", "このファイルは第" + innocframepcd.frame_id + "フレームでデータが欠落しています。", true);
                                    ReadFileOffset = innocframepcd.frame_id;
                                    yield return null;

                                }
                            }
                            else
                            {
                                if (StepByStepFrame && !IsPrevious)
                                {
                                    if (innocframepcd.frame_id == ReadFileOffset)
                                    {
                                        preFrameID = innocframepcd.frame_id;
                                        ReadFileOffset = innocframepcd.frame_id;
                                        yield return innocframepcd;
                                        break;
                                    }
                                    else if (innocframepcd.frame_id > ReadFileOffset + 1)
                                    {
                                        Debug.Log("文件有丢帧。。。下一帧中出现:" + innocframepcd.frame_id);
                                        Global.Instance.Notifications("警告", "该文件在第" + innocframepcd.frame_id + "帧处存在数据缺失",
                                 "Attention", "This file has missing data at frame " + innocframepcd.frame_id,
                                 "경고", "이 파일은 " + innocframepcd.frame_id + " 프레임에서 데이터 누락이 있습니다.",
                                 "警告", "このファイルは第" + innocframepcd.frame_id + "フレームでデータが欠落しています。", true);
                                        // Unlike the frame-object path, this branch also moves
                                        // ReadFileOffset to the frame that was found.
                                        ReadFileOffset = innocframepcd.frame_id;
                                        preFrameID = innocframepcd.frame_id;
                                        yield return innocframepcd;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (innocframepcd.frame_id > preFrameID + 1)
                                    {
                                        Global.Instance.Notifications("警告", "该文件在第" + innocframepcd.frame_id + "帧处存在数据缺失",
                                 "Attention", "This file has missing data at frame " + innocframepcd.frame_id,
                                 "경고", "이 파일은 " + innocframepcd.frame_id + " 프레임에서 데이터 누락이 있습니다.",
                                 "警告", "このファイルは第" + innocframepcd.frame_id + "フレームでデータが欠落しています。", true);
                                    }
                                    preFrameID = innocframepcd.frame_id;
                                    yield return innocframepcd;
                                }
                            }
                            // After the close, a fresh frame and a zero count are set up, so the
                            // packet that caused the close becomes the first packet of the next
                            // frame.
                            innocframepcd = new beltarix_cframe_pcd();
                            item_number = 0;
                        }
                        innocframepcd.frame_id = newFrameID;
                        // The total item count is a 24-bit little-endian value in bytes 39 to 41.
                        // For example, 0x10, 0x02, 0x00 gives 0x000210 = 528.
                        UInt32 frame_total_item = (UInt32)((dstBytes[41] << 16) | (dstBytes[40] << 8) | (dstBytes[39]));
                        // item_size is the byte stride between points, so the loop can step over
                        // fields it does not decode.
                        int item_size = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, 42);
                        // The frame timestamp is a double at offset 16, divided by one million. A
                        // later packet of the same frame overwrites it.
                        innocframepcd.ts_us_start = BitConverter.ToDouble(dstBytes, 16) / 1000000;
                        // size adds the 16-bit field at offset 10 for every packet in the frame.
                        // It starts again from zero only when a new frame object is created.
                        innocframepcd.size += Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, 10);
                        // Points start right after the 70-byte header of the converted packet.
                        int pcdByteOffset = 70;
                        // Only the listed Cartesian item types add points; other item types update
                        // the frame header fields but add no points.
                        if (itemType == (byte)PointItemType.beltarix_pc_item_type_cartesian ||
                           itemType == (byte)PointItemType.beltarix_pc_item_type_cartesian_ex ||
                           itemType == (byte)PointItemType.beltarix_pc_item_type_cartesian_extend ||
                           itemType == (byte)PointItemType.beltarix_pc_item_type_cartesian_extend_xyz ||
                           itemType == (byte)PointItemType.beltarix_pc_item_type_cartesian_extend_xyz_color)
                        {


                            if (IsNewEn)
                            {
                                for (int j = 0; j < frame_total_item; j++)
                                {
                                    // The loop stops early when the shared point buffer is full or
                                    // the next 40-byte record would run past dstBytes. The count
                                    // in the header is treated as an upper bound.
                                    if (item_number >= pcd_cpoints_pcap_innopc_bag.Length || pcdByteOffset + 40 > dstBytes.Length)
                                        break;
                                    // This layout has x, y, z and radius as floats at offsets 0 to
                                    // 15 and 16-bit scan fields at 18 and 20. Reflectance and
                                    // intensity are at 30 and 32, and single-byte flags run from
                                    // 34 to 39.
                                    beltarix_point_pcd point = new beltarix_point_pcd();
                                    point.x = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, pcdByteOffset);
                                    point.y = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, pcdByteOffset + 4);
                                    point.z = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, pcdByteOffset + 8);
                                    point.radius = BitConverter.ToSingle(dstBytes, pcdByteOffset + 12);
                                    // End_EN pointcloud item is cartesian coordinates.
                                    point.scan_id = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, pcdByteOffset + 18);
                                    point.scan_idx = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, pcdByteOffset + 20);
                                    point.refl = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, pcdByteOffset + 30);
                                    point.intensity = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, pcdByteOffset + 32);
                                    point.facet = dstBytes[pcdByteOffset + 34];
                                    point.channel = dstBytes[pcdByteOffset + 35];
                                    point.roi = dstBytes[pcdByteOffset + 37];
                                    point.is_2nd_return = dstBytes[pcdByteOffset + 38];
                                    point.multi_return = dstBytes[pcdByteOffset + 39];
                                    point.frame_id = innocframepcd.frame_id;
                                    pcd_cpoints_pcap_innopc_bag[item_number] = point;
                                    item_number++;
                                    pcdByteOffset += item_size;
                                }
                            }
                            else
                            {
                                for (int j = 0; j < frame_total_item; j++)
                                {
                                    if (item_number >= pcd_cpoints_pcap_innopc_bag.Length || pcdByteOffset + 30 > dstBytes.Length)
                                        break;
                                    beltarix_point_pcd point = new beltarix_point_pcd();
                                    point.x = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, pcdByteOffset);
                                    point.y = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, pcdByteOffset + 4);
                                    point.z = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, pcdByteOffset + 8);
                                    point.radius = BitConverter.ToSingle(dstBytes, pcdByteOffset + 12);
                                    // bit 0-9:scanner_num, bit 10-11:ROI, bit 12-14:Facet
                                    ushort scanIdBits = (ushort)(dstBytes[pcdByteOffset + 18] | (dstBytes[pcdByteOffset + 19] << 8));
                                    point.scan_id = (ushort)(scanIdBits & 0x3FF);
                                    point.roi = (byte)((scanIdBits >> 10) & 0x3);
                                    point.facet = (byte)((scanIdBits >> 12) & 0x7);
                                    point.multi_return = (byte)((dstBytes[pcdByteOffset + 19] >> 7) & 1);
                                    // bit 0-13:scanner_dex, bit14-15:Type
                                    UInt32 pointBits = (UInt32)(dstBytes[pcdByteOffset + 20] | (dstBytes[pcdByteOffset + 21] << 8));
                                    point.scan_idx = (ushort)(pointBits & 0x3FFF);
                                    point.type = (byte)((pointBits >> 14) & 0x3);
                                    point.refl = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, pcdByteOffset + 22);
                                    point.intensity = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, pcdByteOffset + 24);
                                    // Byte 26 packs elongation into its low seven bits and the
                                    // second-return flag into its top bit. Byte 27 holds the
                                    // channel in its low three bits.
                                    point.elongation = (byte)(dstBytes[pcdByteOffset + 26] & 0x7F);
                                    point.is_2nd_return = (byte)(dstBytes[pcdByteOffset + 26] >> 7);
                                    point.channel = (byte)(dstBytes[pcdByteOffset + 27] & 0x7);
                                    point.ring_id = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, pcdByteOffset + 28);
                                    point.frame_id = innocframepcd.frame_id;
                                    pcd_cpoints_pcap_innopc_bag[item_number] = point;
                                    item_number++;
                                    pcdByteOffset += item_size;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Plays a beltarix_pc file by reading one length-prefixed packet at a time from
        /// ReadFileOffset, which is used here as a byte position. Each packet is converted and its
        /// points are accumulated. A frame is yielded whenever the frame ID changes, and the last
        /// frame is yielded when the file runs out. It shares innocframepcd and
        /// pcd_cpoints_pcap_innopc_bag with the spherical reader and resets them through
        /// ResetInnopcAttributes first.
        /// </summary>
        public IEnumerable<beltarix_cframe_pcd> PlayBeltarix_PC(string beltarix_pcPath)
        {
            ResetInnopcAttributes();
            using (FileStream fs = new FileStream(beltarix_pcPath, FileMode.Open, FileAccess.Read))
            {
                int HeaderLength = 70;
                byte[] headerBytes = new byte[HeaderLength];
                bool canread = true;
                byte[] srcBytes = new byte[0];
                byte[] dstBytes = new byte[65535];
                ushort scanIdBits;
                UInt32 pointBits;
                UInt32 item_number = 0;
                byte lidarType = 0;
                UInt32 newFrameID = 0;
                int pcdByteOffset = 70; //通讯报文头部长度为70 Byte
                fs.Seek(ReadFileOffset, SeekOrigin.Begin); //读取指针位置
                while (canread)
                {
                    // Reading stops when a full header can't be read, or when the packet length at
                    // offset 0xa is smaller than the header or larger than what remains from the
                    // header start. For example, after reading a header at position 1070 in a
                    // 2000-byte file, any length above 1000 ends playback.
                    if (fs.Read(headerBytes, 0, HeaderLength) < HeaderLength ||
                        Utils.Instance.Beltarix_BitConvertToUint32(headerBytes, 0xa) < HeaderLength ||
                        Utils.Instance.Beltarix_BitConvertToUint32(headerBytes, 0xa) > fs.Length - fs.Position + HeaderLength) //判断是否读取完成
                    {
                        canread = false;
                        // At the end of the file, the frame still being built is yielded even if
                        // it holds zero points. This is the only way the final frame is emitted.
                        innocframepcd.item_number = item_number;
                        innocframepcd.pcd_cpoints = new beltarix_point_pcd[item_number];
                        Array.Copy(pcd_cpoints_pcap_innopc_bag, innocframepcd.pcd_cpoints, item_number);
                        yield return innocframepcd;
                        break;
                    }
                    UInt32 data_size = Utils.Instance.Beltarix_BitConvertToUint32(headerBytes, 0xa);
                    srcBytes = new byte[data_size];
                    // The stream steps back over the header, so srcBytes holds the whole packet,
                    // header included, as the converter expects.
                    fs.Seek(fs.Position - HeaderLength, SeekOrigin.Begin);
                    fs.Read(srcBytes, 0, srcBytes.Length);           //读取报文信息
                    // Every packet goes through the converter that takes no angle table.
                    UDPClient.beltarix_lidar_convert_to_xyz_pointcloud(srcBytes, dstBytes, dstBytes.Length, false);
                    UInt32 ui32Tmp = Utils.Instance.Beltarix_BitConvertToUint32(dstBytes, 0xa);
                    if (Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, 0) == 0x176A)          //判断起始符合发送测量数据
                    {
                        bool IsNewEn = true;
                        // Byte 15 of the converted packet matters only for the spherical branch
                        // below, which requires it to be 0.
                        lidarType = dstBytes[15];
                        byte itemType = dstBytes[38];
                        newFrameID = (UInt32)Utils.Instance.Beltarix_BitConvertToUint64(dstBytes, 26);
                        // The frame boundary rule matches the spherical reader: the finished
                        // frame's points are copied out and yielded before this packet is added to
                        // a new frame.
                        if (newFrameID != innocframepcd.frame_id && innocframepcd.frame_id != 0)
                        {
                            innocframepcd.item_number = item_number;
                            innocframepcd.pcd_cpoints = new beltarix_point_pcd[item_number];
                            Array.Copy(pcd_cpoints_pcap_innopc_bag, innocframepcd.pcd_cpoints, item_number);
                            yield return innocframepcd;
                            innocframepcd = new beltarix_cframe_pcd();
                            item_number = 0;
                        }
                        innocframepcd.frame_id = newFrameID;
                        beltarix_point_pcd point;
                        UInt32 frame_total_item = (UInt32)((dstBytes[41] << 16) | (dstBytes[40] << 8) | (dstBytes[39]));
                        // item_size here is a member, not a local, so the stride of the last
                        // packet stays set after the enumeration.
                        item_size = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, 42);
                        innocframepcd.ts_us_start = BitConverter.ToDouble(dstBytes, 16) / 1000000;
                        innocframepcd.size += Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, 10);
                        // The read offset returns to 70 for each packet, because every packet is
                        // parsed on its own in dstBytes.
                        pcdByteOffset = 70;
                        if (itemType == (byte)PointItemType.beltarix_pc_item_type_cartesian ||
                           itemType == (byte)PointItemType.beltarix_pc_item_type_cartesian_ex ||
                           itemType == (byte)PointItemType.beltarix_pc_item_type_cartesian_extend ||
                           itemType == (byte)PointItemType.beltarix_pc_item_type_cartesian_extend_xyz ||
                           itemType == (byte)PointItemType.beltarix_pc_item_type_cartesian_extend_xyz_color)
                        {


                            if (IsNewEn)
                            {
                                for (int j = 0; j < frame_total_item; j++)
                                {
                                    if (item_number >= pcd_cpoints_pcap_innopc_bag.Length || pcdByteOffset + 40 > dstBytes.Length)
                                        break;
                                    point = new beltarix_point_pcd();
                                    point.x = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, pcdByteOffset);
                                    point.y = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, pcdByteOffset + 4);
                                    point.z = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, pcdByteOffset + 8);
                                    point.radius = BitConverter.ToSingle(dstBytes, pcdByteOffset + 12);
                                    // End_EN pointcloud item is cartesian coordinates.
                                    point.scan_id = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, pcdByteOffset + 18);
                                    point.scan_idx = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, pcdByteOffset + 20);
                                    point.refl = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, pcdByteOffset + 30);
                                    point.intensity = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, pcdByteOffset + 32);
                                    point.facet = dstBytes[pcdByteOffset + 34];
                                    point.channel = dstBytes[pcdByteOffset + 35];
                                    point.roi = dstBytes[pcdByteOffset + 37];
                                    point.is_2nd_return = dstBytes[pcdByteOffset + 38];
                                    point.multi_return = dstBytes[pcdByteOffset + 39];
                                    point.frame_id = innocframepcd.frame_id;
                                    pcd_cpoints_pcap_innopc_bag[item_number] = point;
                                    item_number++;
                                    pcdByteOffset += item_size;
                                }
                            }
                            else
                            {
                                for (int j = 0; j < frame_total_item; j++)
                                {
                                    if (item_number >= pcd_cpoints_pcap_innopc_bag.Length || pcdByteOffset + 30 > dstBytes.Length)
                                        break;
                                    point = new beltarix_point_pcd();
                                    point.x = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, pcdByteOffset);
                                    point.y = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, pcdByteOffset + 4);
                                    point.z = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, pcdByteOffset + 8);
                                    point.radius = BitConverter.ToSingle(dstBytes, pcdByteOffset + 12);
                                    // bit 0-9:scanner_num, bit 10-11:ROI, bit 12-14:Facet
                                    scanIdBits = (ushort)(dstBytes[pcdByteOffset + 18] | (dstBytes[pcdByteOffset + 19] << 8));
                                    point.scan_id = (ushort)(scanIdBits & 0x3FF);
                                    point.roi = (byte)((scanIdBits >> 10) & 0x3);
                                    point.facet = (byte)((scanIdBits >> 12) & 0x7);
                                    point.multi_return = (byte)((dstBytes[pcdByteOffset + 19] >> 7) & 1);
                                    // bit 0-13:scanner_dex, bit14-15:Type
                                    pointBits = (UInt32)(dstBytes[pcdByteOffset + 20] | (dstBytes[pcdByteOffset + 21] << 8));
                                    point.scan_idx = (ushort)(pointBits & 0x3FFF);
                                    point.type = (byte)((pointBits >> 14) & 0x3);
                                    point.refl = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, pcdByteOffset + 22);
                                    point.intensity = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, pcdByteOffset + 24);
                                    point.elongation = (byte)(dstBytes[pcdByteOffset + 26] & 0x7F);
                                    point.is_2nd_return = (byte)(dstBytes[pcdByteOffset + 26] >> 7);
                                    point.channel = (byte)(dstBytes[pcdByteOffset + 27] & 0x7);
                                    point.ring_id = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, pcdByteOffset + 28);
                                    point.frame_id = innocframepcd.frame_id;
                                    pcd_cpoints_pcap_innopc_bag[item_number] = point;
                                    item_number++;
                                    pcdByteOffset += item_size;
                                }
                            }
                        }
                        else if (lidarType == 0 && itemType == (byte)PointItemType.beltarix_pc_item_type_spherical)
                        {
                            // Spherical items use a fixed 26-byte record that ignores item_size.
                            // The same buffer and bounds limits stop the loop early.
                            for (int j = 0; j < frame_total_item; j++)
                            {
                                if (item_number >= pcd_cpoints_pcap_innopc_bag.Length || pcdByteOffset + 26 > dstBytes.Length)
                                    break;
                                point = new beltarix_point_pcd();
                                point.x = BitConverter.ToSingle(dstBytes, pcdByteOffset);
                                point.y = BitConverter.ToSingle(dstBytes, pcdByteOffset + 4);
                                point.z = BitConverter.ToSingle(dstBytes, pcdByteOffset + 8);
                                point.radius = BitConverter.ToSingle(dstBytes, pcdByteOffset + 12);

                                // bit 0-8:scanner_num, bit 9-10:ROI, bit 11-13:Facet, bit 14:multi_return
                                scanIdBits = (ushort)(dstBytes[pcdByteOffset + 18] | (dstBytes[pcdByteOffset + 19] << 8));
                                // Here the scan field is packed more tightly: nine bits of
                                // scan_id, then ROI at bit 9, facet at bit 11, and multi_return at
                                // bit 14.
                                point.scan_id = (ushort)(scanIdBits & 0x1FF);
                                point.roi = (byte)((scanIdBits >> 9) & 0x3);
                                point.facet = (byte)((scanIdBits >> 11) & 0x7);
                                point.multi_return = (byte)((dstBytes[pcdByteOffset + 19] >> 6) & 1);
                                // bit 0:2nd return, bit 1-14:scanner_dex, bit 15-23:Reflectance, bit 24-25:Type, bit 26-29:Elongation, bit 30-31:Channel
                                pointBits = (UInt32)(dstBytes[pcdByteOffset + 20] | (dstBytes[pcdByteOffset + 21] << 8) | (dstBytes[pcdByteOffset + 22] << 16) | (dstBytes[pcdByteOffset + 23] << 24));
                                // For example, pointBits 0x40000003 gives is_2nd_return 1,
                                // scan_idx 1, reflectance 0 and channel 1.
                                point.is_2nd_return = (byte)(pointBits & 0x01);
                                point.scan_idx = (ushort)((pointBits >> 1) & 0x3FFF);
                                point.refl = (ushort)((pointBits >> 15) & 0x1ff);
                                point.type = (byte)((pointBits >> 24) & 0x3);
                                point.elongation = (byte)((pointBits >> 26) & 0xF);
                                point.channel = (byte)((pointBits >> 30) & 0x3);

                                // ring_id follows the 32-bit packed field at offset 24, which is
                                // the last field in the 26-byte record.
                                point.ring_id = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, pcdByteOffset + 24);
                                point.frame_id = innocframepcd.frame_id;
                                pcd_cpoints_pcap_innopc_bag[item_number] = point;
                                item_number++;
                                pcdByteOffset += 26;
                            }
                        }
                    }
                }
            }
        }
    }
}
