/*
 * Pairs a captured fingerprint template's raw bytes with the person and finger IDs it belongs to.
 */
using System;

namespace ZalteTia.DataInfo
{
    [Serializable]
    public class FingerData
    {
        public byte personId
        {
            get;
            set;
        }

        public byte fingerId
        {
            get;
            set;
        }

        public byte[] data
        {
            get;
            set;
        }
    }
}
