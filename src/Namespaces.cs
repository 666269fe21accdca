// Namespaces the game files import that hold nothing the game uses.
namespace Engine.GameBundles { }
namespace Engine.Localization { }
namespace SylaLix { }
namespace Gameinterface { }
namespace DeathmatchSlots { }
