/*
 * Pairs a message string with a flag that marks it as an error.
 */
namespace ZalteTia.DataInfo.Message
{
  public class ComMessage
  {
    public bool Error { get; set; }

    public string Msg { get; set; }
  }
}
