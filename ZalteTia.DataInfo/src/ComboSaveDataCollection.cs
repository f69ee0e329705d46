/*
 * Extends the base device download with number-card groups, the number card itself and fingerprint
 * templates. downloadData first runs the base download. It then deletes from the device every
 * number-card group cached in CacheManagement, adds each group in ncardGroupList, writes nCard,
 * and finally sends each fingerprint as one ID request followed by four data blocks. Count follows
 * that same sequence as a request tally. Any non-success reply ends the run with false, and
 * nothing already sent is undone.
 */
using System;
using System.Collections.Generic;
using ZalteTia.DataInfo.Package.OuputPackage;

namespace ZalteTia.DataInfo
{
    [Serializable]
    public class ComboSaveDataCollection:SaveDataCollection
    {
        public NCardInfo nCard { get; set; }

        public List<NCardGroupInfo> ncardGroupList { get; set; }

        public List<FingerData> fingerList { get; set; }


       
        /// <summary>
        /// One for WriteNCard, one delete per cached group, one add per new group and five requests
        /// per fingerprint (one ID plus four blocks). With a base of 6, three cached groups, two
        /// new groups and one finger, this gives 6+1+3+2+5 = 17. Read it before downloadData, which
        /// empties the cached group list.
        /// </summary>
        public override int Count
        {
            get
            {
                if (this.fingerList == null)
                {
                    return base.Count + 1 + CacheManagement.Instance.nGroupList.Count + this.ncardGroupList.Count;
                }
                return base.Count + 1 + CacheManagement.Instance.nGroupList.Count + this.ncardGroupList.Count + this.fingerList.Count * 5;
            }
        }

        public override bool downloadData()
        {
            if (base.downloadData())
            {
                CmdAck numberCardResult = CmdAck.Success;
                foreach (var item in CacheManagement.Instance.nGroupList)
                {
                    // Deletes on the device every cached group, so none outside the new list stays
                    // and re-adding the new ones does not collide.
                    numberCardResult = ComManagement.Instance.SendRequest<CmdAck>(new DeleteNGroup(item.sid));
                    if (numberCardResult!= CmdAck.Success)
                    {
                        return false;
                    }
                }
                // Reached only when every delete succeeded, so a failed delete leaves the cache
                // still listing the groups that remain on the device.
                CacheManagement.Instance.nGroupList.Clear();
                if (numberCardResult == CmdAck.Success)
                {
                    foreach (var item in this.ncardGroupList)
                    {
                        if (!item.Add())
                        {
                            return false;
                        }
                    }

                    numberCardResult = ComManagement.Instance.SendRequest<CmdAck>(new WriteNCard(this.nCard));
                    if (numberCardResult == CmdAck.Success)
                    {
                        // The cache takes the new card only after the device has acknowledged the
                        // write.
                        CacheManagement.Instance.nCard = this.nCard;
                        // A null fingerList is treated as no fingerprints, so the loop is skipped
                        // and true is returned.
                        foreach (var item in this.fingerList ?? new List<FingerData>())
                        {                               
                            numberCardResult = ComManagement.Instance.SendRequest<CmdAck>(new WriteFingerID(item.fingerId, item.personId));
                            if (numberCardResult == CmdAck.Success)
                            {
                                for (byte i = 0; i < 4; i++)
                                {
                                    Byte[] data = new Byte[128];
                                    // item.data is read as four consecutive 128-byte blocks, with
                                    // block i starting at i*128, so it needs at least 512 bytes or
                                    // Array.Copy throws.
                                    Array.Copy(item.data, (i * 128), data, 0, 128);
                                    numberCardResult = ComManagement.Instance.SendRequest<CmdAck>(new WriteFingerData(i, data));
                                    if (numberCardResult != CmdAck.Success)
                                    {
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    
                }
            }
            return false;
        }

        


    }
}
