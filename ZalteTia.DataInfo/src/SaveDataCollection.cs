/*
 * Holds the employees, time groups, privilege groups and public password to be written to the
 * device. downloadData replaces the device contents: it empties the matching CacheManagement
 * collections, sends the three delete-all commands and the password, then adds each item. It stops
 * with false at the first failed reply. ComboSaveDataCollection extends both downloadData and
 * Count, calling the base versions first.
 */
using System;
using System.Collections.Generic;
using ZalteTia.DataInfo.Package.OuputPackage;

namespace ZalteTia.DataInfo
{
    /// <summary>
    /// 保存数据时，将需要保存的数据集合放到这个对象里，并且序列化，到文件中。
    /// </summary>
    [Serializable]
    public class SaveDataCollection
    {
        public void readPublicPassword()
        {
            // Replaces publicPassword with the device's reply, which downloadData later writes
            // back with WritePublicPassword.
            this.publicPassword = ComManagement.Instance.SendRequest<String>(new ReadPublicPassword());
        }

        public Dictionary<uint, PrivilegeInfo> Employees { get; set; }

        public Dictionary<int, TimeGroup> TimeGroupList { get; set; }

        public List<PrivilegeGroup> PriGroupList { get; set; }

        public string publicPassword { get; set; }
       

        public virtual int Count
        {
            get
            {
                // Four for the fixed requests in downloadData (three delete-all commands and the
                // password), plus one add per item. Null collections add nothing, so two employees
                // alone give 6.
                int c = 4;
                if (this.Employees != null)
                    c += this.Employees.Count;
                if (this.TimeGroupList != null)
                    c += this.TimeGroupList.Count;
                if (this.PriGroupList != null)
                    c += this.PriGroupList.Count;
                return c;
            }
        }

        /// <summary>
        /// 下载前台数据到后台
        /// </summary>
        /// <returns></returns>
        public virtual bool downloadData()
        {
            // The cache is emptied before any device request, so it stays empty even when a later
            // request fails.
            CacheManagement.Instance.Employees.Clear();
            CacheManagement.Instance.PriGroupList.Clear();
            CacheManagement.Instance.TimeGroupList.Clear();
            if (ComManagement.Instance.SendRequest<CmdAck>(new DeleteAllPrivilege()) != CmdAck.Success)
                return false;
            if (ComManagement.Instance.SendRequest<CmdAck>(new DeleteAllTimeGroup()) != CmdAck.Success)
                return false;
            if (ComManagement.Instance.SendRequest<CmdAck>(new DeleteAllPrivilegeGroup()) != CmdAck.Success)
                return false;
            if (ComManagement.Instance.SendRequest<CmdAck>(new WritePublicPassword(this.publicPassword)) != CmdAck.Success)
                return false;

            // Null collections are skipped. Items already added when a failure occurs stay on the
            // device.
            if (Employees != null)
                foreach (PrivilegeInfo pi in this.Employees.Values)
                {
                    if (!pi.Add())
                        return false;
                }
            if (TimeGroupList != null)
                foreach (TimeGroup tg in this.TimeGroupList.Values)
                {
                    if (!tg.Add())
                        return false;
                }

            if (PriGroupList != null)
                foreach (PrivilegeGroup pg in this.PriGroupList)
                {
                    if (!pg.Add())
                        return false;
                }
            return true;
        }
    }
}
