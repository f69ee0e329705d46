/*
 * Reads a captured fingerprint from the device in four 128-byte chunks and, for a combo-privilege
 * employee, stores the 512-byte template in that employee's cacheFingerData, keyed by finger
 * assignment, instead of writing it to the device. Deleting a finger removes a cached template
 * locally when one exists. Otherwise it asks the device to delete that finger for the person's id.
 */
using ZalteTia.DataInfo;
using ZalteTia.DataInfo.Package.OuputPackage;
using ZalteTia.Module.Message;
using System;


namespace ZalteTia.ViewModel
{
    public class ComboRecordFingerViewModel : RecordFingerViewModel
    {
        public ComboRecordFingerViewModel(ComboPrivilegeInfo info)
            : base(info)
        {
        }
        /// <summary>
        /// Casts CurrentEmployee with "as", so this yields null when the current employee is not a
        /// ComboPrivilegeInfo.
        /// </summary>
        ComboPrivilegeInfo comboInfo
        {
            get
            {
                return CurrentEmployee as ComboPrivilegeInfo;
            }
        }

        protected override void handleResult()
        {
            // Four chunks of 128 bytes fill exactly 512 bytes.
            byte[] fingerByte = new byte[512];
            //读取返回的指纹信息时需要分片读取，每次读取128字节指纹数据
            bool bfail = false;
            // Chunk i is copied to offset i * 128; for example, chunk 2 fills bytes 256 to 383. A
            // failed chunk does not stop the loop, so all four requests are still sent.
            for (byte i = 0; i < 4; i++)
            {
                byte[] result = ComManagement.Instance.SendRequest<byte[]>(new ReadFingerData(i));
                // 128 bytes is the size of one chunk. A chunk that is null or a different length
                // marks the whole read as failed.
                if (result != null && result.Length == 128)
                {
                    Array.Copy(result, 0, fingerByte, i * 128, 128);
                }
                else
                {
                    bfail = true;
                }
            }
            if (bfail)
            {
                // If any chunk failed, fingerId is reset to 0 and nothing is cached.
                fingerId = 0;
                return;
            }

            

            CurrentFinger.fingerId = CurrentFinger.FingerAssignInt;

            //组合权限不发送下载指纹给门禁，而是缓存所有的指纹数据。
            //只有点下载的时候，才会将对应的指纹分配信息发送
            if (comboInfo.cacheFingerData.ContainsKey(CurrentFinger.FingerAssignInt))
            {
                // Recording the same finger again overwrites its cached template.
                comboInfo.cacheFingerData[CurrentFinger.FingerAssignInt] = fingerByte;
            }
            else
            {
                comboInfo.cacheFingerData.Add(CurrentFinger.FingerAssignInt, fingerByte);
            }
           

        }

        protected override void doDelete()
        {
            // Deletion proceeds only when a finger is selected, the finger is assigned and the
            // user confirms.
            if(CurrentFinger != null && CurrentFinger.bAssign &&
                UserMessageBox.Confirm(string.Format("确认要删除{0}的指纹吗？", SysaniaCommon.EnumToString.GetName(CurrentFinger.fingerAssign)), "系统信息"))
            {

                // A template that exists only in the cache is removed locally, and no device
                // command is sent.
                if (comboInfo.cacheFingerData.ContainsKey(CurrentFinger.FingerAssignInt))
                {
                    comboInfo.cacheFingerData.Remove(CurrentFinger.FingerAssignInt);
                    CurrentFinger.fingerId = 0;
                    setCurrentFinger();
                }
                else if (ComManagement.Instance.SendRequest<CmdAck>(new DeleteComboFingerID(CurrentFinger.FingerAssignInt,comboInfo.personId)) == CmdAck.Success)
                {
                    //接收成功
                    CurrentFinger.fingerId = 0;
                    setCurrentFinger();
                }
                else
                {
                    // On any acknowledgement other than Success, fingerId keeps its current value.
                    UserMessageBox.Error("删除失败","错误");
                }
            }
        }

    }
}
