// The room navigation the game-entity properties import from here is RoomNavigationService (its own
// namespace, which the UI reaches without this one); nothing else of this namespace is used.
namespace Dramevio.ApplicationProfile.Services
{
}
