// The project's folder namespace. LevelFieldData imports it; nothing in it is used.
namespace BirdsMatch.Assets.Scripts.Source
{
}
