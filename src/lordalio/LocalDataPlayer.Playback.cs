/*
 * Plays recorded point-cloud frames from local files as Unity coroutines, either one file
 * (Readfiles) or a list of files in turn (Readfiles_MultiRecord). For each frame the reader
 * yields, the points are split into a regular set and, in ROI mode, an ROI set. Positions,
 * per-point ints, reflectance and attributes are packed into buffers, and each non-empty set goes
 * to PointCloud.Instance.LoadMeshFromWSWithTopic. Pacing comes from the gap between frame
 * timestamps minus the wall time since the last load, scaled or replaced according to
 * LocalDataController.Instance.PlaySpeed, and speeds between 1 and 2 drop frames through the
 * shared SkipFrameTimer. Both coroutines share playback state with the rest of the class
 * (realFrameid, the slider, the timestamp fields, IsDraging and StepByStepFrame) and end early
 * when a drag starts or after a single step.
 */
using Michsky.UI.Shift;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// Plays the frames of FilePath once through, pacing, loading and numbering each one. At
        /// the end of the file it either resets realFrameid to 1 and calls Player_Play (more than
        /// one frame), only resets realFrameid (one frame), or just stops.
        /// </summary>
        IEnumerator Readfiles() //单一文件多次读取循环播放
        {
            // continued is shared with the rest of the class; every path through the body leaves
            // the loop, so it runs at most once per call.
            while (continued)
            {
                // A missing file reads nothing and falls through to the clearing of continued
                // below.
                if (File.Exists(FilePath))
                {

                    beforeDT = System.DateTime.Now;



                    //init pointAttribute
                    Draverix.PointAttributes pointAttribute = new Draverix.PointAttributes(SysConfig.Instance.MAXPOINTS);
                    // The ROI attribute set exists only in ROI mode; elsewhere it stays null and
                    // is never reached, since ROI routing also requires falcon_roi_mode.
                    Draverix.PointAttributes pointAttribute1 = falcon_roi_mode ? new Draverix.PointAttributes(SysConfig.Instance.MAXPOINTS) : null;

                    // SwitchFrameType supplies the frames, and a null item ends the pass early.
                    // Because the coroutine yields inside this foreach, the enumerator stays
                    // suspended across waits, and a speed or flag change made meanwhile is seen at
                    // the next frame.
                    foreach (var obj in SwitchFrameType())
                    {
                        if (obj == null) { break; }

                        // Both counters grow for every frame read, including frames dropped at
                        // speeds between 1 and 2.
                        DataMonitor.Instance.Frequency_DynamicData += 1;
                        DataMonitor.Instance.Frequency_GeneralData += 1;

                        Draverix.beltarix_cframe_pcd frame = (Draverix.beltarix_cframe_pcd)(obj);
                        // pts holds exactly item_number points copied from pcd_cpoints, and
                        // new_frame carries that array, so the kept frame has no points past the
                        // count.
                        Draverix.beltarix_point_pcd[] pts = new Draverix.beltarix_point_pcd[frame.item_number];
                        Array.Copy(frame.pcd_cpoints, 0, pts, 0, frame.item_number);
                        Draverix.beltarix_cframe_pcd new_frame = frame; new_frame.pcd_cpoints = pts;



                        #region 倍速低于两倍>>跳帧加速<<
                        // Speeds strictly between 1 and 2 drop frames. SkipFrameTimer gains speed
                        // minus 1 for each played frame and loses 1 for each skipped one. At 1.5
                        // from 0: play (0.5), play (1.0), skip (0.0), so two of every three frames
                        // are shown. Speeds of exactly 1 or 2 take the else branch.
                        if (LocalDataController.Instance.PlaySpeed > 1f && LocalDataController.Instance.PlaySpeed < 2f)
                        {
                            // A frame is played while the timer is below 1; once the timer reaches
                            // 1, the frame is skipped. Frames read once realFrameid reaches
                            // MaxFrameCount - 1 are played regardless of the timer, which keeps
                            // growing then.
                            if (SkipFrameTimer < 1f || realFrameid >= MaxFrameCount - 1)
                            {
                                SkipFrameTimer += LocalDataController.Instance.PlaySpeed - 1f;  //1<Speed<2,这里+的值是0-1，只加一次，保留小于1的小数

                                // Dragging is checked before any wait or load, so a drag already
                                // in progress ends the coroutine without touching the slider.
                                if (IsDraging) { yield break; }

                                #region   计算目标点数，创建对应大小的字节数组
                                // target_idx_0 and target_idx_1 count the points routed to the
                                // regular and ROI sets; each is also the next free slot in its
                                // set's buffers.
                                int target_idx_0 = 0, target_idx_1 = 0;
                                int item_number = (int)frame.item_number;
                                // Each point takes four floats of four bytes, 16 bytes per point;
                                // 1000 points give 16000 bytes. The buffer is sized for the whole
                                // frame because every point may land in one set.
                                byte[] message0 = new byte[item_number * 4 * 4];
                                byte[] message1 = null;
                                // reflectance_POINTs is a class field replaced by a fresh array
                                // for each played frame, while its ROI counterpart is local.
                                reflectance_POINTs = new int[item_number];
                                int[] reflectance_POINTs1 = null;

                                // Four ints per point: channel, scan_id, scan_idx and roi, in that
                                // order.
                                int[] extra0 = new int[item_number * 4];
                                int[] extra1 = null;

                                // Outside ROI mode the second set's buffers stay null; the routing
                                // test below reaches them only when falcon_roi_mode is true.
                                if (falcon_roi_mode)
                                {
                                    message1 = new byte[item_number * 4 * 4];
                                    extra1 = new int[item_number * 4];
                                    reflectance_POINTs1 = new int[item_number];
                                }
                                ConverterByteFloat cbf0 = new ConverterByteFloat { mybytes = message0 };
                                ConverterByteFloat cbf1 = new ConverterByteFloat { mybytes = message1 };
                                #endregion


                                #region Wait Discrepancy of Beltarix_ts_Delta and Unity_ts_Delta(计算时间差，根据时间差减去计算时间消耗)
                                // A zero Beltarix_ts_Old means no reference timestamp yet, so this
                                // frame only becomes the reference and Beltarix_ts_Delta keeps its
                                // previous value.
                                if (Beltarix_ts_Old == 0)
                                {
                                    Beltarix_ts_Now = Beltarix_ts_Old = frame.ts_us_start;
                                }
                                else
                                {
                                    Beltarix_ts_Now = frame.ts_us_start; Beltarix_ts_Delta = Beltarix_ts_Now - Beltarix_ts_Old;
                                    // The reference moves to this frame in both branches, so the
                                    // delta is the gap to the last frame that set it, played or
                                    // skipped. A gap above 5 is replaced by 0.1, so a large jump
                                    // gives a wait of at most 0.1 instead of the full gap.
                                    if (Beltarix_ts_Delta > 5)
                                    {
                                        Beltarix_ts_Now = Beltarix_ts_Old = frame.ts_us_start;
                                        Beltarix_ts_Delta = 0.1;
                                    }
                                    else
                                    {
                                        Beltarix_ts_Now = Beltarix_ts_Old = frame.ts_us_start;
                                    }
                                }

                                // A zero delta, as on a first frame while Beltarix_ts_Delta is
                                // still zero, only restarts the wall-clock reference and skips the
                                // wait.
                                if (Beltarix_ts_Delta == 0)
                                {
                                    Unity_ts_Now = Unity_ts_Old = System.DateTime.Now.Ticks;
                                }
                                else
                                {
                                    // The wait is the timestamp delta minus the wall time since
                                    // Unity_ts_Old was last set, which happens after the previous
                                    // frame finished loading, in seconds (ticks are 100 ns). A
                                    // result of zero or less means processing already used up the
                                    // gap, so no wait happens.
                                    Unity_ts_Now = System.DateTime.Now.Ticks; Unity_ts_Delta = (Unity_ts_Now - Unity_ts_Old) / TimeSpan.TicksPerSecond;
                                    // Example: a gap of 0.1 with 0.03 s spent since Unity_ts_Old
                                    // gives a wait of 0.07 s, and 0.12 s spent gives -0.02 and no
                                    // wait. In this speed band the gap is not divided by
                                    // PlaySpeed; the speed-up comes only from skipped frames.
                                    Beltarix_Unity_Delta = Beltarix_ts_Delta - Unity_ts_Delta;
                                    if (Beltarix_Unity_Delta > 0)
                                    {
                                        // WFS is a field reused for each wait, and a new
                                        // WaitForSeconds is built every time because the duration
                                        // changes.
                                        WFS = new WaitForSeconds((float)Beltarix_Unity_Delta);
                                        yield return WFS;
                                    }
                                }

                                #endregion


                                #region 循环点数数列，对目标点云中的点赋值
                                // Points are routed to one of two sets and packed without gaps,
                                // keeping the frame's order within each set. Example in ROI mode
                                // with roi values 0, 2, 0, 0, 1: points 0, 2 and 3 fill regular
                                // slots 0 to 2, and points 1 and 4 fill ROI slots 0 and 1, leaving
                                // target_idx_0 = 3 and target_idx_1 = 2.
                                for (int i = 0; i < item_number; i++)
                                {
                                    int roi = frame.pcd_cpoints[i].roi;
                                    ConverterByteFloat currentbf; int currentIndex; int[] current_extra; int[] current_refl; Draverix.PointAttributes current_attr;

                                    // Any nonzero roi counts as ROI, and outside ROI mode every
                                    // point goes to the regular set whatever its roi. currentIndex
                                    // is the slot times 4, taken before the counter advances.
                                    if (falcon_roi_mode && roi!=0)
                                    {
                                        currentbf = cbf1; currentIndex = target_idx_1 * 4; target_idx_1++; current_extra = extra1; current_refl = reflectance_POINTs1; current_attr = pointAttribute1;
                                    }
                                    else
                                    {
                                        currentbf = cbf0; currentIndex = target_idx_0 * 4; target_idx_0++; current_extra = extra0; current_refl = reflectance_POINTs; current_attr = pointAttribute;
                                    }
                                    // currentIndex / 4 turns the offset back into the slot number,
                                    // which indexes the one-per-point arrays.
                                    current_refl[currentIndex / 4] = frame.pcd_cpoints[i].refl;
                                    currentbf.myfloats[currentIndex] = frame.pcd_cpoints[i].x;
                                    currentbf.myfloats[currentIndex + 1] = frame.pcd_cpoints[i].y;
                                    currentbf.myfloats[currentIndex + 2] = frame.pcd_cpoints[i].z;

                                    // Attributes and reflectance are indexed by the point's
                                    // position in its set, as its position is, and each set has
                                    // its own arrays. pointAttribute is sized once per pass by
                                    // MAXPOINTS, so item_number must not exceed it. Entries past
                                    // the current count keep values from earlier frames.
                                    current_attr.byteAttributeDic["facet"][currentIndex / 4] = frame.pcd_cpoints[i].facet;
                                    current_attr.intAttributeDic["intensity"][currentIndex / 4] = frame.pcd_cpoints[i].intensity;
                                    current_attr.intAttributeDic["is_2nd_return"][currentIndex / 4] = frame.pcd_cpoints[i].is_2nd_return;


                                    // The fourth float slot holds radius, so each point fills all
                                    // four float slots of its 16-byte share.
                                    currentbf.myfloats[currentIndex + 3] = frame.pcd_cpoints[i].radius;
                                    // roi is stored in the regular set as well, where outside ROI
                                    // mode it can be nonzero.
                                    current_extra[currentIndex] = frame.pcd_cpoints[i].channel;
                                    current_extra[currentIndex + 1] = frame.pcd_cpoints[i].scan_id;
                                    current_extra[currentIndex + 2] = frame.pcd_cpoints[i].scan_idx;
                                    current_extra[currentIndex + 3] = roi;
                                }
                                #endregion


                                #region 加载目标点云
                                // Kept for the single-frame export once it is the frame shown.
                                currentLocalFilesFrame = new_frame;
                                // Each set is loaded only if it got points, with topic argument 0
                                // for regular and 1 for ROI; a frame whose points are all ROI
                                // loads only the second. The frame timestamp is set on the
                                // attribute object just before it is passed.
                                if (target_idx_0 > 0)
                                {

                                    pointAttribute.timestamp = frame.ts_us_start;

                                    // Only the filled part is passed, target_idx_0 * 16 bytes and
                                    // target_idx_0 * 4 ints, even though the buffers are sized for
                                    // the whole frame.
                                    PointCloud.Instance.LoadMeshFromWSWithTopic(message0, target_idx_0 * 16, extra0, target_idx_0 * 4, 0, 0, (int)frame.frame_id, reflectance_POINTs, false, pointAttribute, 0);
                                }
                                if (target_idx_1 > 0)
                                {

                                    pointAttribute1.timestamp = frame.ts_us_start;

                                    PointCloud.Instance.LoadMeshFromWSWithTopic(message1, target_idx_1 * 16, extra1, target_idx_1 * 4, 0, 1, (int)frame.frame_id, reflectance_POINTs1, false, pointAttribute1, 0);
                                }
                                #endregion

                                // Here realFrameid advances before it is shown and is then clamped
                                // to 1..MaxFrameCount. Example with MaxFrameCount 100: 99 becomes
                                // 100 and is shown, and a further played frame stays at 100. The
                                // slider value and the progress label follow it.
                                if (!IsDraging) { realFrameid += 1; realFrameid = Mathf.Clamp(realFrameid, 1, MaxFrameCount); Debug.Log(realFrameid+":================================" + MaxFrameCount); FrameIndex_ForRecord = realFrameid; Slider_DataPlayer.mainSlider.value = FrameIndex_ForRecord; LocalDataController.Instance.Tip_PlayProgress.text = "[ " + FrameIndex_ForRecord + " / " + MaxFrameCount + " ]"; 
                                }
                                else
                                {
                                    // A drag that began during the wait ends the coroutine after
                                    // the frame was loaded but before Unity_ts_Old is refreshed.
                                    yield break;
                                }
                                // Setting Unity_ts_Old after the load means time spent from here
                                // on, such as reading the next frame, is taken out of the next
                                // wait.
                                Unity_ts_Old = System.DateTime.Now.Ticks;
                                // Single-step mode stops after one played frame (skipped frames
                                // don't count): the flag is cleared, Player_Pause is called and
                                // the coroutine ends.
                                if (StepByStepFrame)
                                {
                                    StepByStepFrame = false;
                                    Player_Pause();
                                    yield break;
                                }
                                message0 = null; message1 = null; extra0 = null; extra1 = null;
                            }
                            else
                            {

                                // A skipped frame loads nothing, but the slider, label and
                                // realFrameid still advance by one so progress tracks the file
                                // position. realFrameid is not clamped here. The reference
                                // timestamp moves to it, so its gap is not waited.
                                SkipFrameTimer += -1f;
                                Beltarix_ts_Old = frame.ts_us_start;
                                Slider_DataPlayer.mainSlider.value += 1;
                                FrameIndex_ForRecord = (int)(Slider_DataPlayer.mainSlider.value);
                                LocalDataController.Instance.Tip_PlayProgress.text = "[ " + FrameIndex_ForRecord + " / " + MaxFrameCount + " ]";
                                realFrameid += 1;
                            }
                        }
                        #endregion


                        #region 倍速大等于两倍>>跳帧取帧<<//1倍及以下正常读取
                        else
                        {

                            #region   计算目标点数，创建对应大小的字节数组
                            // Every other speed takes this branch. Below 1 the waits are stretched
                            // by the speed, 1 and above use a fixed short wait, and 2 and above
                            // take the frame number from frame_id.
                            int target_idx_0 = 0, item_number = 0, target_idx_1 = 0;
                            // As in the branch above, message0, extra0 and cbf0 hold regular
                            // points, counted by target_idx_0, and message1, extra1 and cbf1 hold
                            // ROI points, counted by target_idx_1.
                            item_number = (int)frame.item_number;
                            byte[] message0 = new byte[item_number * 4 * 4];
                            byte[] message1 = null;
                            reflectance_POINTs = new int[item_number];
                            int[] reflectance_POINTs1 = null;

                            int[] extra0 = new int[item_number * 4];
                            int[] extra1 = null;

                            if (falcon_roi_mode)
                            {
                                message1 = new byte[item_number * 4 * 4];
                                extra1 = new int[item_number * 4];
                                reflectance_POINTs1 = new int[item_number];
                            }
                            ConverterByteFloat cbf0 = new ConverterByteFloat { mybytes = message0 };
                            ConverterByteFloat cbf1 = new ConverterByteFloat { mybytes = message1 };

                            #endregion


                            #region Wait Discrepancy of Beltarix_ts_Delta and Unity_ts_Delta(计算时间差，根据时间差减去计算时间消耗)
                            if (Beltarix_ts_Old == 0)
                            {
                                Beltarix_ts_Now = Beltarix_ts_Old = frame.ts_us_start;
                            }
                            else
                            {
                                Beltarix_ts_Now = frame.ts_us_start; Beltarix_ts_Delta = Beltarix_ts_Now - Beltarix_ts_Old;
                                if (Beltarix_ts_Delta > 5)
                                {
                                    Beltarix_ts_Now = Beltarix_ts_Old = frame.ts_us_start;
                                    Beltarix_ts_Delta = 0.1;
                                }
                                else
                                {
                                    Beltarix_ts_Now = Beltarix_ts_Old = frame.ts_us_start;
                                }
                            }

                            if (Beltarix_ts_Delta == 0)
                            {
                                Unity_ts_Now = Unity_ts_Old = System.DateTime.Now.Ticks;
                            }
                            else
                            {
                                Unity_ts_Now = System.DateTime.Now.Ticks; Unity_ts_Delta = (Unity_ts_Now - Unity_ts_Old) / TimeSpan.TicksPerSecond;
                                // Below speed 1 the gap is stretched by dividing by PlaySpeed.
                                // Example: a gap of 0.1 at speed 0.5 becomes 0.2, and with 0.02 s
                                // already spent the wait is 0.18 s.
                                if (LocalDataController.Instance.PlaySpeed < 1)
                                {
                                    Beltarix_Unity_Delta = Beltarix_ts_Delta / LocalDataController.Instance.PlaySpeed - Unity_ts_Delta;
                                }
                                else
                                {
                                    // At speed 1 and at 2 or more the wait is a fixed 0.1 s
                                    // whatever the timestamps say, and elapsed processing time is
                                    // not subtracted.
                                    Beltarix_Unity_Delta = 0.1f;
                                }


                                if (Beltarix_Unity_Delta > 0)
                                {
                                    WFS = new WaitForSeconds((float)Beltarix_Unity_Delta);
                                    yield return WFS;
                                }
                            }

                            #endregion

                            #region 循环点数数列，对目标点云中的点赋值
                            // Routing and packing work as in the 1-to-2 branch, with channel, roi,
                            // scan_idx and scan_id read into locals first.
                            for (int i = 0; i < item_number; i++)
                            {
                                ConverterByteFloat currentbf; int currentIndex; int[] current_extra; int[] current_refl; Draverix.PointAttributes current_attr;
                                int channel = frame.pcd_cpoints[i].channel;
                                int roi = frame.pcd_cpoints[i].roi;
                                int scan_idx = frame.pcd_cpoints[i].scan_idx;
                                int scan_id = frame.pcd_cpoints[i].scan_id;

                                if (falcon_roi_mode && roi!=0)
                                {
                                    currentbf = cbf1; currentIndex = target_idx_1 * 4; target_idx_1++; current_extra = extra1; current_refl = reflectance_POINTs1; current_attr = pointAttribute1;
                                }
                                else
                                {
                                    currentbf = cbf0; currentIndex = target_idx_0 * 4; target_idx_0++; current_extra = extra0; current_refl = reflectance_POINTs; current_attr = pointAttribute;
                                }
                                float x = frame.pcd_cpoints[i].x;
                                float y = frame.pcd_cpoints[i].y;
                                float z = frame.pcd_cpoints[i].z;

                                current_attr.byteAttributeDic["facet"][currentIndex / 4] = frame.pcd_cpoints[i].facet;
                                current_attr.intAttributeDic["intensity"][currentIndex / 4] = frame.pcd_cpoints[i].intensity;
                                current_attr.intAttributeDic["is_2nd_return"][currentIndex / 4] = frame.pcd_cpoints[i].is_2nd_return;


                                current_refl[currentIndex / 4] = frame.pcd_cpoints[i].refl;
                                currentbf.myfloats[currentIndex] = x;
                                currentbf.myfloats[currentIndex + 1] = y;
                                currentbf.myfloats[currentIndex + 2] = z;

                                current_extra[currentIndex] = channel;
                                current_extra[currentIndex + 1] = scan_id;
                                current_extra[currentIndex + 2] = scan_idx;
                                current_extra[currentIndex + 3] = roi;
                            }
                            #endregion


                            #region 加载目标点云
                            // Kept for the single-frame export once it is the frame shown.
                            currentLocalFilesFrame = new_frame;
                            if (target_idx_0 > 0)
                            {
                                pointAttribute.timestamp = frame.ts_us_start;

                                PointCloud.Instance.LoadMeshFromWSWithTopic(message0, target_idx_0 * 16, extra0, target_idx_0 * 4, 0, 0, (int)frame.frame_id, reflectance_POINTs, false, pointAttribute, 0);
                            }
                            if (target_idx_1 > 0)
                            {

                                pointAttribute1.timestamp = frame.ts_us_start;

                                PointCloud.Instance.LoadMeshFromWSWithTopic(message1, target_idx_1 * 16, extra1, target_idx_1 * 4, 0, 1, (int)frame.frame_id, reflectance_POINTs1, false, pointAttribute1, 0);
                            }
                            #endregion
                            // Outside step mode realFrameid becomes the frame shown. In step mode
                            // the current realFrameid is shown unchanged and not advanced.
                            if (!StepByStepFrame)
                            {
                                if (!IsDraging)
                                {
                                    // At 2x and above the shown number comes from the frame_id
                                    // field rather than from counting. Example: MaxFrameCount 100,
                                    // speed 4, frame_id 97: 97 + 4 >= 100, so 100 is shown.
                                    if (LocalDataController.Instance.PlaySpeed >= 2)
                                    {
                                        realFrameid = (int)frame_id;
                                        if (realFrameid + LocalDataController.Instance.PlaySpeed >= MaxFrameCount)
                                        {
                                            realFrameid = MaxFrameCount;
                                        }
                                    }
                                    // Unlike the 1-to-2 branch, realFrameid is shown first and
                                    // advanced afterwards, so it then holds the next frame's
                                    // number. A realFrameid of 0 is shown as 1.
                                    realFrameid = Mathf.Clamp(realFrameid, 1, MaxFrameCount);
                                    Slider_DataPlayer.mainSlider.value = FrameIndex_ForRecord = realFrameid;
                                    realFrameid++;
                                }
                                else
                                {
                                    // A drag that began during the wait makes the slider position
                                    // the current frame and ends the coroutine without refreshing
                                    // Unity_ts_Old.
                                    realFrameid = FrameIndex_ForRecord = (int)Slider_DataPlayer.mainSlider.value;
                                    yield break;
                                }
                            }
                            else
                            {
                                Slider_DataPlayer.mainSlider.value = FrameIndex_ForRecord = realFrameid;
                            }
                            // The label reads the slider, so it shows the frame just loaded rather
                            // than the already advanced realFrameid.
                            LocalDataController.Instance.Tip_PlayProgress.text = "[ " + Slider_DataPlayer.mainSlider.value + " / " + MaxFrameCount + " ]";

                            Unity_ts_Old = System.DateTime.Now.Ticks;

                            // Step mode ends after this one frame, as in the other branch.
                            if (StepByStepFrame)
                            {
                                StepByStepFrame = false;
                                Player_Pause();
                                yield break;
                            }
                            message0 = null; message1 = null; extra0 = null; extra1 = null;
                        }
                        #endregion
                    }

                    // The 0.1 s pause after the last frame is left out in step mode.
                    if (!StepByStepFrame) { yield return new WaitForSeconds(.1f); }
                    // With more than one frame, playback starts over: realFrameid returns to 1,
                    // Player_Play is called and continued is cleared. With exactly one frame only
                    // realFrameid is reset, and with none the loop just ends.
                    if (MaxFrameCount > 1)
                    {
                        // A step still pending at the end of the file stops here instead of
                        // starting over.
                        if (StepByStepFrame) { break; }
                        realFrameid = 1; Player_Play();
                        continued = false;
                    }
                    else if (MaxFrameCount == 1)
                    {

                        realFrameid =
                           1;
                        break;
                    }
                    else
                    {
                        break;
                    }
                }
                // Reached when the file is missing or after a restart was asked for; the other
                // paths break out directly.
                continued = false;
                break;
            }


        }

        /// <summary>
        /// Plays the files in mutipleFiles one after another, starting at currentApolloFileIndex,
        /// reading frames with OpenApolloFileAndRead and pacing and loading them as Readfiles does.
        /// When the for loop completes it resets currentApolloFileIndex and realFrameid and calls
        /// Player_Play. A drag, a single step or a missing file ends the coroutine early without
        /// that reset, with currentApolloFileIndex still on the current file.
        /// </summary>
        IEnumerator Readfiles_MultiRecord() //多文件循环播放
        {
            LocalDataController.Instance.ApolloButton.SetActive(true);
            // currentApolloFileIndex is written back on each pass, so a coroutine that ends early
            // can be started again on the same file.
            for (int fileIndex = currentApolloFileIndex; fileIndex < mutipleFiles.Length - 1; fileIndex++)
            {
                #region 处理路径相关
                currentApolloFileIndex = fileIndex;
                FilePath = mutipleFiles[currentApolloFileIndex];
                // Per-file position state is reset only when the path differs from the last one
                // played; starting again on the same path leaves frame_id, ReadFileOffset and
                // realFrameid as they were.
                if (preFilePath != FilePath)
                {
                    apolloIsFirstTimePlay = true;
                    preFilePath = FilePath;
                    frame_id = 0;
                    ReadFileOffset = 0;
                    realFrameid = 1;
                    LocalDataController.Instance.Apollo_InitializeUI(null, null);
                }
                #endregion



                // continued gates the while below and is cleared after one pass, so each file is
                // read once per pass of the for loop.
                continued = true;



                // The frame count from GetFileMsg_Apollo sets MaxFrameCount and the slider range
                // before any frame is read, so clamping and the progress label use this file's
                // count.
                Draverix.LocalFileMsg lfm = GetFileMsg_Apollo(FilePath);
                MaxFrameCount = lfm.frames;
                Slider_DataPlayer.mainSlider.maxValue = MaxFrameCount;
                LocalDataController.Instance.Tip_FileName_Player.text = Path.GetFileName(FilePath);

                Debug.Log(FilePath + "======");

                while (continued)
                {

                    if (File.Exists(FilePath))
                    {
                        #region  Start
                        beforeDT = System.DateTime.Now;
                        #endregion


                        //init pointAttribute
                        Draverix.PointAttributes pointAttribute = new Draverix.PointAttributes(SysConfig.Instance.MAXPOINTS);
                        // The attribute objects are created once per file and reused for all of
                        // its frames.
                        Draverix.PointAttributes pointAttribute1 = falcon_roi_mode ? new Draverix.PointAttributes(SysConfig.Instance.MAXPOINTS) : null;



                        // OpenApolloFileAndRead supplies this file's frames, and a null item ends
                        // the file early.
                        foreach (var obj in OpenApolloFileAndRead())
                        {
                            if (obj == null) { break; }

                            DataMonitor.Instance.Frequency_DynamicData += 1;
                            DataMonitor.Instance.Frequency_GeneralData += 1;

                            Draverix.beltarix_cframe_pcd frame = (Draverix.beltarix_cframe_pcd)(obj);
                            Draverix.beltarix_point_pcd[] pts = new Draverix.beltarix_point_pcd[frame.item_number];
                            Array.Copy(frame.pcd_cpoints, 0, pts, 0, frame.item_number);
                            Draverix.beltarix_cframe_pcd new_frame = frame; new_frame.pcd_cpoints = pts;

                            // Unlike Readfiles, the kept frame is set before the speed check, so
                            // frames skipped in the 1-to-2 band also replace it.
                            currentLocalFilesFrame = new_frame;


                            #region 倍速低于两倍>>跳帧加速<<
                            // The skip scheme is the same as in Readfiles. SkipFrameTimer is a
                            // field, so its remainder carries over from one file to the next.
                            if (LocalDataController.Instance.PlaySpeed > 1f && LocalDataController.Instance.PlaySpeed < 2f)
                            {
                                if (SkipFrameTimer < 1f || realFrameid >= MaxFrameCount - 1)
                                {
                                    SkipFrameTimer += LocalDataController.Instance.PlaySpeed - 1f;  //1<Speed<2,这里+的值是0-1，只加一次，保留小于1的小数


                                    // As in Readfiles, a drag already in progress ends the
                                    // coroutine before any wait or load.
                                    if (IsDraging) { yield break; }


                                    #region 
                                    int target_idx_0 = 0, target_idx_1 = 0;
                                    int item_number = (int)frame.item_number;
                                    // Buffers are laid out as in Readfiles: 16 bytes and four ints
                                    // per point, split into regular and ROI sets, each sized for
                                    // the whole frame.
                                    byte[] message0 = new byte[item_number * 4 * 4];
                                    byte[] message1 = null;
                                    reflectance_POINTs = new int[item_number];
                                    int[] reflectance_POINTs1 = null;

                                    int[] extra0 = new int[item_number * 4];
                                    int[] extra1 = null;

                                    if (falcon_roi_mode)
                                    {
                                        message1 = new byte[item_number * 4 * 4];
                                        extra1 = new int[item_number * 4];
                                        reflectance_POINTs1 = new int[item_number];
                                    }
                                    ConverterByteFloat cbf0 = new ConverterByteFloat { mybytes = message0 };
                                    ConverterByteFloat cbf1 = new ConverterByteFloat { mybytes = message1 };
                                    #endregion

                                    #region 
                                    // Beltarix_ts_Old is not reset between files, so the first
                                    // frame of a new file is measured against the last frame of
                                    // the previous one, and a gap above 5 becomes 0.1.
                                    if (Beltarix_ts_Old == 0)
                                    {
                                        Beltarix_ts_Now = Beltarix_ts_Old = frame.ts_us_start;
                                    }
                                    else
                                    {
                                        Beltarix_ts_Now = frame.ts_us_start; Beltarix_ts_Delta = Beltarix_ts_Now - Beltarix_ts_Old;
                                        if (Beltarix_ts_Delta > 5)
                                        {
                                            Beltarix_ts_Now = Beltarix_ts_Old = frame.ts_us_start;
                                            Beltarix_ts_Delta = 0.1;
                                        }
                                        else
                                        {
                                            Beltarix_ts_Now = Beltarix_ts_Old = frame.ts_us_start;
                                        }
                                    }

                                    if (Beltarix_ts_Delta == 0)
                                    {
                                        Unity_ts_Now = Unity_ts_Old = System.DateTime.Now.Ticks;
                                    }
                                    else
                                    {
                                        Unity_ts_Now = System.DateTime.Now.Ticks; Unity_ts_Delta = (Unity_ts_Now - Unity_ts_Old) / TimeSpan.TicksPerSecond;
                                        // The wait is the timestamp gap minus the wall time since
                                        // Unity_ts_Old, not scaled by PlaySpeed.
                                        Beltarix_Unity_Delta = Beltarix_ts_Delta - Unity_ts_Delta;
                                        if (Beltarix_Unity_Delta > 0)
                                        {
                                            WFS = new WaitForSeconds((float)Beltarix_Unity_Delta);
                                            yield return WFS;
                                        }
                                    }

                                    #endregion

                                    for (int i = 0; i < item_number; i++)
                                    {
                                        int roi = frame.pcd_cpoints[i].roi;
                                        ConverterByteFloat currentbf; int currentIndex; int[] current_extra; int[] current_refl; Draverix.PointAttributes current_attr;

                                        if (falcon_roi_mode && roi!=0)
                                        {
                                            currentbf = cbf1; currentIndex = target_idx_1 * 4; target_idx_1++; current_extra = extra1; current_refl = reflectance_POINTs1; current_attr = pointAttribute1;
                                        }
                                        else
                                        {
                                            currentbf = cbf0; currentIndex = target_idx_0 * 4; target_idx_0++; current_extra = extra0; current_refl = reflectance_POINTs; current_attr = pointAttribute;
                                        }
                                        current_refl[currentIndex / 4] = frame.pcd_cpoints[i].refl;
                                        currentbf.myfloats[currentIndex] = frame.pcd_cpoints[i].x;
                                        currentbf.myfloats[currentIndex + 1] = frame.pcd_cpoints[i].y;
                                        currentbf.myfloats[currentIndex + 2] = frame.pcd_cpoints[i].z;

                                        current_attr.byteAttributeDic["facet"][currentIndex / 4] = frame.pcd_cpoints[i].facet;
                                        current_attr.intAttributeDic["intensity"][currentIndex / 4] = frame.pcd_cpoints[i].intensity;
                                        current_attr.intAttributeDic["is_2nd_return"][currentIndex / 4] = frame.pcd_cpoints[i].is_2nd_return;


                                        currentbf.myfloats[currentIndex + 3] = frame.pcd_cpoints[i].radius;
                                        current_extra[currentIndex] = frame.pcd_cpoints[i].channel;
                                        current_extra[currentIndex + 1] = frame.pcd_cpoints[i].scan_id;
                                        current_extra[currentIndex + 2] = frame.pcd_cpoints[i].scan_idx;
                                        current_extra[currentIndex + 3] = roi;
                                    }
                                    // Regular points load with topic 0 and ROI points with topic
                                    // 1, each only when its set is non-empty.
                                    if (target_idx_0 > 0)
                                    {

                                        pointAttribute.timestamp = frame.ts_us_start;
                                        PointCloud.Instance.LoadMeshFromWSWithTopic(message0, target_idx_0 * 16, extra0, target_idx_0 * 4, 0, 0, (int)frame.frame_id, reflectance_POINTs, false, pointAttribute, 0);
                                    }
                                    if (target_idx_1 > 0)
                                    {
                                        pointAttribute1.timestamp = frame.ts_us_start;
                                        PointCloud.Instance.LoadMeshFromWSWithTopic(message1, target_idx_1 * 16, extra1, target_idx_1 * 4, 0, 1, (int)frame.frame_id, reflectance_POINTs1, false, pointAttribute1, 0);
                                    }

                                    // realFrameid grows by one, is clamped to this file's
                                    // MaxFrameCount and drives the slider and label, as in
                                    // Readfiles.
                                    if (!IsDraging) { realFrameid += 1; realFrameid = Mathf.Clamp(realFrameid, 1, MaxFrameCount); Debug.Log(realFrameid + ":================================" + MaxFrameCount); Slider_DataPlayer.mainSlider.value = FrameIndex_ForRecord = realFrameid; LocalDataController.Instance.Tip_PlayProgress.text = "[ " + FrameIndex_ForRecord + " / " + MaxFrameCount + " ]"; }
                                    else
                                    {
                                        // Leaving here keeps currentApolloFileIndex on this file,
                                        // and because the path still matches preFilePath, a
                                        // restart does not reset its position state.
                                        yield break;
                                    }
                                    Unity_ts_Old = System.DateTime.Now.Ticks;
                                    // Single-step mode ends the coroutine after one played frame,
                                    // leaving the file index where it is.
                                    if (StepByStepFrame)
                                    {
                                        StepByStepFrame = false;
                                        Player_Pause();
                                        yield break;
                                    }
                                    message0 = null; message1 = null; extra0 = null; extra1 = null;
                                }
                                else
                                {

                                    // A skipped frame still advances the slider, label and
                                    // realFrameid by one, and its gap is not waited.
                                    SkipFrameTimer += -1f;
                                    // A skipped frame moves the timestamp reference like a played
                                    // one, so the next played frame waits only for its own gap.
                                    Beltarix_ts_Old = frame.ts_us_start;
                                    Slider_DataPlayer.mainSlider.value += 1;
                                    FrameIndex_ForRecord = (int)(Slider_DataPlayer.mainSlider.value);
                                    LocalDataController.Instance.Tip_PlayProgress.text = "[ " + FrameIndex_ForRecord + " / " + MaxFrameCount + " ]";
                                    realFrameid += 1;
                                }
                            }
                            #endregion


                            #region 倍速大等于两倍>>跳帧取帧<<//1倍及以下正常读取
                            else
                            {
                                // As in Readfiles, message0 and extra0 hold regular points, message1
                                // and extra1 hold ROI points.
                                int target_idx_0 = 0, item_number = 0, target_idx_1 = 0;
                                item_number = (int)frame.item_number;
                                byte[] message0 = new byte[item_number * 4 * 4];
                                byte[] message1 = null;

                                reflectance_POINTs = new int[item_number];
                                int[] reflectance_POINTs1 = null;
                                int[] extra0 = new int[item_number * 4];
                                int[] extra1 = null;

                                if (falcon_roi_mode)
                                {
                                    message1 = new byte[item_number * 4 * 4];
                                    extra1 = new int[item_number * 4];
                                    reflectance_POINTs1 = new int[item_number];
                                }
                                ConverterByteFloat cbf0 = new ConverterByteFloat { mybytes = message0 };
                                ConverterByteFloat cbf1 = new ConverterByteFloat { mybytes = message1 };

                                #region 
                                if (Beltarix_ts_Old == 0)
                                {
                                    Beltarix_ts_Now = Beltarix_ts_Old = frame.ts_us_start;
                                }
                                else
                                {
                                    Beltarix_ts_Now = frame.ts_us_start; Beltarix_ts_Delta = Beltarix_ts_Now - Beltarix_ts_Old;
                                    if (Beltarix_ts_Delta > 5)
                                    {
                                        Beltarix_ts_Now = Beltarix_ts_Old = frame.ts_us_start;
                                        Beltarix_ts_Delta = 0.1;
                                    }
                                    else
                                    {
                                        Beltarix_ts_Now = Beltarix_ts_Old = frame.ts_us_start;
                                    }
                                }

                                if (Beltarix_ts_Delta == 0)
                                {
                                    Unity_ts_Now = Unity_ts_Old = System.DateTime.Now.Ticks;
                                }
                                else
                                {
                                    Unity_ts_Now = System.DateTime.Now.Ticks; Unity_ts_Delta = (Unity_ts_Now - Unity_ts_Old) / TimeSpan.TicksPerSecond;
                                    // Below speed 1 the gap is divided by PlaySpeed; otherwise the
                                    // wait is a fixed 0.1 s, as in Readfiles.
                                    if (LocalDataController.Instance.PlaySpeed < 1)
                                    {
                                        Beltarix_Unity_Delta = Beltarix_ts_Delta / LocalDataController.Instance.PlaySpeed - Unity_ts_Delta;
                                    }
                                    else
                                    {
                                        Beltarix_Unity_Delta = 0.1f;
                                    }


                                    if (Beltarix_Unity_Delta > 0)
                                    {
                                        WFS = new WaitForSeconds((float)Beltarix_Unity_Delta);
                                        yield return WFS;
                                    }
                                }

                                #endregion


                                for (int i = 0; i < item_number; i++)
                                {
                                    ConverterByteFloat currentbf; int currentIndex; int[] current_extra; int[] current_refl; Draverix.PointAttributes current_attr;
                                    int channel = frame.pcd_cpoints[i].channel;

                                    int roi = frame.pcd_cpoints[i].roi;
                                    int scan_idx = frame.pcd_cpoints[i].scan_idx;
                                    int scan_id = frame.pcd_cpoints[i].scan_id;


                                    if (falcon_roi_mode && roi!=0)
                                    {
                                        currentbf = cbf1; currentIndex = target_idx_1 * 4; target_idx_1++; current_extra = extra1; current_refl = reflectance_POINTs1; current_attr = pointAttribute1;
                                    }
                                    else
                                    {
                                        currentbf = cbf0; currentIndex = target_idx_0 * 4; target_idx_0++; current_extra = extra0; current_refl = reflectance_POINTs; current_attr = pointAttribute;
                                    }
                                    float x = frame.pcd_cpoints[i].x;
                                    float y = frame.pcd_cpoints[i].y;
                                    float z = frame.pcd_cpoints[i].z;

                                    current_attr.byteAttributeDic["facet"][currentIndex / 4] = frame.pcd_cpoints[i].facet;
                                    current_attr.intAttributeDic["intensity"][currentIndex / 4] = frame.pcd_cpoints[i].intensity;
                                    current_attr.intAttributeDic["is_2nd_return"][currentIndex / 4] = frame.pcd_cpoints[i].is_2nd_return;


                                    current_refl[currentIndex / 4] = frame.pcd_cpoints[i].refl;
                                    currentbf.myfloats[currentIndex] = x;
                                    currentbf.myfloats[currentIndex + 1] = y;
                                    currentbf.myfloats[currentIndex + 2] = z;

                                    current_extra[currentIndex] = channel;
                                    current_extra[currentIndex + 1] = scan_id;
                                    current_extra[currentIndex + 2] = scan_idx;
                                    current_extra[currentIndex + 3] = roi;
                                }
                                if (target_idx_0 > 0)
                                {
                                    pointAttribute.timestamp = frame.ts_us_start;

                                    PointCloud.Instance.LoadMeshFromWSWithTopic(message0, target_idx_0 * 16, extra0, target_idx_0 * 4, 0, 0, (int)frame.frame_id, reflectance_POINTs, false, pointAttribute, 0);
                                }
                                if (target_idx_1 > 0)
                                {
                                    pointAttribute1.timestamp = frame.ts_us_start;

                                    PointCloud.Instance.LoadMeshFromWSWithTopic(message1, target_idx_1 * 16, extra1, target_idx_1 * 4, 0, 1, (int)frame.frame_id, reflectance_POINTs1, false, pointAttribute1, 0);
                                }
                                // Numbering follows the matching branch of Readfiles: shown first,
                                // then advanced, with step mode showing realFrameid unchanged.
                                if (!StepByStepFrame)
                                {
                                    if (!IsDraging)
                                    {
                                        if (LocalDataController.Instance.PlaySpeed >= 2)
                                        {
                                            // At 2x and above the number comes from frame_id,
                                            // which is reset to 0 on a path change; a value within
                                            // PlaySpeed of the end is raised to MaxFrameCount.
                                            realFrameid = (int)frame_id;
                                            if (realFrameid + LocalDataController.Instance.PlaySpeed >= MaxFrameCount)
                                            {
                                                realFrameid = MaxFrameCount;
                                            }
                                        }
                                        realFrameid = Mathf.Clamp(realFrameid, 1, MaxFrameCount);
                                        Slider_DataPlayer.mainSlider.value = FrameIndex_ForRecord = realFrameid;
                                        realFrameid++;
                                    }
                                    else
                                    {
                                        // A drag makes the slider position the current frame and
                                        // ends the coroutine, keeping the file index for a later
                                        // restart.
                                        realFrameid = FrameIndex_ForRecord = (int)Slider_DataPlayer.mainSlider.value;
                                        yield break;
                                    }
                                }
                                else
                                {
                                    Slider_DataPlayer.mainSlider.value = FrameIndex_ForRecord = realFrameid;
                                }
                                LocalDataController.Instance.Tip_PlayProgress.text = "[ " + Slider_DataPlayer.mainSlider.value + " / " + MaxFrameCount + " ]";

                                Unity_ts_Old = System.DateTime.Now.Ticks;

                                // Step mode ends here after this one frame.
                                if (StepByStepFrame)
                                {
                                    StepByStepFrame = false;
                                    Player_Pause();
                                    yield break;
                                }
                                message0 = null; message1 = null; extra0 = null; extra1 = null;
                            }
                            #endregion
                        }

                        // After a file's last frame there is a 0.1 s pause unless stepping.
                        if (!StepByStepFrame) { yield return new WaitForSeconds(.1f); }
                        // The while runs once per file; clearing continued and breaking moves the
                        // for loop on to the next file.
                        continued = false;
                        break;
                    }
                    else
                    {
                        // A missing file ends the coroutine at once, so the remaining files are
                        // not played and the reset and Player_Play below are not reached.
                        continued = false; yield break;
                    }
                }


            }
            // Reached only when the for loop completes: the file index and frame number return to
            // their starting values before Player_Play is called.
            currentApolloFileIndex = 0; realFrameid = 1;
            Player_Play();
        }
    }
}
