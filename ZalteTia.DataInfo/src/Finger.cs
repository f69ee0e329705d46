/*
 * Describes one finger slot of an employee: which finger it is and the device's template ID for
 * it, where ID 0 means nothing has been captured.
 */
using System;

namespace ZalteTia.DataInfo
{
    [Serializable]
    public class Finger
    {
        public Finger(FingerAssign assign,byte id)
        {
            fingerAssign = assign;
            fingerId = id;
        }
        public FingerAssign fingerAssign
        {
            get;
            private set;
        }

        public byte FingerAssignInt
        {
            get
            {
                return (byte)fingerAssign;
            }
        }
       
        public bool bAssign
        {
            get
            {
                // Any nonzero ID counts as captured, and info turns this into one of two fixed
                // labels.
                if (fingerId > 0)
                {
                    return true;
                    
                }
                else
                {
                    return false;
                }
            }
        }

        public byte fingerId
        {
            get;
            set;
        }

        public string name
        {
            get
            {
                // The display name comes from the FingerAssign enum through the shared
                // enum-to-text helper.
                return SysaniaCommon.EnumToString.GetName(fingerAssign);
            }
        }

        public string info
        {
            get
            {
                if (bAssign)
                {
                    return "已采集";
                }
                else
                {
                    return "未采集";
                }
            }
        }
       
    }
  
}
