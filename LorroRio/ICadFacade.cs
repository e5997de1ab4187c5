using LorroRio.ViewModels;
using System;
using System.Collections.Generic;
using System.Data;

namespace LorroRio
{
    /// <summary>Фасад для работы с программой AutoCAD или Mechanical.</summary>
    public interface ICadFacade
    {
        /// <summary>Получить имя среды (AutoCAD или Mechanical).</summary>
        string GetCadName();
        /// <summary>Получить версию программы.</summary>
        string GetAssemblyVersion();
        /// <summary>Записать сообщение в командную строку.</summary>
        /// <param name="message">Сообщение.</param>
        void WriteMessage(string message);
        /// <summary>Вставить текст в активный чертеж.</summary>
        void WriteText(string message);
        /// <summary>Получить имена блоков активного чертежа.</summary>
        List<string> GetBlockNames();
        /// <summary>Заменить имя блока по ссылке.</summary>
        string ReplaceBlockReference(string newBlockName, string handle);
        /// <summary>Получить режим точности чисел чертежа.</summary>
        int GetLUPREC();
        /// <summary>Нарисовать спецификацию выбранной опоры в мехе.</summary>
        void DrawBOMFor1SelectedPole(BillOfMaterials bom);
        /// <summary>Нарисовать спецификацию длинной линии.</summary>
        void DrawSpecification(BillOfMaterials bom);
        /// <summary>Получить путь папки активного чертежа.</summary>
        string GetActiveDrawingDirectory(); 

        /// <summary>Сохранить блок в файл DWG.</summary>
        /// <param name="sender">Объект ViewModel содержащий данные для построения объекта и 
        /// переданные аргументы.</param>
        /// <param name="e">Пустой аргумент. В параметрах вызова ожидается получить  
        /// ImageFilePathChangedEventArgs, как и при вызове для обновления изображения.</param>
        void SaveDwgObjectToDwg(BaseObjectDrawingViewModel sender, EventArgs e); 

        /// <summary>Нарисовать спецификацию опор, выбранных на длинной линии.</summary>
        void DrawSupportsSpecification(DataTable dataTable);

        /// <summary>Расстановка опор в мехе.</summary>
        void AutomaticPlacementOfPoles(PlacementVariant viewModel);

        /// <summary>Вставить трубу в виде блока в АКАД.</summary>
        void InsertConductorToDrawing(string id);
        /// <summary>Вставить траншею в виде блока в АКАД.</summary>
        void InsertTrenchToDrawing(string id);

        /// <summary>Получить линии чертежа для спецификации PolishBom: опоры по порядку вдоль линии (с пролётом до
        /// следующей опоры, углом поворота линии и присоединёнными к ним ответвлениями и заземлениями), провод линии
        /// с длиной линии и дополнительные детали линии.</summary>
        /// <param name="unattachedServiceLines">Ответвления и заземления, не присоединённые ни к одной опоре.</param>
        LinkedList<LinePolishBom> GetLinesForPolishBom(out LinkedList<StructurePolishBom> unattachedServiceLines);
    }
}
