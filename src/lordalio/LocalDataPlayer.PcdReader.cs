using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Draverix;
using UnityEngine;

namespace lordalio
{

    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// Iterator that yields one frame per frame id change. The same cframe_pcd and the shared
        /// pcd_cpoints_pcap_innopc_bag are reused: after each yield, item_number is reset and the
        /// array cleared, so a consumer must copy the points before asking for the next frame.
        /// </summary>
        public IEnumerable<beltarix_cframe_pcd> Getcframe_Pcd(string openfile, long offset)
        {
            long real_timestamp = -1;
            frame_id = 0;//真的FrameID

            beltarix_cframe_pcd cframe_pcd = new beltarix_cframe_pcd
            {
                item_number = 0
            };

            //FILE STREAM
            using (FileStream file = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                StreamReader FS = new StreamReader(file);

                int fieldLength = 0;
                string[] fields = new string[] { };
                string[] fileds_size = new string[] { };
                string[] fields_type = new string[] { };
                string _headlines = "";
                string[] fields_numb = new string[] { };
                string data_type = "";
                string strline = "";
                int count = 0;
                bool is_ascii = false;
                int frame_idIndex = 0;
                int pointformat = 0;
                // Raw copy of the first 10000 bytes, used only to see which line ending follows
                // each header line, since ReadLine strips it. The header must fit in this block or
                // the lookup below goes out of range.
                byte[] header_buff = new byte[10000];//表头部分
                file.Read(header_buff, 0, 10000);
                // Rewind so the StreamReader starts at byte 0; it has not read anything yet, so
                // the raw read and the reader stay in step.
                file.Seek(0, SeekOrigin.Begin);
                #region HEAD
                // The condition is tested after the body, so the DATA line is parsed before the
                // loop stops.
                while (!strline.ToUpper().StartsWith("DATA"))
                {
                    strline = FS.ReadLine();
                    // fieldLength ends as the byte offset of the data section. It counts
                    // characters as bytes, so the header must be single-byte text. Example:
                    // "VERSION 0.7\r\n" adds 11, then 2.
                    fieldLength += strline.Length;
                    if (header_buff[fieldLength] == 0x0D && header_buff[fieldLength + 1] == 0x0A)
                    {
                        fieldLength += 2;
                    }
                    else if (header_buff[fieldLength] == 0x0A)
                    {
                        fieldLength++;
                    }
                    if (strline.ToUpper().Contains("FIELDS"))
                    {
                        fields = strline.Split(' ');
                        //帧ID字段
                        frame_idIndex = fields.Contains("frame_id") ? Array.IndexOf(fields, "frame_id") - 1 : -1;//要减1变为索引
                    }
                    else if (strline.ToUpper().Contains("SIZE"))
                    {
                        // Split() with no arguments splits on whitespace; element 0 is the
                        // keyword, so values start at index 1.
                        fileds_size = strline.Trim().Split();
                    }
                    else if (strline.ToUpper().Contains("TYPE"))
                    {
                        fields_type = strline.Trim().Split();
                    }
                    else if (strline.ToUpper().Contains("COUNT"))
                    {
                        _headlines = strline;
                        fields_numb = _headlines.Trim().Split();
                    }
                    else if (strline.ToUpper().Contains("POINTS"))
                    {
                        // POINTS 0 ends the iteration without yielding any frame.
                        pointformat = int.Parse(strline.Trim().Split(' ')[1]);
                        if (pointformat == 0)
                        {
                            yield break;
                        }
                    }
                    else if (strline.ToUpper().Contains("DATA") && !strline.ToUpper().Contains("#"))
                    {
                        // Lines containing '#' are excluded so a comment mentioning DATA does not
                        // set the data type.
                        data_type = strline.Split(' ')[1];
                    }
                }
                //创建数组：字段和数据长度
                int[] l = new int[fields_type.Length - 1];

                // Bytes per field are SIZE times COUNT, and count becomes the record length.
                // Example: x y z as 4-byte floats plus a 2-byte intensity give 14 bytes per point.
                for (int i = 1; i < fileds_size.Length; i++)
                {
                    l[i - 1] = int.Parse(fileds_size[i]) * int.Parse(fields_numb[i]);
                    count += l[i - 1];
                }
                #endregion
                #region START
                // Column indices and byte offsets used below; a negative index marks a field the
                // file does not have.
                pcdElementIndex eleIndex = Utils.JudgePcdType(fields, l, fields_type);

                // Only the multi-file case compares "ascii" without regard to case. Any other data
                // type leaves is_ascii false and goes to the binary branch.
                if (LocalDataController.Instance.currentPlayingFilesType == PlayingFilesType.multiPcd)
                {
                    LocalDataPlayer.Instance.IsPCDorCSV = false;
                    if (data_type.ToLower().Equals("ascii"))
                    {
                        is_ascii = true;
                    }
                    else if (data_type.Equals("binary"))
                    {
                        is_ascii = false;
                    }
                }
                else
                {
                    if (data_type.Equals("ascii"))
                    {
                        is_ascii = true;
                        LocalDataPlayer.Instance.IsPCDorCSV = true;
                    }
                    else if (data_type.Equals("binary"))
                    {
                        is_ascii = false;
                        LocalDataPlayer.Instance.IsPCDorCSV = false;
                    }
                }

                Array.Clear(pcd_cpoints_pcap_innopc_bag, 0, pcd_cpoints_pcap_innopc_bag.Length);
                beltarix_point_pcd point = new beltarix_point_pcd
                {
                };
                bool l012 = true;
                MyBinaryPCDType num5 = new MyBinaryPCDType();
                string[] array5 = new string[fields.Length - 1];
                // Each field's SIZE and TYPE form a key such as "4F" for a 4-byte float. array5
                // keeps that key per field with the same minus-1 indexing as eleIndex.
                // Combinations not listed get no converter, and a repeated field name with the
                // same key makes Dictionary.Add throw.
                for (int j = 1; j < fields.Length; j++)
                {
                    string text = fileds_size[j] + fields_type[j];
                    array5[j - 1] = text;
                    switch (text)
                    {
                        case "1I":
                        case "1U":
                            num5.byte_dataDic.Add(fields[j], Utils.Instance.Beltarix_BitConvertToByte);
                            break;
                        case "2I":
                            num5.short_dataDic.Add(fields[j], Utils.Instance.Beltarix_BitConvertToInt16);
                            break;
                        case "2U":
                            num5.ushort_dataDic.Add(fields[j], Utils.Instance.Beltarix_BitConvertToUint16);
                            break;
                        case "4I":
                            num5.int_dataDic.Add(fields[j], Utils.Instance.Beltarix_BitConvertToint32);
                            break;
                        case "4U":
                            num5.uint_dataDic.Add(fields[j], Utils.Instance.Beltarix_BitConvertToUint32);
                            break;
                        case "4F":
                            num5.float_dataDic.Add(fields[j], Utils.Instance.Beltarix_BitConvertToFloat);
                            break;
                        case "8U":
                            num5.long_dataDic.Add(fields[j], Utils.Instance.Beltarix_BitConvertToUint64);
                            break;
                        case "8D":
                        case "8F":
                            num5.double_dataDic.Add(fields[j], Utils.Instance.Beltarix_BitConvertToDouble);
                            break;
                    }
                }
                float timespan = 0f;

                if (is_ascii)//判断是不是ascii码文件
                {
                    string text2 = "";
                    string[] array8 = new string[fields.Length - 1];
                    string text7 = null;
                    while (l012)
                    {
                        // End of file or an empty line flushes the frame being built, even one
                        // with no points, and ends the iteration.
                        if (string.IsNullOrEmpty(text2 = FS.ReadLine()))
                        {
                            cframe_pcd.pcd_cpoints = pcd_cpoints_pcap_innopc_bag;
                            yield return cframe_pcd;

                            cframe_pcd.item_number = 0;
                            l012 = false;
                            yield break;
                        }

                        #region 判断分割字符，只执行一次

                        // The separator is found once from the first data line: non-numeric
                        // characters are collected until a numeric one follows them. Example:
                        // "1.0, 2.0, 3.0" gives ", ".
                        if (text7 == null)
                        {
                            string text8 = "+-0123456789.";
                            for (int k = 0; k < text2.Length; k++)
                            {
                                if (text8.Contains(text2[k]))
                                {
                                    if (text7 != null)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    text7 += text2[k].ToString();
                                }
                            }
                            //判断正确的第一行数据
                            if (realFrameid > 1 && offset != 0)
                            {
                                string text100 = offset.ToString();
                                bool flag100 = false;
                                string text101 = null;
                                while (!flag100)
                                {
                                    // Cheap substring test before splitting; the exact match is
                                    // done on the parsed frame id.
                                    flag100 = text2.Contains(text100);
                                    if (flag100)
                                    {
                                        array8 = text2.Split(text7);
                                        if (text101 != array8[eleIndex.frame_idIndex])//比对上一包是否相等
                                        {
                                            text101 = array8[eleIndex.frame_idIndex];
                                            if (Utils.Instance.StringToUintNumber(array8[eleIndex.frame_idIndex]) == offset)
                                            {
                                                break;
                                            }
                                            flag100 = false;
                                        }
                                        else
                                        {
                                            flag100 = false;
                                        }
                                    }
                                    text2 = FS.ReadLine();
                                    // The file ended before the start frame was found: nothing is yielded.
                                    if (text2 == null)
                                    {
                                        yield break;
                                    }
                                }
                            }
                        }

                        #endregion

                        array8 = text2.Split(text7);
                        //开始解析添加数据
                        point.frame_id = eleIndex.frame_idIndex == -1 ? 0 : Utils.Instance.StringToUintNumber(array8[eleIndex.frame_idIndex]);
                        // A value that fails to parse leaves the coordinate at 0.
                        float.TryParse(array8[eleIndex.xIndex], out point.x);
                        float.TryParse(array8[eleIndex.yIndex], out point.y);
                        float.TryParse(array8[eleIndex.zIndex], out point.z);
                        if (eleIndex.refl_Index >= 0) { point.refl = Utils.Instance.StringToUShortNumber(array8[eleIndex.refl_Index]); }
                        if (eleIndex.intensity_Index >= 0) { point.intensity = Utils.Instance.StringToUShortNumber(array8[eleIndex.intensity_Index]); }
                        if (eleIndex.channelIndex >= 0) { point.channel = Utils.Instance.StringToByteNumber(array8[eleIndex.channelIndex]); }
                        if (eleIndex.roiIndex >= 0) { point.roi = Utils.Instance.StringToByteNumber(array8[eleIndex.roiIndex]); }
                        if (eleIndex.facetIndex >= 0) { point.facet = Utils.Instance.StringToByteNumber(array8[eleIndex.facetIndex]); }
                        if (eleIndex.is_2nd_returnIndex >= 0)
                        {
                            // Any value other than exactly "0" counts as a second return;
                            // multi_return is copied from it.
                            point.is_2nd_return = array8[eleIndex.is_2nd_returnIndex] == "0" ? (byte)0 : (byte)1;
                        }
                        else
                        {
                            point.is_2nd_return = 0;
                        }
                        point.multi_return = point.is_2nd_return;
                        if (eleIndex.confid_levelIndex >= 0) { point.confid_level = Utils.Instance.StringToByteNumber(array8[eleIndex.confid_levelIndex]); }
                        if (eleIndex.flagIndex >= 0) { point.flag = Utils.Instance.StringToByteNumber(array8[eleIndex.flagIndex]); }
                        if (eleIndex.elongationIndex >= 0) { point.elongation = Utils.Instance.StringToByteNumber(array8[eleIndex.elongationIndex]); }
                        if (eleIndex.timestampIndex >= 0) { point.ts_us_start = Utils.Instance.StringToDoubleNumber(array8[eleIndex.timestampIndex]); }
                        if (eleIndex.scanlineIndex >= 0) { point.scan_id = Utils.Instance.StringToUShortNumber(array8[eleIndex.scanlineIndex]); }
                        if (eleIndex.scan_idxIndex >= 0) { point.scan_idx = Utils.Instance.StringToUShortNumber(array8[eleIndex.scan_idxIndex]); }

                        // real_timestamp holds the current frame id; -1 means no frame has started
                        // yet.
                        if (real_timestamp == -1)
                        {
                            cframe_pcd.ts_us_start = point.ts_us_start;
                            real_timestamp = point.frame_id;
                        }
                        // A new frame id closes the previous frame; the current point is stored
                        // after the yield and becomes the first point of the next frame.
                        if (real_timestamp != point.frame_id && real_timestamp != -1)//下一个数据
                        {
                            //一帧结束了：一个常规帧，数据序列化传送
                            cframe_pcd.pcd_cpoints = pcd_cpoints_pcap_innopc_bag;
                            yield return cframe_pcd;

                            cframe_pcd.item_number = 0;
                            Array.Clear(pcd_cpoints_pcap_innopc_bag, 0, pcd_cpoints_pcap_innopc_bag.Length);
                            real_timestamp = point.frame_id;
                        }
                        //添加数据
                        cframe_pcd.frame_id = point.frame_id;
                        // Without a timestamp column, time is synthesized. Here it grows by 0.1
                        // per point, so the third point gets 0.2.
                        cframe_pcd.ts_us_start = eleIndex.timestampIndex == -1 ? timespan : point.ts_us_start;
                        if (eleIndex.timestampIndex == -1)
                        {
                            timespan += 0.1f;
                        }
                        // Points per frame are limited by the shared array length; one more throws
                        // IndexOutOfRangeException.
                        pcd_cpoints_pcap_innopc_bag[cframe_pcd.item_number] = point;
                        cframe_pcd.item_number++;
                    }
                    #endregion

                    #region BINARY

                }
                else if (!is_ascii)
                {
                    byte[] buffer = new byte[count];
                    //从数据区开始读
                    file.Seek(fieldLength + offset, SeekOrigin.Begin);

                    while (l012)
                    {
                        // A short read drops the incomplete trailing record, flushes the current
                        // frame and ends.
                        if (file.Read(buffer, 0, count) < count)
                        {
                            cframe_pcd.pcd_cpoints = pcd_cpoints_pcap_innopc_bag;
                            yield return cframe_pcd;

                            cframe_pcd.item_number = 0;
                            l012 = false;
                            yield break;
                        }
                        point.x = num5.GetValue(array5[eleIndex.xIndex], "x", buffer, eleIndex.xOffset, 0f);
                        point.y = num5.GetValue(array5[eleIndex.yIndex], "y", buffer, eleIndex.yOffset, 0f);
                        point.z = num5.GetValue(array5[eleIndex.zIndex], "z", buffer, eleIndex.zOffset, 0f);
                        if (eleIndex.refl_Index >= 0) { point.refl = num5.GetValue(array5[eleIndex.refl_Index], "reflectance", buffer, eleIndex.refl_Offset, (ushort)0); }
                        if (eleIndex.intensity_Index >= 0) { point.intensity = num5.GetValue(array5[eleIndex.intensity_Index], "intensity", buffer, eleIndex.intensity_Offset, (ushort)0); }
                        point.channel = eleIndex.channelIndex == -1 ? (byte)0 : num5.GetValue(array5[eleIndex.channelIndex], "channel", buffer, eleIndex.channelOffset, (byte)0);
                        point.roi = eleIndex.roiIndex == -1 ? (byte)0 : num5.GetValue(array5[eleIndex.roiIndex], "roi", buffer, eleIndex.roiOffset, (byte)0);
                        point.facet = eleIndex.facetIndex == -1 ? (byte)0 : num5.GetValue(array5[eleIndex.facetIndex], "facet", buffer, eleIndex.facetOffset, (byte)0);
                        point.is_2nd_return = eleIndex.is_2nd_returnOffset < 0 ? (byte)0 : num5.GetValue(array5[eleIndex.is_2nd_returnIndex], "is_2nd_return", buffer, eleIndex.is_2nd_returnOffset, (byte)0);
                        point.multi_return = eleIndex.multi_returnOffset < 0 ? (byte)0 : num5.GetValue(array5[eleIndex.multi_returnIndex], "multi_return", buffer, eleIndex.multi_returnOffset, (byte)0);
                        point.ts_us_start = eleIndex.timestampIndex == -1 ? 0 : num5.GetValue(array5[eleIndex.timestampIndex], "timestamp", buffer, eleIndex.timestampOffset, 0.0);
                        point.scan_id = eleIndex.scanlineIndex == -1 ? (ushort)0 : num5.GetValue(array5[eleIndex.scanlineIndex], "scanline", buffer, eleIndex.scanlineOffset, (ushort)0);
                        if (eleIndex.scan_idxIndex >= 0) { point.scan_idx = num5.GetValue(array5[eleIndex.scan_idxIndex], "scan_idx", buffer, eleIndex.scan_idxOffset, (ushort)0); }
                        if (eleIndex.frame_idIndex >= 0) { point.frame_id = num5.GetValue(array5[eleIndex.frame_idIndex], "frame_id", buffer, eleIndex.frame_idOffset, 0u); }
                        if (real_timestamp == -1)
                        {
                            real_timestamp = point.frame_id;
                        }

                        if (real_timestamp != point.frame_id)//下一个数据
                        {
                            // In the binary branch the synthetic time grows by 0.1 per frame, not
                            // per point.
                            if (eleIndex.timestampIndex == -1)
                            {
                                timespan += 0.1f;
                            }
                            cframe_pcd.pcd_cpoints = pcd_cpoints_pcap_innopc_bag;
                            yield return cframe_pcd;

                            cframe_pcd.item_number = 0;
                            Array.Clear(pcd_cpoints_pcap_innopc_bag, 0, pcd_cpoints_pcap_innopc_bag.Length);
                            real_timestamp = point.frame_id;
                        }
                        cframe_pcd.frame_id = point.frame_id;
                        cframe_pcd.ts_us_start = eleIndex.timestampIndex == -1 ? timespan : point.ts_us_start;
                        // Logs the count reached when the shared array overflows, then rethrows so
                        // the iteration stops.
                        try
                        {
                            pcd_cpoints_pcap_innopc_bag[cframe_pcd.item_number] = point;
                            cframe_pcd.item_number++;
                        }
                        catch (Exception)
                        {
                            Debug.Log("innocframepcd.item_number:" + cframe_pcd.item_number.ToString());
                            throw;
                        }
                    }
                }
                #endregion
            }
        }
    }
}
