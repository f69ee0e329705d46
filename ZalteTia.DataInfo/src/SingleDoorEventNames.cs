/*
 * Fixed table of single-door event display names, looked up by position in Names.
 */
namespace ZalteTia.DataInfo
{
    public class SingleDoorEventNames
    {
        public static readonly string[] Names = { "", 
                "锁故障", 
                "关门上锁", 
                "开门", 
                "撤防", 
                "设防", 
                "非法入侵", 
                "锁闭", 
                "取消锁闭", 
                "开门超时"
            };
    }
}
