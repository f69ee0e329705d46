/*
 * Door display names looked up by number; indexes 3 and 5 hold empty strings.
 */
namespace ZalteTia.DataInfo
{
    public class DoorNames
    {
        public static readonly string[] Names = new string[] { "外(A)门", "单门", "C门", "", "内(B)门", "", "D门" };
    }
}
