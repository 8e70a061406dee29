/*
 * Reads a pcap capture and yields device frames rebuilt from fragmented UDP over IPv4, one byte
 * array per frame, then a synthetic end packet when the file runs out. Each record is read into
 * the shared buffer data_pcap, and its link, VLAN and IP headers are walked to find the UDP
 * payload. Datagrams are grouped by the IP identification field. Two datagrams are assembled at
 * once in usefullDataArrList[0] and [1], tracked by lineID_1 and lineID_2, and a third
 * identification finishes the oldest, which is length-checked, possibly trimmed, yielded and its
 * buffer rotated for reuse. Progress, the line counter and canRead are class fields, and a reset
 * call runs before reading.
 */
using Draverix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// Lazy iterator: the file is opened only when enumeration starts and stays open until the
        /// sequence ends or the enumerator is disposed. The sequence stops early on an unsupported
        /// link type, a repeated first fragment or a read that throws.
        /// </summary>
        public IEnumerable<byte[]> Pcap_GetBytesFromReadFiles(string FilePath)
        {
            using (FileStream fs_ReadPcap = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
            {
                ResetPcap_GetBytesAttribute();
                allLength = fs_ReadPcap.Length;
                // The 24-byte global header is read first; the link type taken from its offset 20
                // is then handed to ReadLinkType, which may replace it.
                fs_ReadPcap.Read(pcapHeader_24, 0, 24);
                int linkType = Utils.Instance.Beltarix_BitConvertToint32(pcapHeader_24, 20);

                int payloadOffset = 0;
                int fragmentOffset = 0;
                int copyLength;
                int expectedLength = 0;
                int currentLength = 0;
                int nextExpectedLength = 0;
                int nextLength = 0;
                int pointCount = 0;
                int fixedLength = 0;

                // True when the payload at offset starts with the marker bytes 106, 23 and byte 38
                // holds one of the frame item types; the bound keeps offset + 38 inside data_pcap.
                bool IsFrameStart(int offset)
                {
                    if (offset < 0 || offset + 38 >= data_pcap.Length)
                    {
                        return false;
                    }
                    if (data_pcap[offset] != 106 || data_pcap[offset + 1] != 23)
                    {
                        return false;
                    }
                    byte itemType = data_pcap[offset + 38];
                    return itemType == (byte)ItemType.Cframe_Item || itemType == (byte)ItemType.Cframe_ColorStream_Item || itemType == (byte)ItemType.Cframe_GrayStream_Item || itemType == (byte)ItemType.Cframe_ColorStream_ZW_Item || itemType == (byte)ItemType.Cframe_GrayStream_DW_Item || itemType == (byte)ItemType.Cframe_ColorStream_DW_Item || itemType == (byte)ItemType.Cframe_GrayStream_ZW_Item;
                }

                // Guards every slot copy so a damaged header skips the datagram instead of
                // throwing; the comparisons subtract count from the lengths, so offset + count is
                // never computed and cannot overflow.
                bool CanCopy(int sourceOffset, byte[] destination, int destinationOffset, int count)
                {
                    return count >= 0 && sourceOffset >= 0 && destinationOffset >= 0
                        && sourceOffset <= data_pcap.Length - count
                        && destinationOffset <= destination.Length - count;
                }

                ReadLinkType(fs_ReadPcap, ref linkType);

                // 1: Ethernet, 113: Linux cooked capture
                if (linkType != 1 && linkType != 113)
                {
                    yield break;
                }
                // Selects the header layout: Ethernet puts the EtherType at byte 12, Linux cooked
                // capture puts its protocol field at byte 14.
                bool isEthernet = linkType == 1;

                while (canRead)
                {
                    // Percent of file bytes consumed, counting record headers as well as packet
                    // data that was read or skipped.
                    pcapReadPercent = 100f * alreadyReadLength / allLength;
                    line++;
                    len_16 = fs_ReadPcap.Read(packetHeader_16Bytes, 0, 16);
                    alreadyReadLength += 16L;

                    // A short header read marks the end of the file, including after the seek to
                    // the end done for a negative length.
                    if (len_16 < 16)
                    {
                        if (!isEthernet)
                        {
                            Debug.Log("读取结束了 " + line + " 行");
                            for (int j = 0; j < usefullDataArrList.Count; j++)
                            {
                                Debug.Log(111);
                            }
                        }
                        // canRead is a field, so clearing it also ends the loop for any later
                        // enumeration.
                        canRead = false;

                        // The two datagrams still held go first, so the last frame is not lost.
                        if (lineID_1 != -1 && currentLength > 0 && currentLength <= usefullDataArrList[0].Length)
                        {
                            byte[] held = new byte[currentLength];
                            Array.Copy(usefullDataArrList[0], 0, held, 0, currentLength);
                            yield return held;
                        }
                        if (lineID_2 != -1 && nextLength > 0 && nextLength <= usefullDataArrList[1].Length)
                        {
                            byte[] held = new byte[nextLength];
                            Array.Copy(usefullDataArrList[1], 0, held, 0, nextLength);
                            yield return held;
                        }

                        // The end packet is the first 70 bytes of slot 0 with fixed fields
                        // overwritten: byte 2, bytes 26 to 33 set to 255, the length field at 10
                        // to 13, and the point count at 39 to 41 cleared to zero. Slot 0 must hold
                        // at least 70 bytes.
                        byte[] endPacket = new byte[70];
                        Array.Copy(usefullDataArrList[0], 0, endPacket, 0, 70);
                        endPacket[2] = 10;
                        for (int j = 26; j <= 33; j++)
                        {
                            endPacket[j] = 255;
                        }
                        endPacket[39] = 0;
                        endPacket[40] = 0;
                        endPacket[41] = 0;
                        endPacket[10] = 0;
                        endPacket[11] = 0;
                        endPacket[12] = 4;
                        endPacket[13] = 6;
                        yield return endPacket;
                        yield break;
                    }

                    // caplen is the captured length at offset 8 of the 16-byte record header.
                    caplen = Utils.Instance.Beltarix_BitConvertToint32(packetHeader_16Bytes, 8);
                    // Clearing means bytes past caplen read as zero, so the header probes below
                    // never see the previous packet.
                    Array.Clear(data_pcap, 0, data_pcap.Length);
                    if (caplen < 0 || caplen > data_pcap.Length)
                    {
                        // A negative length jumps to the end of the stream, so the next header
                        // read comes back short and the normal end path runs; a packet larger than
                        // data_pcap is skipped by seeking past it.
                        if (caplen < 0)
                        {
                            fs_ReadPcap.Seek(0, SeekOrigin.End);
                        }
                        else
                        {
                            fs_ReadPcap.Seek(caplen, SeekOrigin.Current);
                            alreadyReadLength += caplen;
                        }
                        continue;
                    }
                    // Packets under 60 bytes are read only to advance the stream and are dropped.
                    if (caplen < 60)
                    {
                        fs_ReadPcap.Read(data_pcap, 0, caplen);
                        alreadyReadLength += caplen;
                        continue;
                    }

                    try
                    {
                        fs_ReadPcap.Read(data_pcap, 0, caplen);
                    }
                    catch (Exception ex)
                    {
                        if (isEthernet)
                        {
                            Debug.Log(ex.ToString());
                        }
                        // Ethernet captures log the exception before it is rethrown, which ends
                        // the enumeration.
                        throw;
                    }
                    alreadyReadLength += caplen;

                    int typeOffset = isEthernet ? 12 : 14;
                    // 129,0 is 0x8100 (802.1Q) and 136,168 is 0x88A8 (802.1ad); one 4-byte tag
                    // sits before the inner EtherType, so the IP header starts 6 bytes after the
                    // type field instead of 2.
                    isVLAN = (data_pcap[typeOffset] == 129 && data_pcap[typeOffset + 1] == 0)
                        || (data_pcap[typeOffset] == 136 && data_pcap[typeOffset + 1] == 168);

                    int ipStart = typeOffset + (isVLAN ? 6 : 2);
                    // The low nibble of the first IP byte is the header length in 32-bit words, so
                    // 5 gives 20 bytes and payloadOffset lands on the UDP header.
                    payloadOffset = ipStart + (data_pcap[ipStart] & 15) * 4;
                    // IP header fields are in network byte order whatever the file's byte order.
                    pcapTotalLength = (ushort)(data_pcap[ipStart + 2] << 8 | data_pcap[ipStart + 3]);
                    lineID = (ushort)(data_pcap[ipStart + 4] << 8 | data_pcap[ipStart + 5]);

                    // UDP only
                    if (data_pcap[ipStart + 9] != Ethernet.UDP)
                    {
                        continue;
                    }
                    // Low 13 bits of the flags and offset word, in 8-byte units; a raw value of
                    // 185 gives 1480, the second fragment's offset when the MTU is 1500.
                    fragmentOffset = ((data_pcap[ipStart + 6] << 8 | data_pcap[ipStart + 7]) & 8191) * 8;

                    // Slot 0 is empty: only a datagram whose payload passes IsFrameStart can open
                    // it, so fragments of a datagram never seen from its start are dropped.
                    if (lineID_1 == -1)
                    {
                        // Only the first fragment carries the 8-byte UDP header, so frame data
                        // begins after it.
                        if (fragmentOffset == 0)
                        {
                            payloadOffset += 8;
                        }
                        if (!IsFrameStart(payloadOffset))
                        {
                            continue;
                        }
                        // Assumes a 20-byte IP header and drops the UDP header: a total length of
                        // 1500 copies 1472 bytes.
                        copyLength = pcapTotalLength - 20 - 8;
                        if (!CanCopy(payloadOffset, usefullDataArrList[0], fragmentOffset, copyLength))
                        {
                            continue;
                        }
                        lineID_1 = lineID;
                        // The frame's own length field at bytes 10 to 13, read in host byte order,
                        // is what the assembled length is checked against when the frame is
                        // finished.
                        expectedLength = BitConverter.ToInt32(data_pcap, payloadOffset + 10);
                        Array.Clear(usefullDataArrList[0], 0, usefullDataArrList[0].Length);
                        Array.Copy(data_pcap, payloadOffset, usefullDataArrList[0], fragmentOffset, copyLength);
                        currentLength = copyLength;
                        continue;
                    }

                    if (lineID_1 == lineID)
                    {
                        // A second first fragment under the same identification shows a
                        // notification and stops playback, ending the sequence.
                        if (fragmentOffset == 0)
                        {
                            Global.Instance.Notifications("非法数据", "存在疑似未经许可的数据重组行为，请联系开发人员!", "Illegal data", "There is suspected unauthorized data reassembly. Please contact the developer!", "불법 데이터", "허가되지 않은 데이터 재구성 행동이 의심됩니다. 개발자에게 문의하세요!", "不正なデータ", "許可されていないデータ再構成の疑いがあります。開発者に連絡してください!", true);
                            Player_StopPlay();
                            yield break;
                        }
                        // Later fragments have no UDP header, so everything after the 20-byte IP
                        // header is copied to the fragment offset minus the 8 stripped bytes;
                        // offset 1480 lands at 1472, right after the first fragment's data.
                        copyLength = pcapTotalLength - 20;
                        if (!CanCopy(payloadOffset, usefullDataArrList[0], fragmentOffset - 8, copyLength))
                        {
                            continue;
                        }
                        Array.Copy(data_pcap, payloadOffset, usefullDataArrList[0], fragmentOffset - 8, copyLength);
                        // Here the length grows by the captured bytes past the IP header rather
                        // than by copyLength.
                        currentLength += caplen - payloadOffset;
                        continue;
                    }

                    // Slot 1 fills the same way while the oldest frame is still arriving, so
                    // fragments of two frames may interleave.
                    if (lineID_2 == -1)
                    {
                        if (fragmentOffset == 0)
                        {
                            payloadOffset += 8;
                        }
                        if (!IsFrameStart(payloadOffset))
                        {
                            continue;
                        }
                        copyLength = pcapTotalLength - 20 - 8;
                        if (!CanCopy(payloadOffset, usefullDataArrList[1], fragmentOffset, copyLength))
                        {
                            continue;
                        }
                        lineID_2 = lineID;
                        nextExpectedLength = BitConverter.ToInt32(data_pcap, payloadOffset + 10);
                        Array.Clear(usefullDataArrList[1], 0, usefullDataArrList[1].Length);
                        Array.Copy(data_pcap, payloadOffset, usefullDataArrList[1], fragmentOffset, copyLength);
                        nextLength = copyLength;
                        continue;
                    }

                    // A first fragment reaching this branch gives a destination of -8, so CanCopy
                    // drops it.
                    if (lineID_2 == lineID)
                    {
                        copyLength = pcapTotalLength - 20;
                        if (!CanCopy(payloadOffset, usefullDataArrList[1], fragmentOffset - 8, copyLength))
                        {
                            continue;
                        }
                        Array.Copy(data_pcap, payloadOffset, usefullDataArrList[1], fragmentOffset - 8, copyLength);
                        nextLength += copyLength;
                        continue;
                    }

                    // A third frame starts: the oldest one is complete.
                    if (fragmentOffset == 0)
                    {
                        payloadOffset += 8;
                    }
                    // A third identification that does not begin a frame is dropped and does not
                    // finish the oldest frame.
                    if (!IsFrameStart(payloadOffset))
                    {
                        continue;
                    }

                    // On a length mismatch the frame is cut to a whole number of points after its
                    // fixed header: 70 bytes for the listed stream types, 54 for type 1.
                    if (expectedLength != currentLength)
                    {
                        Debug.Log("第 " + line + " 行长度不对，理论长度为： " + expectedLength + " 实际长度为: " + currentLength);
                        ushort pointSize = (ushort)(usefullDataArrList[0][42] | usefullDataArrList[0][43] << 8);
                        pcapItemType = usefullDataArrList[0][38];
                        if (pointSize != 0 && (pcapItemType == 5 || pcapItemType == 7 || pcapItemType == 9 || pcapItemType == 11 || pcapItemType == 13 || pcapItemType == 14 || pcapItemType == 16))
                        {
                            // Example: currentLength 1000, pointSize 9 and a 70-byte header give
                            // pointCount 103 and fixedLength 997. With pointSize 0 or another
                            // type, both keep the values from the last correction, 0 before any.
                            pointCount = (currentLength - 70) / pointSize;
                            fixedLength = pointCount * pointSize + 70;
                        }
                        else if (pointSize != 0 && pcapItemType == 1)
                        {
                            pointCount = (currentLength - 54) / pointSize;
                            fixedLength = pointCount * pointSize + 54;
                        }
                        // The corrected length goes into bytes 10 to 13 in host byte order, and
                        // bytes 1 to 3 of ConvertHex for the count shifted left by 8 go into bytes
                        // 39 to 41, so the header matches the trimmed size.
                        byte[] lengthBytes = BitConverter.GetBytes(fixedLength);
                        usefullDataArrList[0][10] = lengthBytes[0];
                        usefullDataArrList[0][11] = lengthBytes[1];
                        usefullDataArrList[0][12] = lengthBytes[2];
                        usefullDataArrList[0][13] = lengthBytes[3];
                        byte[] countBytes = ConvertHex((uint)(pointCount << 8));
                        usefullDataArrList[0][39] = countBytes[1];
                        usefullDataArrList[0][40] = countBytes[2];
                        usefullDataArrList[0][41] = countBytes[3];
                        currentLength = fixedLength;
                    }

                    // The yielded array is a fresh copy because the slot buffer is cleared and
                    // reused for later frames.
                    if (currentLength >= 0 && currentLength <= usefullDataArrList[0].Length)
                    {
                        byte[] frame = new byte[currentLength];
                        Array.Copy(usefullDataArrList[0], 0, frame, 0, currentLength);
                        yield return frame;
                    }

                    // The finished buffer goes to the end of the list and the second frame's
                    // buffer moves to index 0, while its identification and lengths shift into the
                    // first-slot variables.
                    byte[] finished = usefullDataArrList[0];
                    usefullDataArrList.RemoveAt(0);
                    usefullDataArrList.Add(finished);
                    lineID_1 = lineID_2;
                    lineID_2 = lineID;
                    currentLength = nextLength;
                    expectedLength = nextExpectedLength;
                    nextLength = 0;
                    nextExpectedLength = 0;
                    // The datagram that finished the old frame becomes the new second frame,
                    // copied into index 1; if the copy check fails, lineID_2 still holds its
                    // identification with nextLength 0.
                    copyLength = pcapTotalLength - 20 - 8;
                    if (data_pcap[payloadOffset] == 106 && data_pcap[payloadOffset + 1] == 23
                        && CanCopy(payloadOffset, usefullDataArrList[1], fragmentOffset, copyLength))
                    {
                        nextExpectedLength = BitConverter.ToInt32(data_pcap, payloadOffset + 10);
                        Array.Clear(usefullDataArrList[1], 0, usefullDataArrList[1].Length);
                        Array.Copy(data_pcap, payloadOffset, usefullDataArrList[1], fragmentOffset, copyLength);
                        nextLength = copyLength;
                    }
                }
            }
        }
    }
}
