// Namespaces the code imports that hold no type it calls.
namespace Core.Time { }
namespace Core.SaveStorage { }
namespace Core.Purchasing { }
namespace Core.WorldTimeServerSystem.Implementation { }
