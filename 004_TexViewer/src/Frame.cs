namespace TexViewer
{
  /// <summary>
  /// One block of a .tex file as Open reads it: its DDS header, its decoded bitmaps, whether its
  /// mips were stored smallest first, and the block size in bytes.
  /// </summary>
  public class Frame
  {
    public bool reversed;
    public DDSInfo info;
    public DDSBitmapCollection bitmaps;
    public int frameSize;
  }
}
