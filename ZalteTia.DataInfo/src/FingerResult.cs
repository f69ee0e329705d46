/*
 * Wraps a two-byte reply: byte 0 becomes fingerId and byte 1 becomes holdBy, so the array needs at
 * least two bytes.
 */
namespace ZalteTia.DataInfo
{
    public class FingerResult
    {
        public FingerResult(byte[] data)
        {
            fingerId = data[0];
            holdBy = data[1];
        }
      /// <summary>
      /// 返回该用哪个卡号使用
      /// </summary>
        public byte holdBy { get; set; }
        /// <summary>
        /// 指纹ID 对应读取指纹的时候请求的指纹ID
        /// </summary>
        public byte fingerId { get; set; }
    }
}
