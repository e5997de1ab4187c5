using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DataSet.DbContext;
using QuaraVel.Core.Repositories;

namespace LorroRio.ViewModels
{
    /// <summary>Папка с деталями.</summary>
   public class FolderParts : Item
   {
        /// <summary>Папка с деталями.</summary>
        public FolderParts() : base()
        {
        }
   }

    /// <summary>Папка с главной БД.</summary>
    public class FolderMainDBParts : Item
    {
        /// <summary>Папка с главной БД.</summary>
        public FolderMainDBParts() : base()
        {
        }
    }

    /// <summary>
    /// Folder node for user-defined parts, alongside the main database parts folder.
    /// </summary>
    public class FolderUserParts : Item
    {
        public FolderUserParts() : base()
        {
        }

    }
}
