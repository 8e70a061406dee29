/*
 * Turns recorded lidar packet files into per-frame point clouds and supports playback: choosing
 * where reading starts for each file type, starting playback from a command-line argument, and
 * drawing bounding boxes. ChioseStartFrameByType sets ReadFileOffset, and PlayCo_Beltarix_PC seeks
 * there before it parses packets. The parser fills the shared buffer pcd_cpoints_pcap_innopc_bag,
 * counting points in idx. It yields a copied frame in innocframepcd whenever the frame id changes
 * and once more when the file ends. GenerateBBOX rebuilds the meshes of one BoundingBoxesManager
 * topic from ApolloBBOXs and hands the type-2 boxes to CameraRViz.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using lordalio;
using System.Linq;
using System.Collections;
using BestHTTP.Examples.Websockets;

namespace lordalio
{
public partial class LocalDataPlayer : MonoBehaviour
{
    /// <summary>
    /// Lazy iterator: a frame is read only when the caller asks for the next element. Each packet
    /// is a 70-byte header followed by its body, and its total length is stored at byte 10. Packets
    /// are grouped into frames by the frame id in the converted data. The last partial frame is
    /// yielded at end of file.
    /// </summary>
    public IEnumerable<Draverix.beltarix_cframe_pcd> PlayCo_Beltarix_PC(string beltarix_pcPath)
    {

        // Clears the point buffer and the frame being built, so no points from an earlier playback
        // leak into the first yielded frame; anglehv_table is not cleared here and keeps the last
        // table seen.
        ResetInnopcAttributes();


        byte[] headerBytes;
        using (FileStream fs = new FileStream(beltarix_pcPath, FileMode.Open, FileAccess.Read))
        {
            int BELTARIX_HEADER_LEN = 70;
            headerBytes = new byte[BELTARIX_HEADER_LEN];
            bool canread = true;
            byte[] frame = new byte[0];

            // Fixed output buffer reused for every packet; converted packets are parsed from here,
            // so no point is read past its 65535 bytes.
            int BELTARIX_FRAME_LEN = 65535;
            byte[] xyz_frame = new byte[BELTARIX_FRAME_LEN];



            ushort scanIdBits;
            uint pointBits;
            uint idx = 0;

            byte lidarType = 0;
            uint newFrameID;



            int offset = BELTARIX_HEADER_LEN;

            // ReadFileOffset must already hold a packet boundary, such as the value
            // ChioseStartFrameByType computes, or the first header read is misaligned.
            fs.Seek(ReadFileOffset, SeekOrigin.Begin);



            while (canread)
            {

                // Stops on a short header read, or when the declared packet length is below the
                // header size or longer than the bytes left in the file. For example, a length of
                // 5000 with only 3000 bytes after the header counts as end of data.
                if (fs.Read(headerBytes, 0, BELTARIX_HEADER_LEN) < BELTARIX_HEADER_LEN
                    || Draverix.Utils.Instance.Beltarix_BitConvertToUint32(headerBytes, 10) < BELTARIX_HEADER_LEN
                    || Draverix.Utils.Instance.Beltarix_BitConvertToUint32(headerBytes, 10) > fs.Length - fs.Position + BELTARIX_HEADER_LEN)//如果讀取結果小於標頭大小，那表示沒東西讀了，此時break
                {

                    canread = false; //給它跳出去阿

                    // Emits whatever has accumulated, even zero points, as the final frame before
                    // leaving the loop.
                    innocframepcd.item_number = idx; //丟給player時，item_number總歸從陣列Count那地方丟
                    innocframepcd.pcd_cpoints = new Draverix.beltarix_point_pcd[idx];
                    // The shared buffer is overwritten by the next frame, so each yielded frame
                    // gets its own array holding only the first idx points.
                    Array.Copy(pcd_cpoints_pcap_innopc_bag, innocframepcd.pcd_cpoints, idx); //我怕 如果用等號運算 會有參考問題
                    yield return innocframepcd;

                    break;

                }


                // The packet length covers header plus body, so the whole packet is read into one
                // array.
                frame = new byte[Draverix.Utils.Instance.Beltarix_BitConvertToUint32(headerBytes, 10)]; //各個封包的大小使用第10~13個byte位置的值來記錄此點雲的長度(為了適應各種封包會不按理出牌所以特別使用value size)
                // Rewinds over the header just read so the frame array starts at the packet's
                // first byte.
                fs.Seek(fs.Position - (BELTARIX_HEADER_LEN), SeekOrigin.Begin);//move pointer 回到各幀起始點
                fs.Read(frame, 0, frame.Length);

                // anglehv_table
                if (headerBytes[38] == 100 || headerBytes[38] == 101) // Point cloud package type is 100 or 101  is angle - xy conversion table
                {
                    // A packet of type 100 or 101 with the 0x176A marker is kept as the angle
                    // table and not parsed as points. It must appear before the data packets that
                    // need it for conversion.
                    if (Draverix.Utils.Instance.Beltarix_BitConvertToUint16(headerBytes, 0) == 0x176A)
                    {
                        anglehv_table = frame; //get angle table and back to whil loop
                        continue;
                    }
                }


                // Converts the raw packet into xyz_frame, using the latest angle table; every
                // offset read below refers to this converted layout.
                UDPClient.beltarix_lidar_convert_to_xyz_pointcloud2(frame, xyz_frame, xyz_frame.Length, false, anglehv_table);

                Draverix.Utils.Instance.Beltarix_BitConvertToUint32(xyz_frame, 10);


                // Converted packets without the 0x176A marker are skipped, though their bytes have
                // already been consumed from the file.
                if (Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyz_frame, 0) == 0x176A) //各幀起始值判斷是否為正確船端點雲資料(增加過濾雜訊(其他tcpip封包的呆資料)效果)
                {
                    bool IsNewEn = true;
                    lidarType = xyz_frame[15];
                    byte itemType = xyz_frame[38];

                    // Only the low 32 bits of the 64-bit id at byte 26 are kept.
                    newFrameID = (uint)Draverix.Utils.Instance.Beltarix_BitConvertToUint64(xyz_frame, 26);     // 注意 此數值請以 xyz_frame取得
                    // A current id of 0 means no frame has started yet, so the first packet after
                    // a reset just adopts its id without emitting anything.
                    if (newFrameID != innocframepcd.frame_id && innocframepcd.frame_id != 0) //每次切換幀時
                    {
                        innocframepcd.item_number = idx;//丟給player時，item_number總歸從陣列Count那地方丟
                        innocframepcd.pcd_cpoints = new Draverix.beltarix_point_pcd[idx];
                        Array.Copy(pcd_cpoints_pcap_innopc_bag, innocframepcd.pcd_cpoints, idx); //我怕 如果用等號運算 會有參考問題
                        yield return innocframepcd;


                        // The yielded object is handed off and replaced rather than reused, so
                        // later packets never change a frame the caller already holds.
                        idx = 0;
                        innocframepcd = new Draverix.beltarix_cframe_pcd();//new出一個新的inno cframe                        
                    }


                    innocframepcd.frame_id = newFrameID;

                    //點雲
                    Draverix.beltarix_point_pcd beltarix_pcd = new Draverix.beltarix_point_pcd(); //一個點宣告一個,迴圈外宣告
                    uint pointCount = 0;
                    // The point count is a 24-bit little-endian value in bytes 39–41; for example,
                    // bytes 0x10, 0x02, 0x00 give 0x000210 = 528 points.
                    pointCount |= ((uint)xyz_frame[41] << 16) | ((uint)xyz_frame[40] << 8) | ((uint)xyz_frame[39] & 0xFF);
                    // item_size is a shared field holding the per-point stride, which the
                    // cartesian loop uses to step between points.
                    item_size = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyz_frame, 42);


                    // Overwritten by every packet, so a finished frame carries the value from its
                    // last packet, divided by 1,000,000.
                    innocframepcd.ts_us_start = BitConverter.ToDouble(xyz_frame, 16) / 1000000;//以XYZ檔為主


                    // Accumulates the 16-bit value at byte 10 across all packets of the frame, not
                    // just the last.
                    innocframepcd.size += Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyz_frame, 10);

                    // Points start right after the 70-byte header of the converted packet.
                    offset = BELTARIX_HEADER_LEN; // zyx = field bytes


                    if (itemType == (byte)Draverix.PointItemType.beltarix_pc_item_type_cartesian ||
                        itemType == (byte)Draverix.PointItemType.beltarix_pc_item_type_cartesian_ex ||
                        itemType == (byte)Draverix.PointItemType.beltarix_pc_item_type_cartesian_extend ||
                        itemType == (byte)Draverix.PointItemType.beltarix_pc_item_type_cartesian_extend_xyz ||
                        itemType == (byte)Draverix.PointItemType.beltarix_pc_item_type_cartesian_extend_xyz_color)//船端真實範例檔 - 20200330
                    {
                        if (IsNewEn)
                        {
                            // Stops at the declared count, when the shared buffer is full (further
                            // points of the frame are dropped), or when the 40 bytes read per
                            // point would pass the buffer end. With item_size 48, point n starts
                            // at 70 + 48n.
                            for (int i = 0; i < pointCount && idx < pcd_cpoints_pcap_innopc_bag.Length && offset + 40 <= xyz_frame.Length; i++)
                            {
                                beltarix_pcd = new Draverix.beltarix_point_pcd();

                                beltarix_pcd.x = Draverix.Utils.Instance.Beltarix_BitConvertToFloat(xyz_frame, offset + 0);
                                beltarix_pcd.y = Draverix.Utils.Instance.Beltarix_BitConvertToFloat(xyz_frame, offset + 4);
                                beltarix_pcd.z = Draverix.Utils.Instance.Beltarix_BitConvertToFloat(xyz_frame, offset + 8);
                                beltarix_pcd.radius = BitConverter.ToSingle(xyz_frame, offset + 12);



                                beltarix_pcd.scan_id = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyz_frame, offset + 18);
                                beltarix_pcd.scan_idx = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyz_frame, offset + 20);
                                beltarix_pcd.refl = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyz_frame, offset + 30);
                                beltarix_pcd.intensity = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyz_frame, offset + 32);
                                beltarix_pcd.facet = xyz_frame[offset + 34];
                                beltarix_pcd.channel = xyz_frame[offset + 35];
                                beltarix_pcd.roi = xyz_frame[offset + 37];

                                beltarix_pcd.is_2nd_return = xyz_frame[offset + 38];
                                beltarix_pcd.multi_return = xyz_frame[offset + 39];

                                beltarix_pcd.frame_id = innocframepcd.frame_id;


                                pcd_cpoints_pcap_innopc_bag[idx] = beltarix_pcd; //丟給陣列塞
                                idx++;
                                // The stride comes from the packet, so points can be larger than
                                // the 40 bytes actually read.
                                offset += item_size;
                            }//end of for
                        }//end of if
                        else
                        {
                            for (int i = 0; i < pointCount && idx < pcd_cpoints_pcap_innopc_bag.Length && offset + 30 <= xyz_frame.Length; i++)
                            {
                                beltarix_pcd = new Draverix.beltarix_point_pcd();

                                beltarix_pcd.x = Draverix.Utils.Instance.Beltarix_BitConvertToFloat(xyz_frame, offset + 0);
                                beltarix_pcd.y = Draverix.Utils.Instance.Beltarix_BitConvertToFloat(xyz_frame, offset + 4);
                                beltarix_pcd.z = Draverix.Utils.Instance.Beltarix_BitConvertToFloat(xyz_frame, offset + 8);
                                beltarix_pcd.radius = BitConverter.ToSingle(xyz_frame, offset + 12);


                                scanIdBits = (ushort)((xyz_frame[offset + 18] | (xyz_frame[offset + 19] << 8))); //combine 2 bytes
                                beltarix_pcd.scan_id = (ushort)(scanIdBits & 0x03FF);
                                beltarix_pcd.roi = (byte)((scanIdBits >> 10) & 0x03);
                                beltarix_pcd.facet = (byte)((scanIdBits >> 12) & 0x07);
                                beltarix_pcd.multi_return = (byte)((xyz_frame[offset + 19] >> 7) & 0x01);

                                pointBits = (uint)(xyz_frame[offset + 20] | (xyz_frame[offset + 21] << 8)); //combine 2 bytes
                                beltarix_pcd.scan_idx = (ushort)(pointBits & 0x3FFF);
                                beltarix_pcd.type = (byte)((pointBits >> 14) & 0x03);

                                beltarix_pcd.refl = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyz_frame, offset + 22);
                                beltarix_pcd.intensity = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyz_frame, offset + 24);
                                beltarix_pcd.elongation = (byte)(xyz_frame[offset + 26] & 0x7F);
                                beltarix_pcd.is_2nd_return = (byte)((xyz_frame[offset + 26] >> 7) & 0x01);
                                beltarix_pcd.channel = (byte)(xyz_frame[offset + 27] & 0x07);
                                beltarix_pcd.ring_id = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyz_frame, offset + 28);

                                beltarix_pcd.frame_id = innocframepcd.frame_id;
                                beltarix_pcd.frame_id = innocframepcd.frame_id;
                                pcd_cpoints_pcap_innopc_bag[idx] = beltarix_pcd; //丟給陣列塞
                                idx++;
                                offset += item_size;
                            }//end of for
                        }//end of else
                    }
                    else if (lidarType == 0 && itemType == (byte)Draverix.PointItemType.beltarix_pc_item_type_spherical)
                    {
                        // The bound of 26 covers ring_id read at bytes 24–25.
                        for (int i = 0; i < pointCount && idx < pcd_cpoints_pcap_innopc_bag.Length && offset + 26 <= xyz_frame.Length; i++)
                        {

                            beltarix_pcd = new Draverix.beltarix_point_pcd();

                            beltarix_pcd.x = BitConverter.ToSingle(xyz_frame, offset + 0);
                            beltarix_pcd.y = BitConverter.ToSingle(xyz_frame, offset + 4);
                            beltarix_pcd.z = BitConverter.ToSingle(xyz_frame, offset + 8);
                            beltarix_pcd.radius = BitConverter.ToSingle(xyz_frame, offset + 12);

                            // This layout packs scan_id in 9 bits, roi in bits 9–10, facet in
                            // 11–13 and multi_return in bit 14 (bit 6 of byte 19).
                            scanIdBits = (ushort)((xyz_frame[offset + 18] | (xyz_frame[offset + 19] << 8))); //combine 2 bytes
                            beltarix_pcd.scan_id = (ushort)(scanIdBits & 0x01FF);
                            beltarix_pcd.roi = (byte)((scanIdBits >> 9) & 0x03);
                            beltarix_pcd.facet = (byte)((scanIdBits >> 11) & 0x07);
                            beltarix_pcd.multi_return = (byte)((xyz_frame[offset + 19] >> 6) & 0x01);

                            // Bits of the 32-bit little-endian word: bit 0 is_2nd_return, 1–14
                            // scan_idx, 15–23 refl, 24–25 type, 26–29 elongation, 30–31 channel.
                            // For example, 0x80008003 gives is_2nd_return 1, scan_idx 1, refl 1,
                            // type 0, elongation 0 and channel 2.
                            pointBits = (uint)(xyz_frame[offset + 20] | (xyz_frame[offset + 21] << 8)) | ((uint)(xyz_frame[offset + 22] | (xyz_frame[offset + 23] << 8)) << 16); //combine 4 bytes
                            beltarix_pcd.is_2nd_return = (byte)((pointBits) & 0x01);
                            beltarix_pcd.scan_idx = (ushort)((pointBits >> 1) & 0x3FFF); //等同 pointBits  = pointBits >> 1 & 0x3FFF;
                            beltarix_pcd.refl = (ushort)((pointBits >> 15) & 0x1FF);
                            beltarix_pcd.type = (byte)((pointBits >> 24) & 0x03);
                            beltarix_pcd.elongation = (byte)((pointBits >> 26) & 0x0F);
                            beltarix_pcd.channel = (byte)((pointBits >> 30) & 0x03);
                            beltarix_pcd.ring_id = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyz_frame, offset + 24);

                            beltarix_pcd.frame_id = innocframepcd.frame_id;


                            pcd_cpoints_pcap_innopc_bag[idx] = beltarix_pcd; //丟給陣列塞
                            idx++;
                            // This layout uses a fixed 26-byte stride and ignores item_size.
                            offset += 26;
                        }//end of for
                    }
                }
            }

        }
    }

    /// <summary>
    /// Resets only the point buffer and the frame in progress; idx and ReadFileOffset are local or
    /// set elsewhere.
    /// </summary>
    private void ResetInnopcAttributes()
    {
        Array.Clear(pcd_cpoints_pcap_innopc_bag, 0, pcd_cpoints_pcap_innopc_bag.Length);
        innocframepcd = new Draverix.beltarix_cframe_pcd();
    }

    /// <summary>
    /// Sets ReadFileOffset from realFrameid according to the file type, and leaves it unchanged if
    /// no type matches. The checks run in order and the first match wins. The .pcd, .pcap and .bag
    /// checks are case-sensitive substring matches, while .csv and the beltarix extensions are
    /// compared in lower case.
    /// </summary>
    public void ChioseStartFrameByType()
    {
        if (FilePath.Contains(".pcd"))
        {
            ReadFileOffset = GetIDPPCDStartIndex(FilePath, realFrameid, MaxFrameCount);
        }
        else if (FilePath.Contains(".pcap"))
        {
            ReadFileOffset = GetIDPPCAPStartIndex(FilePath, realFrameid, MaxFrameCount);
        }
        else if (FilePath.Contains(".bag"))
        {
            // For .bag files, and for Apollo files below, realFrameid is used directly as the
            // offset with no lookup.
            ReadFileOffset = realFrameid;
        }
        else if (FilePath.ToLower().Contains(".csv"))
        {
            ReadFileOffset = GetIDPCSVStartIndex(FilePath, realFrameid, MaxFrameCount);
        }
        else if (FilePath.ToLower().EndsWith(".beltarix_pc") || FilePath.ToLower().EndsWith(".beltarix_pc_xyz"))
        {
            ReadFileOffset = GetIDPStartIndex(FilePath, realFrameid, MaxFrameCount);
        }
        else if (JudgeFileIsApollo(FilePath))
        {
            ReadFileOffset = realFrameid;
        }
    }

    /// <summary>
    /// Reads one field of the type given by the numeric code at startIndex. Codes 1 and 2 both read
    /// a single byte. The value is converted to T at run time through dynamic, so T must accept a
    /// conversion from the type read.
    /// </summary>
    private T GetAttributeValue<T>(int typeData, byte[] field_xyz, int startIndex)
    {
        switch (typeData)
        {
            case 1:
            case 2:
                return (dynamic)field_xyz[startIndex];
            case 3:/*Int16*/
                return (dynamic)BitConverter.ToInt16(field_xyz, startIndex);
            case 4:/*UInt16 */
                return (dynamic)Draverix.Utils.Instance.Beltarix_BitConvertToUint16(field_xyz, startIndex);
            case 5:/*Int32  / C# int = .net int*/
                return (dynamic)BitConverter.ToInt32(field_xyz, startIndex);  /*UInt32->int*/
            case 6:/*Unit 32*/
                return (dynamic)Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_xyz, startIndex);  /*UInt32->_int32*/
            case 7:/*float */
                return (dynamic)BitConverter.ToSingle(field_xyz, startIndex);
            case 8:/*Double */
                return (dynamic)BitConverter.ToDouble(field_xyz, startIndex);
        }
        return (T)(object)0;
    }

    /// <summary>
    /// args[0] is the executable path, so only the first user argument is considered. It is played
    /// only if it ends with one of the listed extensions, compared case-sensitively, so a name
    /// ending in ".CSV" is ignored.
    /// </summary>
    private void DoByCommandLine()
    {
        string[] args = Environment.GetCommandLineArgs();
        if (args.Length > 1)
        {
            string filename = args[1];
            if (filename.EndsWith(".csv") || filename.EndsWith(".pcd") ||
                filename.EndsWith(".pcap") || filename.EndsWith(".beltarix_pc") || filename.EndsWith(".beltarix_pc_xyz") || filename.EndsWith(".bag"))
            {
                LocalDataController.Instance.PlayData_ByCommondLine(filename);
            }
        }
    }

    /// <summary>
    /// Flips the flag each call; two calls restore the original state.
    /// </summary>
    public void ChangeBoxFrameState()
    {
        ShowBoxFrame = !ShowBoxFrame;
    }


    /// <summary>
    /// Rebuilds every box of the Apollo topic from the first BBOXCount entries of ApolloBBOXs, so
    /// BBOXCount must not exceed that array's length.
    /// </summary>
    public void GenerateBBOX(int BBOXCount)
    {
        // Old meshes of this topic are cleared first so boxes from the previous frame do not
        // remain.
        BoundingBoxesManager.Instance.ClearTopic((int)BoundingBoxesManager.topicType.boundingbox_fromApollo);
        //trig event for comput car cut in and cut out timing
        ws_script.Instance.lm_BBOX ??= new List<MovingObject>();
        ws_script.Instance.lm_BBOX.Clear();
        for (int i = 0; i < BBOXCount; i++)
        {
            GameObject meshBBOX = BoundingBoxesManager.Instance.GetTypeMesh((int)BoundingBoxesManager.topicType.boundingbox_fromApollo, ApolloBBOXs[i].boxtype);

            // The x and y components are swapped between the box data and the Unity position.
            meshBBOX.transform.position = new Vector3(ApolloBBOXs[i].position.y, ApolloBBOXs[i].position.x, ApolloBBOXs[i].position.z);
            meshBBOX.transform.localScale = new Vector3(ApolloBBOXs[i].size.x, ApolloBBOXs[i].size.y, ApolloBBOXs[i].size.z);
            // The x component of the rotation is negated, keeping it consistent with the swapped
            // position axes.
            meshBBOX.transform.localRotation = new Quaternion(-ApolloBBOXs[i].rotation.x, ApolloBBOXs[i].rotation.y, ApolloBBOXs[i].rotation.z, ApolloBBOXs[i].rotation.w);

            Color c = new Color();

            // Box types outside 0–10 keep the default all-zero color, and only its alpha is set
            // below.
            switch (ApolloBBOXs[i].boxtype)
            {
                case 0:
                    c = ColorManager.Instance.ColorType0.color;
                    break;
                case 1:
                    c = ColorManager.Instance.ColorType1.color;
                    break;
                case 2:
                    float length = Mathf.Max(ApolloBBOXs[i].size.x, ApolloBBOXs[i].size.y, ApolloBBOXs[i].size.z);
                    float minValue = ColorManager.Instance.MinCarLengthLimit.value;
                    // The upper limit is taken from the slider inverted: with maxValue 20 and
                    // value 5 it becomes 20 − 5 + 1 = 16. The box's longest side is then graded
                    // between the two limits.
                    float maxValue = ColorManager.Instance.MaxCarLengthLimit.maxValue - ColorManager.Instance.MaxCarLengthLimit.value + 1f;
                    c = ws_script.Instance.GetGradientByCarLength(length, minValue, maxValue);
                    break;
                case 3:
                    c = ColorManager.Instance.ColorType3.color;
                    break;
                case 4:
                    c = ColorManager.Instance.ColorType4.color;
                    break;
                case 5:
                    c = ColorManager.Instance.ColorType5.color;
                    break;
                case 6:
                    c = ColorManager.Instance.ColorType6.color;
                    break;
                case 7:
                    c = ColorManager.Instance.ColorType7.color;
                    break;
                case 8:
                    c = ColorManager.Instance.ColorType8.color;
                    break;
                case 9:
                    c = ColorManager.Instance.ColorType9.color;
                    break;
                case 10:
                    c = ColorManager.Instance.ColorType10.color;
                    break;
            }
            // The slider works in percent, so 50 gives an alpha of 0.5, applied to both the color
            // and _AlphaScale.
            c.a = ColorManager.Instance.BBoxTransparentSlider.value / 100;
            meshBBOX.GetComponent<Renderer>().material.SetColor("_Color", c);
            meshBBOX.GetComponent<Renderer>().material.SetFloat("_AlphaScale", c.a);
            meshBBOX.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_Color", c);
            // The first child renders the wireframe, and its emission is the box color scaled by
            // the global HDR factor.
            meshBBOX.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_EmissionColor", c * Global.Instance.BBoxWireframeHDR);
            BoundingBoxesManager.Instance.AddTopicMesh((int)BoundingBoxesManager.topicType.boundingbox_fromApollo, meshBBOX);

            // Only type-2 boxes are tracked as moving objects, keeping their id and final world
            // position.
            if (ApolloBBOXs[i].boxtype == 2)
            {
                MovingObject newobj = new MovingObject(meshBBOX.transform.position, ApolloBBOXs[i].boxid, ApolloBBOXs[i].boxtype);
                ws_script.Instance.lm_BBOX.Add(newobj);
            }

            // The monitor's processed count rises once per box, and only while the DataMonitor
            // panel is open.
            if (PanelState.Instance.IsPanelOpened(PanelState.AnalysisEnum.DataMonitor))
                DataMonitor.Instance.AI_FrameProcessedCount++;
        }

        // The list is passed after the loop, so the camera receives every type-2 box of this frame
        // at once.
        GlobalRef.Instance.CameraRViz.setMovingObjs(ws_script.Instance.lm_BBOX);
    }
}
}
