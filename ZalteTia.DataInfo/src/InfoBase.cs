/*
 * Base for device data records; it keeps the raw frame each record came from and exposes ToString
 * as Info.
 */
using System;

namespace ZalteTia.DataInfo
{
    [Serializable]
    public abstract class InfoBase
    {

        public InfoBase(byte[] data)
        {
            SrcData = data;
        }
        public InfoBase()
        { }

        public Byte[] SrcData
        {
            get;
            protected set;
        }
        public String Info
        {
            get
            {
                return ToString();
            }
        }

        public T Clone<T>()
        {
            // Makes a shallow copy, so reference fields such as SrcData are shared with the
            // original. T must match the runtime type or one of its bases, or the cast throws.
            return (T)MemberwiseClone();
        }

    }
}
