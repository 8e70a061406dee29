/*
 * Reads a PCD point-cloud file and hands it out lazily, one frame at a time, as
 * beltarix_cframe_pcd objects. The header is parsed line by line to collect FIELDS, SIZE, TYPE,
 * COUNT, POINTS and DATA, to find the byte offset where data starts, and to compute the length of
 * one binary record. Utils.JudgePcdType turns the field list into per-field indexes and byte
 * offsets, and MyBinaryPCDType is filled with a converter for each field. An ASCII or binary loop
 * then reads points and groups consecutive points that share a frame_id, yielding a frame each
 * time the id changes and once more at the end of the data. Every yielded frame is the same
 * object, and its pcd_cpoints refers to the shared pcd_cpoints_pcap_innopc_bag array, which is
 * cleared when enumeration resumes, so a caller must finish with each frame before moving to the
 * next.
 */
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
        /// This is an iterator, so none of the body runs until the result is enumerated. The
        /// meaning of offset depends on the format: in ASCII it is the frame id to start from, and
        /// in binary it is a byte count added to the start of the data section.
        /// </summary>
        public IEnumerable<beltarix_cframe_pcd> Getcframe_Pcd(string openfile, long offset)
        {
            // A long is used so that -1 can mark "no frame yet" without clashing with any unsigned
            // frame id.
            long currentFrameId = -1;
            frame_id = 0;//真的FrameID

            // This single instance is filled, yielded and reset again for every frame.
            beltarix_cframe_pcd cframe_pcd = new beltarix_cframe_pcd
            {
                item_number = 0
            };

            //FILE STREAM
            using (FileStream file = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                // The header is read through this reader. The binary branch later seeks the
                // FileStream to an absolute position, so bytes the reader has already buffered
                // ahead do not shift where binary reading starts.
                StreamReader reader = new StreamReader(file);

                int dataOffset = 0;
                string[] fields = new string[] { };
                string[] fields_size = new string[] { };
                string[] fields_type = new string[] { };
                string countLine = "";
                string[] fields_count = new string[] { };
                string data_type = "";
                string strline = "";
                int recordLength = 0;
                bool is_ascii = false;
                int frame_idIndex = 0;
                int points = 0;
                // A raw copy of the first 10000 bytes is kept so the loop below can see which line
                // terminator follows each header line. The lookups into it are only valid while
                // dataOffset stays inside those bytes.
                byte[] header_buff = new byte[10000];//表头部分
                file.Read(header_buff, 0, 10000);
                // The position is rewound so the reader starts at byte 0.
                file.Seek(0, SeekOrigin.Begin);
                #region HEAD
                // Each header line is matched by substring in this fixed order, so a line is
                // handled by the first keyword it contains. The loop stops after the line that
                // begins with DATA.
                while (!strline.ToUpper().StartsWith("DATA"))
                {
                    strline = reader.ReadLine();
                    // dataOffset ends as the byte offset of the data section. It counts
                    // characters as bytes, so the header must be single-byte text. Example:
                    // "VERSION 0.7\r\n" adds 11, then 2.
                    dataOffset += strline.Length;
                    // After the characters are added, dataOffset points at the byte just past the
                    // line's text, and that byte is where its CRLF or LF terminator sits.
                    if (header_buff[dataOffset] == 0x0D && header_buff[dataOffset + 1] == 0x0A)
                    {
                        dataOffset += 2;
                    }
                    else if (header_buff[dataOffset] == 0x0A)
                    {
                        dataOffset++;
                    }
                    if (strline.ToUpper().Contains("FIELDS"))
                    {
                        // The keyword stays at index 0 after splitting, so the name of field k
                        // sits at index k.
                        fields = strline.Split(' ');
                        //帧ID字段
                        frame_idIndex = fields.Contains("frame_id") ? Array.IndexOf(fields, "frame_id") - 1 : -1;//要减1变为索引
                    }
                    else if (strline.ToUpper().Contains("SIZE"))
                    {
                        // Split() with no arguments splits on whitespace. The keyword again takes
                        // index 0, which lines SIZE, TYPE and COUNT up with FIELDS.
                        fields_size = strline.Trim().Split();
                    }
                    else if (strline.ToUpper().Contains("TYPE"))
                    {
                        fields_type = strline.Trim().Split();
                    }
                    else if (strline.ToUpper().Contains("COUNT"))
                    {
                        countLine = strline;
                        fields_count = countLine.Trim().Split();
                    }
                    else if (strline.ToUpper().Contains("POINTS"))
                    {
                        points = int.Parse(strline.Trim().Split(' ')[1]);
                        if (points == 0)
                        {
                            // A file that declares zero points yields no frame at all.
                            yield break;
                        }
                    }
                    else if (strline.ToUpper().Contains("DATA") && !strline.ToUpper().Contains("#"))
                    {
                        // The second token is expected to be "ascii" or "binary".
                        data_type = strline.Split(' ')[1];
                    }
                }
                //创建数组：字段和数据长度
                int[] fieldBytes = new int[fields_type.Length - 1];

                // Bytes per field are SIZE times COUNT, and they add up to recordLength.
                // Example: x y z as 4-byte floats plus a 2-byte intensity give 14 bytes per point.
                for (int i = 1; i < fields_size.Length; i++)
                {
                    fieldBytes[i - 1] = int.Parse(fields_size[i]) * int.Parse(fields_count[i]);
                    recordLength += fieldBytes[i - 1];
                }
                #endregion
                #region START
                // The code below treats a negative index or offset in eleIndex as a field the file
                // does not have.
                pcdElementIndex eleIndex = Utils.JudgePcdType(fields, fieldBytes, fields_type);

                // In multiPcd mode the ASCII check ignores case and IsPCDorCSV stays false.
                // Otherwise only the exact lowercase words match, and any other value leaves
                // is_ascii false, so the binary path runs.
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

                // Clearing first means no points left over from an earlier use of the shared array
                // appear in the first frame.
                Array.Clear(pcd_cpoints_pcap_innopc_bag, 0, pcd_cpoints_pcap_innopc_bag.Length);
                // This one point is overwritten for every record. A field whose index is negative
                // is not touched, so it keeps the value the point was created with.
                beltarix_point_pcd point = new beltarix_point_pcd
                {
                };
                bool reading = true;
                MyBinaryPCDType fieldReaders = new MyBinaryPCDType();
                string[] sizeTypes = new string[fields.Length - 1];
                // Each field's SIZE and TYPE form a key such as "4F" for a 4-byte float. sizeTypes
                // keeps that key per field with the same minus-1 indexing as eleIndex.
                // Combinations not listed get no converter, and a repeated field name with the
                // same key makes Dictionary.Add throw.
                for (int j = 1; j < fields.Length; j++)
                {
                    // Example: SIZE 4 with TYPE F gives "4F", which registers the float converter
                    // under that field's name.
                    string sizeType = fields_size[j] + fields_type[j];
                    sizeTypes[j - 1] = sizeType;
                    switch (sizeType)
                    {
                        case "1I":
                        case "1U":
                            fieldReaders.byte_dataDic.Add(fields[j], Utils.Instance.Beltarix_BitConvertToByte);
                            break;
                        case "2I":
                            fieldReaders.short_dataDic.Add(fields[j], Utils.Instance.Beltarix_BitConvertToInt16);
                            break;
                        case "2U":
                            fieldReaders.ushort_dataDic.Add(fields[j], Utils.Instance.Beltarix_BitConvertToUint16);
                            break;
                        case "4I":
                            fieldReaders.int_dataDic.Add(fields[j], Utils.Instance.Beltarix_BitConvertToint32);
                            break;
                        case "4U":
                            fieldReaders.uint_dataDic.Add(fields[j], Utils.Instance.Beltarix_BitConvertToUint32);
                            break;
                        case "4F":
                            fieldReaders.float_dataDic.Add(fields[j], Utils.Instance.Beltarix_BitConvertToFloat);
                            break;
                        case "8U":
                            fieldReaders.long_dataDic.Add(fields[j], Utils.Instance.Beltarix_BitConvertToUint64);
                            break;
                        case "8D":
                        case "8F":
                            fieldReaders.double_dataDic.Add(fields[j], Utils.Instance.Beltarix_BitConvertToDouble);
                            break;
                    }
                }
                // When the file has no timestamp field, frames take their time from this counter,
                // which grows in steps of 0.1.
                float syntheticTime = 0f;

                if (is_ascii)//判断是不是ascii码文件
                {
                    string line = "";
                    string[] values = new string[fields.Length - 1];
                    string separator = null;
                    while (reading)
                    {
                        // A blank line or the end of the file ends the data. The frame being built
                        // is yielded even if it holds no points.
                        if (string.IsNullOrEmpty(line = reader.ReadLine()))
                        {
                            cframe_pcd.pcd_cpoints = pcd_cpoints_pcap_innopc_bag;
                            yield return cframe_pcd;

                            // This runs only after the caller resumes, which is why the reset
                            // comes after the yield.
                            cframe_pcd.item_number = 0;
                            reading = false;
                            yield break;
                        }

                        #region 判断分割字符，只执行一次

                        // The separator is found once, from the first data line, by collecting
                        // non-numeric characters until a numeric one follows. Example: for "1.5,
                        // 2.0" the characters ',' and ' ' are collected, then '2' stops the scan,
                        // so the separator is ", ".
                        if (separator == null)
                        {
                            string numberChars = "+-0123456789.";
                            for (int k = 0; k < line.Length; k++)
                            {
                                if (numberChars.Contains(line[k]))
                                {
                                    if (separator != null)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    separator += line[k].ToString();
                                }
                            }
                            //判断正确的第一行数据
                            if (realFrameid > 1 && offset != 0)
                            {
                                string offsetText = offset.ToString();
                                bool found = false;
                                string lastFrameIdText = null;
                                while (!found)
                                {
                                    found = line.Contains(offsetText);
                                    if (found)
                                    {
                                        values = line.Split(separator);
                                        if (lastFrameIdText != values[eleIndex.frame_idIndex])//比对上一包是否相等
                                        {
                                            lastFrameIdText = values[eleIndex.frame_idIndex];
                                            if (Utils.Instance.StringToUintNumber(values[eleIndex.frame_idIndex]) == offset)
                                            {
                                                break;
                                            }
                                            found = false;
                                        }
                                        else
                                        {
                                            found = false;
                                        }
                                    }
                                    line = reader.ReadLine();
                                    // The file ended before the start frame was found: nothing is yielded.
                                    if (line == null)
                                    {
                                        yield break;
                                    }
                                }
                            }
                        }

                        #endregion

                        // When the search above ends with break, line still holds the matching
                        // line, so that line becomes the first point parsed.
                        values = line.Split(separator);
                        //开始解析添加数据
                        point.frame_id = eleIndex.frame_idIndex == -1 ? 0 : Utils.Instance.StringToUintNumber(values[eleIndex.frame_idIndex]);
                        // float.TryParse sets the value to 0 when the text does not parse.
                        float.TryParse(values[eleIndex.xIndex], out point.x);
                        float.TryParse(values[eleIndex.yIndex], out point.y);
                        float.TryParse(values[eleIndex.zIndex], out point.z);
                        if (eleIndex.refl_Index >= 0) { point.refl = Utils.Instance.StringToUShortNumber(values[eleIndex.refl_Index]); }
                        if (eleIndex.intensity_Index >= 0) { point.intensity = Utils.Instance.StringToUShortNumber(values[eleIndex.intensity_Index]); }
                        if (eleIndex.channelIndex >= 0) { point.channel = Utils.Instance.StringToByteNumber(values[eleIndex.channelIndex]); }
                        if (eleIndex.roiIndex >= 0) { point.roi = Utils.Instance.StringToByteNumber(values[eleIndex.roiIndex]); }
                        if (eleIndex.facetIndex >= 0) { point.facet = Utils.Instance.StringToByteNumber(values[eleIndex.facetIndex]); }
                        if (eleIndex.is_2nd_returnIndex >= 0)
                        {
                            // Any text other than exactly "0", such as "1" or "0.0", is read as a
                            // second return.
                            point.is_2nd_return = values[eleIndex.is_2nd_returnIndex] == "0" ? (byte)0 : (byte)1;
                        }
                        else
                        {
                            point.is_2nd_return = 0;
                        }
                        // ASCII data copies multi_return from is_2nd_return, while binary data
                        // reads it as a separate field.
                        point.multi_return = point.is_2nd_return;
                        if (eleIndex.confid_levelIndex >= 0) { point.confid_level = Utils.Instance.StringToByteNumber(values[eleIndex.confid_levelIndex]); }
                        if (eleIndex.flagIndex >= 0) { point.flag = Utils.Instance.StringToByteNumber(values[eleIndex.flagIndex]); }
                        if (eleIndex.elongationIndex >= 0) { point.elongation = Utils.Instance.StringToByteNumber(values[eleIndex.elongationIndex]); }
                        if (eleIndex.timestampIndex >= 0) { point.ts_us_start = Utils.Instance.StringToDoubleNumber(values[eleIndex.timestampIndex]); }
                        if (eleIndex.scanlineIndex >= 0) { point.scan_id = Utils.Instance.StringToUShortNumber(values[eleIndex.scanlineIndex]); }
                        if (eleIndex.scan_idxIndex >= 0) { point.scan_idx = Utils.Instance.StringToUShortNumber(values[eleIndex.scan_idxIndex]); }

                        // A currentFrameId of -1 means no frame has started yet.
                        if (currentFrameId == -1)
                        {
                            cframe_pcd.ts_us_start = point.ts_us_start;
                            currentFrameId = point.frame_id;
                        }
                        // Points are grouped only while consecutive points share an id, so ids 5,
                        // 5, 6, 5 yield three frames.
                        if (currentFrameId != point.frame_id && currentFrameId != -1)//下一个数据
                        {
                            //一帧结束了：一个常规帧，数据序列化传送
                            cframe_pcd.pcd_cpoints = pcd_cpoints_pcap_innopc_bag;
                            yield return cframe_pcd;

                            cframe_pcd.item_number = 0;
                            Array.Clear(pcd_cpoints_pcap_innopc_bag, 0, pcd_cpoints_pcap_innopc_bag.Length);
                            currentFrameId = point.frame_id;
                        }
                        //添加数据
                        cframe_pcd.frame_id = point.frame_id;
                        // The frame's time is overwritten for every point, so each frame carries
                        // the time of its last point. With no timestamp column the counter rises
                        // once per point here, so three points give 0, 0.1 and 0.2, and the frame
                        // is stamped 0.2.
                        cframe_pcd.ts_us_start = eleIndex.timestampIndex == -1 ? syntheticTime : point.ts_us_start;
                        if (eleIndex.timestampIndex == -1)
                        {
                            syntheticTime += 0.1f;
                        }
                        // If item_number reaches the array's length, this assignment throws
                        // IndexOutOfRangeException.
                        pcd_cpoints_pcap_innopc_bag[cframe_pcd.item_number] = point;
                        cframe_pcd.item_number++;
                    }
                    #endregion

                    #region BINARY

                }
                else if (!is_ascii)
                {
                    // One record's worth of bytes is read per point.
                    byte[] buffer = new byte[recordLength];
                    //从数据区开始读
                    file.Seek(dataOffset + offset, SeekOrigin.Begin);

                    while (reading)
                    {
                        // A short read ends the data, so a partial last record is dropped and the
                        // frame being built is yielded.
                        if (file.Read(buffer, 0, recordLength) < recordLength)
                        {
                            cframe_pcd.pcd_cpoints = pcd_cpoints_pcap_innopc_bag;
                            yield return cframe_pcd;

                            cframe_pcd.item_number = 0;
                            reading = false;
                            yield break;
                        }
                        // Each value is read with its field's size-type key from sizeTypes, which
                        // uses the same index as eleIndex, at that field's byte offset within the
                        // record.
                        point.x = fieldReaders.GetValue(sizeTypes[eleIndex.xIndex], "x", buffer, eleIndex.xOffset, 0f);
                        point.y = fieldReaders.GetValue(sizeTypes[eleIndex.yIndex], "y", buffer, eleIndex.yOffset, 0f);
                        point.z = fieldReaders.GetValue(sizeTypes[eleIndex.zIndex], "z", buffer, eleIndex.zOffset, 0f);
                        if (eleIndex.refl_Index >= 0) { point.refl = fieldReaders.GetValue(sizeTypes[eleIndex.refl_Index], "reflectance", buffer, eleIndex.refl_Offset, (ushort)0); }
                        if (eleIndex.intensity_Index >= 0) { point.intensity = fieldReaders.GetValue(sizeTypes[eleIndex.intensity_Index], "intensity", buffer, eleIndex.intensity_Offset, (ushort)0); }
                        point.channel = eleIndex.channelIndex == -1 ? (byte)0 : fieldReaders.GetValue(sizeTypes[eleIndex.channelIndex], "channel", buffer, eleIndex.channelOffset, (byte)0);
                        point.roi = eleIndex.roiIndex == -1 ? (byte)0 : fieldReaders.GetValue(sizeTypes[eleIndex.roiIndex], "roi", buffer, eleIndex.roiOffset, (byte)0);
                        point.facet = eleIndex.facetIndex == -1 ? (byte)0 : fieldReaders.GetValue(sizeTypes[eleIndex.facetIndex], "facet", buffer, eleIndex.facetOffset, (byte)0);
                        // Unlike the other fields, is_2nd_return and multi_return are checked for
                        // presence by their offset rather than by their index.
                        point.is_2nd_return = eleIndex.is_2nd_returnOffset < 0 ? (byte)0 : fieldReaders.GetValue(sizeTypes[eleIndex.is_2nd_returnIndex], "is_2nd_return", buffer, eleIndex.is_2nd_returnOffset, (byte)0);
                        point.multi_return = eleIndex.multi_returnOffset < 0 ? (byte)0 : fieldReaders.GetValue(sizeTypes[eleIndex.multi_returnIndex], "multi_return", buffer, eleIndex.multi_returnOffset, (byte)0);
                        point.ts_us_start = eleIndex.timestampIndex == -1 ? 0 : fieldReaders.GetValue(sizeTypes[eleIndex.timestampIndex], "timestamp", buffer, eleIndex.timestampOffset, 0.0);
                        point.scan_id = eleIndex.scanlineIndex == -1 ? (ushort)0 : fieldReaders.GetValue(sizeTypes[eleIndex.scanlineIndex], "scanline", buffer, eleIndex.scanlineOffset, (ushort)0);
                        if (eleIndex.scan_idxIndex >= 0) { point.scan_idx = fieldReaders.GetValue(sizeTypes[eleIndex.scan_idxIndex], "scan_idx", buffer, eleIndex.scan_idxOffset, (ushort)0); }
                        if (eleIndex.frame_idIndex >= 0) { point.frame_id = fieldReaders.GetValue(sizeTypes[eleIndex.frame_idIndex], "frame_id", buffer, eleIndex.frame_idOffset, 0u); }
                        if (currentFrameId == -1)
                        {
                            currentFrameId = point.frame_id;
                        }

                        // With no frame_id field, point.frame_id keeps its initial value, so this
                        // never triggers and all points form one frame.
                        if (currentFrameId != point.frame_id)//下一个数据
                        {
                            // In binary data the counter rises once per frame, before the finished
                            // frame is yielded. That frame keeps the time set by its last point,
                            // so frames carry 0, 0.1, 0.2 and so on.
                            if (eleIndex.timestampIndex == -1)
                            {
                                syntheticTime += 0.1f;
                            }
                            cframe_pcd.pcd_cpoints = pcd_cpoints_pcap_innopc_bag;
                            yield return cframe_pcd;

                            cframe_pcd.item_number = 0;
                            Array.Clear(pcd_cpoints_pcap_innopc_bag, 0, pcd_cpoints_pcap_innopc_bag.Length);
                            currentFrameId = point.frame_id;
                        }
                        cframe_pcd.frame_id = point.frame_id;
                        cframe_pcd.ts_us_start = eleIndex.timestampIndex == -1 ? syntheticTime : point.ts_us_start;
                        // An overflow of the shared array is logged with the current count and
                        // then rethrown, which ends the enumeration.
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
