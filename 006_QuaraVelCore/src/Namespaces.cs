// Пространства имён, которые код импортирует, но типов из них не берёт.
namespace QuaraVel.Core.Repositories.Enums { internal class NamespaceMarker { } }
namespace QuaraVel.Core.Data { internal class NamespaceMarker { } }
