/*
 * Reads a point-cloud CSV file lazily and yields it one frame at a time. The header row is turned
 * into column indexes once. Rows are then skipped until the frame id text equals ReadFileOffset,
 * and from that row on each row becomes one point. Consecutive rows that share a frame id form a
 * frame, which is yielded when a row with a different id arrives and again when the file ends.
 * Every yielded frame refers to one points array that is cleared and refilled after each yield, so
 * a caller must use or copy a frame's points before asking for the next one.
 */
using System.IO;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        public enum Beltarix_pc_Type
        {
            Default   = 0x00,
            En_beltarix_pc = 0x01,
            Co_beltarix_pc = 0x02
        }

        /// <summary>
        /// Columns the header lacks leave their point fields at 0. Rows must be grouped by frame
        /// id: ids 1,1,2,1 yield frame 1, then frame 2, then a separate frame 1.
        /// </summary>
        IEnumerable<Draverix.beltarix_cframe_pcd> Getcframe_CSV(string openfile)
        {
            // This one frame variable is refilled and yielded for every frame of the file;
            // item_number counts the points stored in the current frame so far.
            Draverix.beltarix_cframe_pcd pcd = new Draverix.beltarix_cframe_pcd();
            pcd.item_number = (0x00);
            using (StreamReader file = new StreamReader(openfile))
            {
                // The first line is the header; for an empty file line is null, and reading its
                // Length throws before anything is yielded.
                string line = file.ReadLine();
                var len = line.Length;
                // Shared by all frames and indexed by item_number, so one frame can hold at most
                // SysConfig.Instance.MAXPOINTS rows.
                Draverix.beltarix_point_pcd[] pcd_cpoints = new Draverix.beltarix_point_pcd[SysConfig.Instance.MAXPOINTS];

                Draverix.beltarix_point_pcd cpoint = new Draverix.beltarix_point_pcd();
                // -1 means no row has been stored yet; frame ids are parsed as uint, so a real id
                // never equals -1.
                long currentFrameId = -1;
                bool isNotEnd = true;

                // 计算索引
                int[] sizes = new int[60];
                // A leading "Files," field is added to the trimmed header before JudgePcdType maps
                // column names to the indexes in curpcdIndex. An index of -1 marks a column the
                // file lacks; is_2nd_return checks for any value below 0. Data rows are split
                // without that prefix.
                line = ("Files," + line).TrimEnd();
                Draverix.pcdElementIndex curpcdIndex = Draverix.Utils.JudgePcdType(line.TrimEnd().Split(','), sizes);
                char separator = ',';
                // Used only without a timestamp column: it rises by 0.1 per row, not per frame.
                // For a first frame of three rows, the rows see 0, 0.1 and 0.2, so that frame is
                // yielded with 0.2.
                float syntheticTime = 0f;

                bool isRead = true;
                string[] values;
                line = "";
                // Frame ids are compared as text, so a row reading "05" does not match an offset
                // of 5.
                string startFrameText = ReadFileOffset.ToString();
                int lineCount = 0;
                while (isRead)
                {
                    lineCount++;
                    line = file.ReadLine();
                    if (line == null || line == " ")
                    {
                        // The file ended before the start frame was found: nothing is yielded.
                        yield break;
                    }
                    values = line.Split(separator);
                    // Rows before the start frame are skipped. Only every 50000th of them has its
                    // frame id parsed as a number. Without a frame_id column the first row starts.
                    if(curpcdIndex.frame_idIndex != -1 && startFrameText != values[curpcdIndex.frame_idIndex])
                    {
                        // lineCount counts the rows read by this loop, so rows 50000, 100000 and
                        // so on are the ones checked.
                        if (lineCount % 50000 != 0)
                        {
                            continue;
                        }
                        // If that sampled frame id is already past ReadFileOffset, the start
                        // frame is missing: the seek stops with a warning. Playback then continues
                        // from the next row, not from the requested frame.
                        if (ReadFileOffset < int.Parse(values[curpcdIndex.frame_idIndex]))
                        {
                            isRead = false;
                            Global.Instance.Notifications("警告", "这个文件有缺帧情况", "Attention", "The point cloud frameid for this file is discontinuous", "경고", "이 파일에는 프레임 누락이 있습니다.", "警告", "このファイルにはフレームの欠落があります。", true);
                            continue;
                        }
                    }
                    else
                    {
                        // The start row is the only row this loop stores. Clearing isRead hands
                        // the rest of the file to the second loop.
                        isRead = false;
                        cpoint.frame_id = curpcdIndex.frame_idIndex == -1 ? (uint)0 : Draverix.Utils.Instance.StringToUintNumber(values[curpcdIndex.frame_idIndex]);
                        // float.TryParse leaves 0 in the field when the text is not a number.
                        float.TryParse(values[curpcdIndex.xIndex], out cpoint.x);
                        float.TryParse(values[curpcdIndex.yIndex], out cpoint.y);
                        float.TryParse(values[curpcdIndex.zIndex], out cpoint.z);
                        cpoint.refl = curpcdIndex.refl_Index == -1 ? (ushort)0 : Draverix.Utils.Instance.StringToUShortNumber(values[curpcdIndex.refl_Index]);
                        cpoint.intensity = curpcdIndex.intensity_Index == -1 ? (ushort)0 : Draverix.Utils.Instance.StringToUShortNumber(values[curpcdIndex.intensity_Index]);
                        cpoint.channel = curpcdIndex.channelIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(values[curpcdIndex.channelIndex]);

                        //set missing 无ROI
                        cpoint.roi = curpcdIndex.roiIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(values[curpcdIndex.roiIndex]);
                        //set missing 无facet
                        cpoint.facet = curpcdIndex.facetIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(values[curpcdIndex.facetIndex]);
                        if (curpcdIndex.is_2nd_returnIndex < 0)
                        {
                            cpoint.is_2nd_return = 0;
                        }
                        else
                        {
                            // Any text other than exactly "0", such as "0.0" or an empty field,
                            // counts as 1.
                            cpoint.is_2nd_return = values[curpcdIndex.is_2nd_returnIndex] == "0" ? (byte)0 : (byte)1;
                        }
                        cpoint.multi_return = cpoint.is_2nd_return;
                        cpoint.confid_level = curpcdIndex.confid_levelIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(values[curpcdIndex.confid_levelIndex]);
                        cpoint.flag = curpcdIndex.flagIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(values[curpcdIndex.flagIndex]);
                        cpoint.elongation = curpcdIndex.elongationIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(values[curpcdIndex.elongationIndex]);
                        cpoint.ts_us_start = curpcdIndex.timestampIndex == -1 ? 0 : Draverix.Utils.Instance.StringToDoubleNumber(values[curpcdIndex.timestampIndex]);
                        cpoint.scan_id = curpcdIndex.scanlineIndex == -1 ? (ushort)0 : Draverix.Utils.Instance.StringToUShortNumber(values[curpcdIndex.scanlineIndex]);
                        cpoint.scan_idx = curpcdIndex.scan_idxIndex == -1 ? (ushort)0 : Draverix.Utils.Instance.StringToUShortNumber(values[curpcdIndex.scan_idxIndex]);

                        // A currentFrameId of -1 means no frame has been collected yet, so the first
                        // row fixes the current frame id.
                        if (currentFrameId == -1)
                        {
                            pcd.ts_us_start = cpoint.ts_us_start;
                            currentFrameId = cpoint.frame_id;
                        }

                        // This never fires in this loop: the branch runs once, and currentFrameId
                        // was just set from this same row.
                        if (currentFrameId != cpoint.frame_id && currentFrameId != -1)
                        {
                            pcd.pcd_cpoints = pcd_cpoints;
                            yield return pcd;
                            pcd.item_number = 0x00;
                            // The yielded frame refers to this same array, so clearing it also
                            // empties the points the caller was given.
                            Array.Clear(pcd_cpoints, 0, pcd_cpoints.Length);
                            currentFrameId = cpoint.frame_id;
                        }

                        pcd.frame_id = cpoint.frame_id;
                        // This runs for every row, so a yielded frame carries the timestamp of its
                        // last row; the value set from the first row is overwritten.
                        pcd.ts_us_start = curpcdIndex.timestampIndex == -1 ? syntheticTime : cpoint.ts_us_start;
                        if (curpcdIndex.timestampIndex == -1)
                            syntheticTime = syntheticTime + 0.1f;//另存为没有时间戳信息的数据补时间戳
                        pcd_cpoints[pcd.item_number] = cpoint;
                        pcd.item_number++;
                    }
                }

                // Reads every row after the start row and parses each one the same way the seek
                // loop does.
                while (isNotEnd)
                {
                    line = file.ReadLine();
                    // A null line or a line of a single space ends the file. The pending frame is
                    // still yielded, and it has item_number 0 if the seek stopped on the warning
                    // and no rows follow.
                    if (line == null || line == " ")
                    {
                        Debug.Log("读取结束了！！");
                        pcd.pcd_cpoints = pcd_cpoints;
                        yield return pcd;
                        pcd.item_number = 0x00;
                        isNotEnd = false;
                        break;
                    }
                    values = line.Split(separator);

                    cpoint.frame_id = curpcdIndex.frame_idIndex == -1 ? (uint)0 : Draverix.Utils.Instance.StringToUintNumber(values[curpcdIndex.frame_idIndex]);
                    float.TryParse(values[curpcdIndex.xIndex], out cpoint.x);
                    float.TryParse(values[curpcdIndex.yIndex], out cpoint.y);
                    float.TryParse(values[curpcdIndex.zIndex], out cpoint.z);
                    cpoint.refl = curpcdIndex.refl_Index == -1 ? (ushort)0 : Draverix.Utils.Instance.StringToUShortNumber(values[curpcdIndex.refl_Index]);
                    cpoint.intensity = curpcdIndex.intensity_Index == -1 ? (ushort)0 : Draverix.Utils.Instance.StringToUShortNumber(values[curpcdIndex.intensity_Index]);
                    cpoint.channel = curpcdIndex.channelIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(values[curpcdIndex.channelIndex]);

                    //set missing 无ROI
                    cpoint.roi = curpcdIndex.roiIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(values[curpcdIndex.roiIndex]);
                    //set missing 无facet
                    cpoint.facet = curpcdIndex.facetIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(values[curpcdIndex.facetIndex]);
                    if (curpcdIndex.is_2nd_returnIndex < 0)
                    {
                        cpoint.is_2nd_return = 0;
                    }
                    else
                    {
                        cpoint.is_2nd_return = values[curpcdIndex.is_2nd_returnIndex] == "0" ? (byte)0 : (byte)1;
                    }
                    cpoint.multi_return = cpoint.is_2nd_return;
                    cpoint.confid_level = curpcdIndex.confid_levelIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(values[curpcdIndex.confid_levelIndex]);
                    cpoint.flag = curpcdIndex.flagIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(values[curpcdIndex.flagIndex]);
                    cpoint.elongation = curpcdIndex.elongationIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(values[curpcdIndex.elongationIndex]);
                    cpoint.ts_us_start = curpcdIndex.timestampIndex == -1 ? 0 : Draverix.Utils.Instance.StringToDoubleNumber(values[curpcdIndex.timestampIndex]);
                    cpoint.scan_id = curpcdIndex.scanlineIndex == -1 ? (ushort)0 : Draverix.Utils.Instance.StringToUShortNumber(values[curpcdIndex.scanlineIndex]);
                    cpoint.scan_idx = curpcdIndex.scan_idxIndex == -1 ? (ushort)0 : Draverix.Utils.Instance.StringToUShortNumber(values[curpcdIndex.scan_idxIndex]);

                    // This is reached only when the seek stopped on the missing-frame warning,
                    // since that path stores no row.
                    if (currentFrameId == -1)
                    {
                        pcd.ts_us_start = cpoint.ts_us_start;
                        currentFrameId = cpoint.frame_id;
                    }

                    // A new frame id closes the current frame: it is yielded, and the array is
                    // cleared before this row starts the next frame.
                    if (currentFrameId != cpoint.frame_id && currentFrameId != -1)
                    {
                        pcd.pcd_cpoints = pcd_cpoints;
                        yield return pcd;
                        pcd.item_number = 0x00;
                        Array.Clear(pcd_cpoints, 0, pcd_cpoints.Length);
                        currentFrameId = cpoint.frame_id;
                    }

                    pcd.frame_id = cpoint.frame_id;
                    pcd.ts_us_start = curpcdIndex.timestampIndex == -1 ? syntheticTime : cpoint.ts_us_start;
                    if (curpcdIndex.timestampIndex == -1)
                        syntheticTime = syntheticTime + 0.1f;//另存为没有时间戳信息的数据补时间戳
                    // item_number is this point's slot, and after the increment it is the frame's
                    // point count.
                    pcd_cpoints[pcd.item_number] = cpoint;
                    pcd.item_number++;
                }
            }
        }
    }
}
