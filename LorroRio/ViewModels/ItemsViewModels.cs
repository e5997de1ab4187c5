/*
 * Declares item types: FolderLV, FolderMV and FolderMV2 add nothing to Item beyond being distinct
 * types. StructurePaletteViewModel gives a palette a description and a list of file links, and
 * UserStructurePaletteViewModel marks a user palette by its subtype alone.
 */
using QuaraVel.Core.Entities;
using System.Collections.ObjectModel;
using QuaraVel.Infrastructure.DataSet.DbContext;
using QuaraVel.Core.Repositories;
using System.Windows;
using System.Windows.Forms;

namespace LorroRio.ViewModels
{
    public class FolderLV : Item
    {
        public FolderLV() : base()
        {
        }
    }
}

namespace LorroRio.ViewModels
{
    public class FolderMV : Item
    {
        public FolderMV() : base()
        {
        }
    }
}

namespace LorroRio.ViewModels
{
    public class FolderMV2 : Item
    {
        public FolderMV2() : base()
        {
        }
    }
}

namespace LorroRio.ViewModels
{
    /// <summary>Основное ViewModel палитры строительных конструкций.</summary>
    public class StructurePaletteViewModel : Item
    {
        private string description;
        /// <summary>Описание папки.</summary>
        public string Description { get => description; set => description = value; }
        /// <summary>
        /// Holds FileLink objects, so PDF, DWG and ZIP links can sit together in one list.
        /// </summary>
        private ObservableCollection<FileLink> files;
        /// <summary>Файлы, связанные с палитроой строительных конструкций.</summary>
        public ObservableCollection<FileLink> Files { get => files; set => files = value; }

    }

    /// <summary>Представление пользовательской палитры строительных конструкций.</summary>
    public class UserStructurePaletteViewModel : StructurePaletteViewModel
    {

    }

}
