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
        /// Lazily yields one frame per run of consecutive rows sharing a frame id, starting at the
        /// first row whose frame id equals ReadFileOffset. The file stays open until enumeration
        /// ends or the enumerator is disposed.
        /// </summary>
        IEnumerable<Draverix.beltarix_cframe_pcd> Getcframe_CSV(string openfile)
        {
            Draverix.beltarix_cframe_pcd pcd = new Draverix.beltarix_cframe_pcd();
            pcd.item_number = (0x00);
            using (StreamReader file = new StreamReader(openfile))
            {
                string str = file.ReadLine();
                var len = str.Length;
                // One buffer of MAXPOINTS entries serves every frame. A frame with more rows than
                // that would index past its end.
                Draverix.beltarix_point_pcd[] pcd_cpoints = new Draverix.beltarix_point_pcd[SysConfig.Instance.MAXPOINTS];

                Draverix.beltarix_point_pcd cpoint = new Draverix.beltarix_point_pcd();
                long idx = -1;
                bool isNotEnd = true;

                // 计算索引
                int[] flags = new int[60];
                // The header gets an extra leading "Files" column before column indexes are
                // resolved. Those indexes are then applied to data rows as they are.
                str = ("Files," + str).TrimEnd();
                Draverix.pcdElementIndex curpcdIndex = Draverix.Utils.JudgePcdType(str.TrimEnd().Split(','), flags);
                char ch = ',';
                float forTime = 0f;

                bool isRead = true;
                string[] linestr;
                str = "";
                // The seek compares frame ids as text, so the frame id column must read exactly
                // like ReadFileOffset.ToString(), for example "12" and not "012".
                string frame_tmp = ReadFileOffset.ToString();
                int linecont = 0;
                while (isRead)
                {
                    // Counts rows read during the seek, starting at 1 for the first data row.
                    linecont++;
                    str = file.ReadLine();
                    if (str == null || str == " ")
                    {
                        // The file ended before the start frame was found: nothing is yielded.
                        yield break;
                    }
                    linestr = str.Split(ch);
                    // Rows before the start frame are skipped. Only every 50000th of them has its
                    // frame id parsed as a number. Without a frame_id column the first row starts.
                    if(curpcdIndex.frame_idIndex != -1 && frame_tmp != linestr[curpcdIndex.frame_idIndex])
                    {
                        if (linecont % 50000 != 0)
                        {
                            continue;
                        }
                        // If that sampled frame id is already past ReadFileOffset, the start
                        // frame is missing: the seek stops with a warning. Playback then continues
                        // from the next row, not from the requested frame.
                        if (ReadFileOffset < int.Parse(linestr[curpcdIndex.frame_idIndex]))
                        {
                            isRead = false;
                            Global.Instance.Notifications("警告", "这个文件有缺帧情况", "Attention", "The point cloud frameid for this file is discontinuous", "경고", "이 파일에는 프레임 누락이 있습니다.", "警告", "このファイルにはフレームの欠落があります。", true);
                            continue;
                        }
                    }
                    else
                    {
                        // The first matching row ends the seek and is parsed here. Every later row
                        // is parsed by the second loop.
                        isRead = false;
                        cpoint.frame_id = curpcdIndex.frame_idIndex == -1 ? (uint)0 : Draverix.Utils.Instance.StringToUintNumber(linestr[curpcdIndex.frame_idIndex]);
                        float.TryParse(linestr[curpcdIndex.xIndex], out cpoint.x);
                        float.TryParse(linestr[curpcdIndex.yIndex], out cpoint.y);
                        float.TryParse(linestr[curpcdIndex.zIndex], out cpoint.z);
                        cpoint.refl = curpcdIndex.refl_Index == -1 ? (ushort)0 : Draverix.Utils.Instance.StringToUShortNumber(linestr[curpcdIndex.refl_Index]);
                        cpoint.intensity = curpcdIndex.intensity_Index == -1 ? (ushort)0 : Draverix.Utils.Instance.StringToUShortNumber(linestr[curpcdIndex.intensity_Index]);
                        cpoint.channel = curpcdIndex.channelIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(linestr[curpcdIndex.channelIndex]);

                        //set missing 无ROI
                        cpoint.roi = curpcdIndex.roiIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(linestr[curpcdIndex.roiIndex]);
                        //set missing 无facet
                        cpoint.facet = curpcdIndex.facetIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(linestr[curpcdIndex.facetIndex]);
                        if (curpcdIndex.is_2nd_returnIndex < 0)
                        {
                            cpoint.is_2nd_return = 0;
                        }
                        else
                        {
                            // Any value other than the exact text "0", including an empty field,
                            // marks a second return.
                            cpoint.is_2nd_return = linestr[curpcdIndex.is_2nd_returnIndex] == "0" ? (byte)0 : (byte)1;
                        }
                        cpoint.multi_return = cpoint.is_2nd_return;
                        cpoint.confid_level = curpcdIndex.confid_levelIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(linestr[curpcdIndex.confid_levelIndex]);
                        cpoint.flag = curpcdIndex.flagIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(linestr[curpcdIndex.flagIndex]);
                        cpoint.elongation = curpcdIndex.elongationIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(linestr[curpcdIndex.elongationIndex]);
                        cpoint.ts_us_start = curpcdIndex.timestampIndex == -1 ? 0 : Draverix.Utils.Instance.StringToDoubleNumber(linestr[curpcdIndex.timestampIndex]);
                        cpoint.scan_id = curpcdIndex.scanlineIndex == -1 ? (ushort)0 : Draverix.Utils.Instance.StringToUShortNumber(linestr[curpcdIndex.scanlineIndex]);
                        cpoint.scan_idx = curpcdIndex.scan_idxIndex == -1 ? (ushort)0 : Draverix.Utils.Instance.StringToUShortNumber(linestr[curpcdIndex.scan_idxIndex]);

                        // An idx of -1 means no frame has been collected yet, so the first row
                        // fixes the current frame id.
                        if (idx == -1)
                        {
                            pcd.ts_us_start = cpoint.ts_us_start;
                            idx = cpoint.frame_id;
                        }

                        // A changed frame id closes the previous frame, which is yielded before
                        // the current row is stored. The same pcd_cpoints array is handed out
                        // every time and cleared once the consumer resumes, so callers must use or
                        // copy the points before requesting the next frame.
                        if (idx != cpoint.frame_id && idx != -1)
                        {
                            pcd.pcd_cpoints = pcd_cpoints;
                            yield return pcd;
                            pcd.item_number = 0x00;
                            // Only the first item_number entries belong to a frame; everything
                            // after them is zeroed here.
                            Array.Clear(pcd_cpoints, 0, pcd_cpoints.Length);
                            idx = cpoint.frame_id;
                        }

                        pcd.frame_id = cpoint.frame_id;
                        // This is set on every row, so a frame's ts_us_start ends up as the
                        // timestamp of its last row.
                        pcd.ts_us_start = curpcdIndex.timestampIndex == -1 ? forTime : cpoint.ts_us_start;
                        // Without a timestamp column the clock advances 0.1 per row, not per
                        // frame, counting from 0 at the start frame. For example, a first frame of
                        // three rows gets 0.2, and the next frame's first row gets 0.3.
                        if (curpcdIndex.timestampIndex == -1)
                            forTime = forTime + 0.1f;//另存为没有时间戳信息的数据补时间戳
                        pcd_cpoints[pcd.item_number] = cpoint;
                        pcd.item_number++;
                    }
                }

                // Reads the rest of the file. A null or a line holding a single space ends it and
                // flushes the frame in progress.
                while (isNotEnd)
                {
                    str = file.ReadLine();
                    if (str == null || str == " ")
                    {
                        Debug.Log("读取结束了！！");
                        pcd.pcd_cpoints = pcd_cpoints;
                        // The final frame is yielded only here, so it is emitted even though no
                        // later frame id closes it.
                        yield return pcd;
                        pcd.item_number = 0x00;
                        isNotEnd = false;
                        break;
                    }
                    linestr = str.Split(ch);

                    cpoint.frame_id = curpcdIndex.frame_idIndex == -1 ? (uint)0 : Draverix.Utils.Instance.StringToUintNumber(linestr[curpcdIndex.frame_idIndex]);
                    float.TryParse(linestr[curpcdIndex.xIndex], out cpoint.x);
                    float.TryParse(linestr[curpcdIndex.yIndex], out cpoint.y);
                    float.TryParse(linestr[curpcdIndex.zIndex], out cpoint.z);
                    cpoint.refl = curpcdIndex.refl_Index == -1 ? (ushort)0 : Draverix.Utils.Instance.StringToUShortNumber(linestr[curpcdIndex.refl_Index]);
                    cpoint.intensity = curpcdIndex.intensity_Index == -1 ? (ushort)0 : Draverix.Utils.Instance.StringToUShortNumber(linestr[curpcdIndex.intensity_Index]);
                    cpoint.channel = curpcdIndex.channelIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(linestr[curpcdIndex.channelIndex]);

                    //set missing 无ROI
                    cpoint.roi = curpcdIndex.roiIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(linestr[curpcdIndex.roiIndex]);
                    //set missing 无facet
                    cpoint.facet = curpcdIndex.facetIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(linestr[curpcdIndex.facetIndex]);
                    if (curpcdIndex.is_2nd_returnIndex < 0)
                    {
                        cpoint.is_2nd_return = 0;
                    }
                    else
                    {
                        cpoint.is_2nd_return = linestr[curpcdIndex.is_2nd_returnIndex] == "0" ? (byte)0 : (byte)1;
                    }
                    cpoint.multi_return = cpoint.is_2nd_return;
                    cpoint.confid_level = curpcdIndex.confid_levelIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(linestr[curpcdIndex.confid_levelIndex]);
                    cpoint.flag = curpcdIndex.flagIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(linestr[curpcdIndex.flagIndex]);
                    cpoint.elongation = curpcdIndex.elongationIndex == -1 ? (byte)0 : Draverix.Utils.Instance.StringToByteNumber(linestr[curpcdIndex.elongationIndex]);
                    cpoint.ts_us_start = curpcdIndex.timestampIndex == -1 ? 0 : Draverix.Utils.Instance.StringToDoubleNumber(linestr[curpcdIndex.timestampIndex]);
                    cpoint.scan_id = curpcdIndex.scanlineIndex == -1 ? (ushort)0 : Draverix.Utils.Instance.StringToUShortNumber(linestr[curpcdIndex.scanlineIndex]);
                    cpoint.scan_idx = curpcdIndex.scan_idxIndex == -1 ? (ushort)0 : Draverix.Utils.Instance.StringToUShortNumber(linestr[curpcdIndex.scan_idxIndex]);

                    if (idx == -1)
                    {
                        pcd.ts_us_start = cpoint.ts_us_start;
                        idx = cpoint.frame_id;
                    }

                    if (idx != cpoint.frame_id && idx != -1)
                    {
                        pcd.pcd_cpoints = pcd_cpoints;
                        yield return pcd;
                        pcd.item_number = 0x00;
                        Array.Clear(pcd_cpoints, 0, pcd_cpoints.Length);
                        idx = cpoint.frame_id;
                    }

                    pcd.frame_id = cpoint.frame_id;
                    pcd.ts_us_start = curpcdIndex.timestampIndex == -1 ? forTime : cpoint.ts_us_start;
                    if (curpcdIndex.timestampIndex == -1)
                        forTime = forTime + 0.1f;//另存为没有时间戳信息的数据补时间戳
                    pcd_cpoints[pcd.item_number] = cpoint;
                    pcd.item_number++;
                }
            }
        }
    }
}
