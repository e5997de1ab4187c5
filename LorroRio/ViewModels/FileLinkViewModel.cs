/*
 * Named URI link; the PDF, DWG and ZIP subclasses mark the file kind by type only.
 */
namespace LorroRio.ViewModels
{
    public class FileLink
    {
      public string Name { get; set; }
      public string URI { get; set; }
    }

    public class FilePDF : FileLink
    {

    }

    public class FileDWG : FileLink
    {

    }

    public class FileZIP : FileLink
    {

    }
}
