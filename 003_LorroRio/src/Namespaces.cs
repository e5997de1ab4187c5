// Namespaces that the code only imports (using) and from which it uses nothing: MD.MechPlugins
// (ItemsViewModels, TrenchDrawingViewModel, TypeOfObjectViewModel), IOLib (GroupEditorViewModel),
// LorroRio.Database and LorroRio.Properties (PaletteInsertStructureViewModel). Declared empty so those usings compile.
namespace MD.MechPlugins { }
namespace IOLib { }
namespace LorroRio.Database { }
namespace LorroRio.Properties { }
