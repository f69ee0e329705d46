/*
 * Builds the 33-byte frame for writing a combo privilege group: Sid, the marker 0xa6, the employee
 * count and the time group at bytes 0 to 3. The first five employees' person IDs follow as 4-byte
 * big-endian values at offsets 5, 10, 15, 20 and 25, and empty slots are filled with 0xff bytes.
 * byte 32 holds getCheckSum(1).
 */
using System;

namespace ZalteTia.DataInfo
{
    /// <summary>
    /// 门禁
    /// </summary>
    [Serializable]
    public class ComboPrivileGroup : PrivilegeGroup
    {
        public ComboPrivileGroup() : base() { }
        public ComboPrivileGroup(byte[] data)
            : base(data)
        {
        }

        public override void generateFrameData()
        {
            SrcData = new byte[33];
            SrcData[0] = this.Sid;
            SrcData[1] = 0xa6;
            SrcData[2] = (byte)this.EmployeeList.Count;
            SrcData[3] = this.timeGroup;
            // Only the first five employees are encoded; byte 2 carries the full list count.
            // Entries are cast to ComboPrivilegeInfo to read personId.
            if (EmployeeList.Count >= 1)
            {
                Array.Copy(CommonHandler.UIntToByteArray((EmployeeList[0] as ComboPrivilegeInfo).personId), 0, SrcData, 5, 4);
            }
            else
            {
                Array.Copy(new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff }, 0, SrcData, 5, 4);

            }
            if (EmployeeList.Count >= 2)
            {
                Array.Copy(CommonHandler.UIntToByteArray((EmployeeList[1] as ComboPrivilegeInfo).personId), 0, SrcData, 10, 4);
            }
            else
            {
                Array.Copy(new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff }, 0, SrcData, 10, 4);

            }
            if (EmployeeList.Count >= 3)
            {
                Array.Copy(CommonHandler.UIntToByteArray((EmployeeList[2] as ComboPrivilegeInfo).personId), 0, SrcData, 15, 4);
            }
            else
            {
                Array.Copy(new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff }, 0, SrcData, 15, 4);

            }   
            if (EmployeeList.Count >= 4)
            {
                Array.Copy(CommonHandler.UIntToByteArray((EmployeeList[3] as ComboPrivilegeInfo).personId), 0, SrcData, 20, 4);
            }
            else
            {
                Array.Copy(new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff }, 0, SrcData, 20, 4);

            }  
            if (EmployeeList.Count >= 5)
            {
                Array.Copy(CommonHandler.UIntToByteArray((EmployeeList[4] as ComboPrivilegeInfo).personId), 0, SrcData, 25, 4);
            }
            else
            {
                Array.Copy(new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff }, 0, SrcData, 25, 4);

            }
            // The checksum is computed last, after every other field is in SrcData.
            SrcData[32] = this.getCheckSum(1);
        }
    }
}
